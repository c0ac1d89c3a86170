/*
 * Keeps this object's world scale at maxScale by dividing it by the parent's lossy scale each
 * LateUpdate.
 */
using UnityEngine;

public class GhostBox : MonoBehaviour {

	public Vector3 maxScale;

	void LateUpdate()
	{
		Vector3 parentScale = transform.parent ? transform.parent.lossyScale : Vector3.one;
		transform.localScale = new Vector3( maxScale.x / parentScale.x, maxScale.y / parentScale.y, maxScale.z / parentScale.z );
	}
}
