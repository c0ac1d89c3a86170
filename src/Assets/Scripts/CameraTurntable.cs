/*
 * Spins about its local up axis, 45 degrees per unscaled second.
 */
using UnityEngine;

public class CameraTurntable : MonoBehaviour {
	
	void Update () {
		transform.Rotate (Vector3.up, Time.unscaledDeltaTime*45.0f);
	}
}
