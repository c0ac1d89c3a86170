/*
 * Builds one tunnel cross-section in Awake and stretches its four tile pieces in Start so they
 * meet the neighbouring nodes. Awake reads the shared generator, parameters and prior node from
 * TunnelPrinter's static fields, so TunnelPrinter.Rebuild must set them before instantiating a
 * node. It sizes the opening from noise, spawns a floor, ceiling and two walls around it, and
 * links the prior node forward to this one. Because TunnelPrinter creates every node inside one
 * loop, all previousNode and nextNode links exist before any node's Start runs.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TunnelNode : MonoBehaviour {

	/// <summary>
	/// Extents of the opening from the node centre: x is the right side and y the top.
	/// </summary>
	public Vector2 wallsMax;
	/// <summary>
	/// Extents of the opening from the node centre: x is the left side and y the bottom.
	/// </summary>
	public Vector2 wallsMin;
	
	/// <summary>
	/// Makes a second Awake on the same instance a no-op, so the tiles are not spawned twice.
	/// </summary>
	private bool initialized = false;
	
	public TunnelNode previousNode;
	public TunnelNode nextNode;
	
	public GameObject floor;
	public GameObject ceiling;
	public GameObject leftWall;
	public GameObject rightWall;
	
	// Use this for initialization
	void Start () {
		// Each piece's local z becomes the distance to the matching piece of the next node, so its
		// length spans the gap between the two cross-sections.
		if (nextNode) {
			float newLength = (floor.transform.position - nextNode.floor.transform.position).magnitude;
			floor.transform.localScale = new Vector3(floor.transform.localScale.x, floor.transform.localScale.y, newLength);
			// Thickness is 1 plus how far the neighbour's extent exceeds this one: this wallsMin.y
			// 1.2 and next 2.0 give a floor y scale of 1.8, while a smaller neighbour extent
			// leaves 1.
			float newHeight = 1f + Mathf.Max(0f, nextNode.wallsMin.y - wallsMin.y);
			floor.transform.localScale = new Vector3(floor.transform.localScale.x, newHeight, floor.transform.localScale.z);
			
			newLength = (ceiling.transform.position - nextNode.ceiling.transform.position).magnitude;
			ceiling.transform.localScale = new Vector3(ceiling.transform.localScale.x, ceiling.transform.localScale.y, newLength);
			newHeight = 1f + Mathf.Max(0f, nextNode.wallsMax.y - wallsMax.y);
			ceiling.transform.localScale = new Vector3(ceiling.transform.localScale.x, newHeight, ceiling.transform.localScale.z);
			
			newLength = (leftWall.transform.position - nextNode.leftWall.transform.position).magnitude;
			leftWall.transform.localScale = new Vector3(leftWall.transform.localScale.x, leftWall.transform.localScale.y, newLength);
			newHeight = 1f + Mathf.Max(0f, nextNode.wallsMin.x - wallsMin.x);
			leftWall.transform.localScale = new Vector3(leftWall.transform.localScale.x, newHeight, leftWall.transform.localScale.z);
			
			newLength = (rightWall.transform.position - nextNode.rightWall.transform.position).magnitude;
			rightWall.transform.localScale = new Vector3(rightWall.transform.localScale.x, rightWall.transform.localScale.y, newLength);
			newHeight = 1f + Mathf.Max(0f, nextNode.wallsMax.x - wallsMax.x);
			rightWall.transform.localScale = new Vector3(rightWall.transform.localScale.x, newHeight, rightWall.transform.localScale.z);
		}
		// The same thickness rule is applied against the previous node, keeping the larger of the
		// two results so a step on either side is covered.
		if (previousNode) {
			float newHeight = 1f + Mathf.Max(0f, previousNode.wallsMin.y - wallsMin.y);
			floor.transform.localScale = new Vector3(floor.transform.localScale.x, Mathf.Max(newHeight, floor.transform.localScale.y), floor.transform.localScale.z);
			newHeight = 1f + Mathf.Max(0f, previousNode.wallsMax.y - wallsMax.y);
			ceiling.transform.localScale = new Vector3(ceiling.transform.localScale.x, Mathf.Max(newHeight, ceiling.transform.localScale.y), ceiling.transform.localScale.z);
			newHeight = 1f + Mathf.Max(0f, previousNode.wallsMin.x - wallsMin.x);
			leftWall.transform.localScale = new Vector3(leftWall.transform.localScale.x, Mathf.Max(newHeight, leftWall.transform.localScale.y), leftWall.transform.localScale.z);
			newHeight = 1f + Mathf.Max(0f, previousNode.wallsMax.x - wallsMax.x);
			rightWall.transform.localScale = new Vector3(rightWall.transform.localScale.x, Mathf.Max(newHeight, rightWall.transform.localScale.y), rightWall.transform.localScale.z);
		}
	}
	
	/// <summary>
	/// Draws the forward direction and the rectangle of the opening, whose corners lie at the left
	/// or right extent and the bottom or top extent.
	/// </summary>
	private void OnDrawGizmos() {
		Gizmos.DrawRay(transform.position, transform.forward);
		Gizmos.DrawLine(transform.position - wallsMin.x * transform.right - wallsMin.y * transform.up, transform.position + wallsMax.x * transform.right - wallsMin.y * transform.up);
		Gizmos.DrawLine(transform.position - wallsMin.x * transform.right - wallsMin.y * transform.up, transform.position - wallsMin.x * transform.right + wallsMax.y * transform.up);
		Gizmos.DrawLine(transform.position + wallsMax.x * transform.right + wallsMax.y * transform.up, transform.position + wallsMax.x * transform.right - wallsMin.y * transform.up);
		Gizmos.DrawLine(transform.position + wallsMax.x * transform.right + wallsMax.y * transform.up, transform.position - wallsMin.x * transform.right + wallsMax.y * transform.up);
	}
	
	private void Awake() {
		if (initialized) {
			return;
		}
		initialized = true;
		
		
		// Instantiate runs Awake before TunnelPrinter stores the new node in its static
		// previousNode, so the static still holds the node created before this one.
		previousNode = (TunnelPrinter.previousNode != null ? TunnelPrinter.previousNode.GetComponent<TunnelNode>() : null);
		
		float noiseDistance;
		// Four samples taken 100 units below, above, left and right of the world position, with
		// the FloatingOrigin offset added so values stay tied to the same world location after the
		// origin shifts.
		noiseDistance = TunnelPrinter._simplex.coherentNoise(transform.position.x + FloatingOrigin.offset.x, transform.position.y + FloatingOrigin.offset.y - 100f, transform.position.z + FloatingOrigin.offset.z, TunnelPrinter._perlinNoiseParameters.octaves, TunnelPrinter._perlinNoiseParameters.multiplier, 200f, TunnelPrinter._perlinNoiseParameters.lacunarity, TunnelPrinter._perlinNoiseParameters.persistence);
		float noiseHeightUp;
		noiseHeightUp = TunnelPrinter._simplex.coherentNoise(transform.position.x + FloatingOrigin.offset.x, transform.position.y + FloatingOrigin.offset.y + 100f, transform.position.z + FloatingOrigin.offset.z, TunnelPrinter._perlinNoiseParameters.octaves, TunnelPrinter._perlinNoiseParameters.multiplier, 200f, TunnelPrinter._perlinNoiseParameters.lacunarity, TunnelPrinter._perlinNoiseParameters.persistence);
		float noiseHeightLeft;
		noiseHeightLeft = TunnelPrinter._simplex.coherentNoise(transform.position.x + FloatingOrigin.offset.x - 100f, transform.position.y + FloatingOrigin.offset.y, transform.position.z + FloatingOrigin.offset.z, TunnelPrinter._perlinNoiseParameters.octaves, TunnelPrinter._perlinNoiseParameters.multiplier, 200f, TunnelPrinter._perlinNoiseParameters.lacunarity, TunnelPrinter._perlinNoiseParameters.persistence);
		float noiseHeightRight;
		noiseHeightRight = TunnelPrinter._simplex.coherentNoise(transform.position.x + FloatingOrigin.offset.x + 100f, transform.position.y + FloatingOrigin.offset.y, transform.position.z + FloatingOrigin.offset.z, TunnelPrinter._perlinNoiseParameters.octaves, TunnelPrinter._perlinNoiseParameters.multiplier, 200f, TunnelPrinter._perlinNoiseParameters.lacunarity, TunnelPrinter._perlinNoiseParameters.persistence);
		
		// Mathf.Lerp clamps its factor to between 0 and 1, so every extent lies between 1 and 3;
		// for example, a noise value of 0.5 gives 2.
		wallsMax = new Vector2(Mathf.Lerp(1f, 3f, noiseHeightRight), Mathf.Lerp(1f, 3f, noiseHeightUp));
		wallsMin = new Vector2(Mathf.Lerp(1f, 3f, noiseHeightLeft), Mathf.Lerp(1f, 3f, noiseDistance));
		
		// The floor starts one unit outside the left extent, and the extra 2 in its width reaches
		// one unit past the right extent: wallsMin.x 1.5 and wallsMax.x 2 give a width of 5.5.
		floor = (GameObject)Instantiate(TunnelPrinter._tileObject, transform.position - transform.right * (wallsMin.x + 1f) - transform.up * wallsMin.y, transform.rotation);
		floor.transform.parent = transform;
		floor.transform.localScale = new Vector3(wallsMax.x + wallsMin.x + 2f, 1f, 1f);
		ceiling = (GameObject)Instantiate(TunnelPrinter._tileObject, transform.position + transform.right * (wallsMax.x + 1f) + transform.up * wallsMax.y, transform.rotation);
		ceiling.transform.parent = transform;
		// A 180 degree roll makes the ceiling's local x run leftward from its start one unit past
		// the right extent, mirroring the floor.
		ceiling.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
		ceiling.transform.localScale = new Vector3(wallsMax.x + wallsMin.x + 2f, 1f, 1f);
		leftWall = (GameObject)Instantiate(TunnelPrinter._tileObject, transform.position - transform.right * wallsMin.x + transform.up * wallsMax.y, transform.rotation);
		leftWall.transform.parent = transform;
		// A -90 degree roll points this wall's local x downward from the top extent, so a length
		// of wallsMax.y plus wallsMin.y reaches the bottom extent.
		leftWall.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
		leftWall.transform.localScale = new Vector3(wallsMax.y + wallsMin.y, 1f, 1f);
		rightWall = (GameObject)Instantiate(TunnelPrinter._tileObject, transform.position + transform.right * wallsMax.x - transform.up * wallsMin.y, transform.rotation);
		rightWall.transform.parent = transform;
		// A 90 degree roll points this wall's local x upward from the bottom extent, covering the
		// same height as the left wall.
		rightWall.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		rightWall.transform.localScale = new Vector3(wallsMax.y + wallsMin.y, 1f, 1f);
		
		if (previousNode) {
			previousNode.nextNode = this;
		}
	}
}
