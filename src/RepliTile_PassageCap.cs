/*
 * Fits four child frame pieces around a RepliTile's edge extents, splitting each edge into an
 * inner distance from the centre and an outer thickness.
 */
using UnityEngine;

public class RepliTile_PassageCap : MonoBehaviour {

	public Transform top;
	public Transform bottom;
	public Transform left;
	public Transform right;
	
	public float innerTop = 1f;
	public float innerBottom = 1f;
	public float innerLeft = 1f;
	public float innerRight = 1f;
	
	public float outerTop = 1f;
	public float outerBottom = 1f;
	public float outerLeft = 1f;
	public float outerRight = 1f;
	
	// Use this for initialization
	void Start () {
		// For an inner tile, the tile's extents become the inner distances and each outer
		// thickness is a random whole number from 0 to 4, because the integer Random.Range
		// excludes its upper bound.
		RepliTile repliTile = GetComponent<RepliTile>();
		if (repliTile.inner) {
			innerLeft = repliTile.left;
			innerRight = repliTile.right;
			innerTop = repliTile.top;
			innerBottom = repliTile.bottom;
			outerLeft = Random.Range(0, 5);
			outerRight = Random.Range(0, 5);
			outerTop = Random.Range(0, 5);
			outerBottom = Random.Range(0, 5);
		}
		else {
			innerLeft = Random.Range(0.5f, repliTile.left);
			innerRight = Random.Range(0.5f, repliTile.right);
			innerTop = Random.Range(0.5f, repliTile.top);
			innerBottom = Random.Range(0.5f, repliTile.bottom);
			// The outer parts take the remainder, so inner plus outer equals the tile extent: left
			// 2 with inner 1.5 leaves outer 0.5.
			outerLeft = repliTile.left - innerLeft;
			outerRight = repliTile.right - innerRight;
			outerTop = repliTile.top - innerTop;
			outerBottom = repliTile.bottom - innerBottom;
		}
		// Each piece sits at one corner of the inner rectangle, and its length covers both inner
		// distances plus one outer thickness.
		top.localPosition = new Vector3(-innerLeft, innerTop, 0f);
		bottom.localPosition = new Vector3(innerRight, -innerBottom, 0f);
		left.localPosition = new Vector3(-innerLeft, -innerBottom, 0f);
		right.localPosition = new Vector3(innerRight, innerTop, 0f);
		top.localScale = new Vector3(innerLeft + innerRight + outerRight, outerTop, 1f);
		bottom.localScale = new Vector3(innerLeft + innerRight + outerLeft, outerBottom, 1f);
		left.localScale = new Vector3(innerTop + innerBottom + outerTop, outerLeft, 1f);
		right.localScale = new Vector3(innerTop + innerBottom + outerBottom, outerRight, 1f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
