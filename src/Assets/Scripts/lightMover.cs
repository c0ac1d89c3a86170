/*
 * After all updates each frame, places this object at an offset from the main camera and then
 * turns it to face target.
 */
using UnityEngine;

public class lightMover : MonoBehaviour {
	public Transform target;
	public float distance, altitude, right;
	
	void LateUpdate() {
		if(target) {
			Vector3 dir = Camera.main.transform.right;
			// Flattening both axes keeps camera pitch out of the offset, so altitude alone sets
			// the height.
			dir.y = 0;

			Vector3 _dir = Camera.main.transform.forward;
			_dir.y = 0;
			
			_dir = (_dir.normalized * distance) + (Vector3.up * altitude) + (dir.normalized * right);
			
			transform.position = Camera.main.transform.position + _dir;
			transform.LookAt(target);
		}
	}
}
