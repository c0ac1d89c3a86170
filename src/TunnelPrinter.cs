/*
 * Generates a tunnel by walking a print head forward and dropping a TunnelNode prefab at each
 * step, with noise choosing the pitch change and the length of each segment. Setting rebuild, for
 * example from the inspector, makes the next Update destroy the previous tunnel and print a new
 * one. The static fields carry the generator, tile prefab, parameters and latest node to each
 * TunnelNode's Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class TunnelPrinter : MonoBehaviour {
	
	public GameObject tunnelNode;
	public GameObject tileObject;
	/// <summary>
	/// Works as a one-shot trigger: Update clears it before rebuilding.
	/// </summary>
	public bool rebuild = false;
	
	private GameObject printHead;
	
	public static SimplexNoiseGenerator _simplex;
	
	[System.Serializable]
	public struct PerlinNoiseParameters {
		public int octaves;
		public int multiplier;
		public float lacunarity;
		public float persistence;
	}
	
	public PerlinNoiseParameters perlinNoiseParameters;
	public static PerlinNoiseParameters _perlinNoiseParameters;
	
	/// <summary>
	/// Holds the print head and every node; the tiles are children of the nodes, so destroying
	/// these removes the whole tunnel.
	/// </summary>
	public List<GameObject> nodes;
	
	public static GameObject previousNode;
	
	public float maxLength = 5f;
	public float segments = 5f;
	public float straightness = 0.3f;
	
	public static GameObject _tileObject = null;
	
	private void Awake() {
		nodes = new List<GameObject>();
	}
	
	private void Update() {
		if (rebuild) {
			rebuild = false;
			Clear();
			Rebuild();
		}
	}
	
	private void Clear() {
		foreach (GameObject g in nodes) {
			DestroyImmediate(g);
		}
		nodes.Clear();
	}
	
	private void Rebuild() {
		
		// These statics must be set before the loop, because each Instantiate immediately runs
		// TunnelNode.Awake, which reads them.
		_simplex = new SimplexNoiseGenerator();
		_tileObject = tileObject;
		_perlinNoiseParameters = perlinNoiseParameters;
		
		this.printHead = new GameObject("PrintHead");
		this.nodes.Add(printHead);
		printHead.transform.parent = transform;
		
		printHead.transform.position = transform.position;
		printHead.transform.rotation = transform.rotation;
		
		previousNode = null;
		
		// Segments is a float, so a value of 5 gives 5 iterations and 5.5 gives 6.
		for (int i = 0; i < segments; i++) {
			float yaw;
			yaw = _simplex.coherentNoise(printHead.transform.position.x + FloatingOrigin.offset.x, printHead.transform.position.y + FloatingOrigin.offset.y, printHead.transform.position.z + FloatingOrigin.offset.z, perlinNoiseParameters.octaves, perlinNoiseParameters.multiplier, 200f, perlinNoiseParameters.lacunarity, perlinNoiseParameters.persistence);
			float direction;// segment length
			direction = Mathf.Abs(_simplex.coherentNoise(printHead.transform.position.x + FloatingOrigin.offset.x + 2000f, printHead.transform.position.y + FloatingOrigin.offset.y, printHead.transform.position.z + FloatingOrigin.offset.z, perlinNoiseParameters.octaves, perlinNoiseParameters.multiplier, 5f, perlinNoiseParameters.lacunarity, perlinNoiseParameters.persistence));
			
			// Below the straightness threshold, the turn becomes the shortest angle back to level
			// pitch: eulerAngles.x 350 gives DeltaAngle 10, which returns the pitch to 0. When
			// facing world forward, it also forces a full-length segment.
			if (direction < straightness) {
				if (Vector3.Dot(printHead.transform.forward, Vector3.forward) > 0f) {
					yaw = Mathf.DeltaAngle(printHead.transform.eulerAngles.x, 0f);
					direction = 1f;
				}
				else {
					yaw = Mathf.DeltaAngle(printHead.transform.eulerAngles.x, 0f);
				}
			}
			
			float horizontal = yaw;
			
			// The inner Lerp evaluates to 1, so length runs from 1 to maxLength: with maxLength 5
			// and direction 0.25, the length is 2.
			float length = Mathf.Lerp(Mathf.Lerp(1f, 2f, 0f), maxLength, direction);
			
			printHead.transform.localRotation *= Quaternion.Euler(horizontal, 0f, 0f);
			GameObject newNode = (GameObject)Instantiate(tunnelNode, printHead.transform.position - printHead.transform.up * 0f, printHead.transform.rotation);
			newNode.transform.parent = transform;
			
			if (previousNode) {
				// This sets the same link that Awake already took from the static previousNode
				// during Instantiate.
				newNode.GetComponent<TunnelNode>().previousNode = previousNode.GetComponent<TunnelNode>();
			}
			
			// Updated only after Instantiate, so the next node's Awake sees this node as its
			// predecessor.
			previousNode = newNode;
			
			this.nodes.Add(newNode);
			printHead.transform.position += printHead.transform.forward * length;
		}
		
	}
}
