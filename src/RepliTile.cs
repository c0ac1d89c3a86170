/*
 * Holds four edge extents and an inner flag that RepliTile_PassageCap reads in its Start.
 */
using UnityEngine;

public class RepliTile : MonoBehaviour {

	public float top;
	public float bottom;
	public float left;
	public float right;
	
	public bool inner;
}
