using UnityEngine;

public class ConstrainedTransform : MonoBehaviour {
	
	public Transform constrainedTarget;
	
	/// <summary>
	/// LateUpdate copies the target after its Update movement this frame; constrainedTarget must be
	/// assigned.
	/// </summary>
	void LateUpdate ()
	{
		transform.position = constrainedTarget.position;
		transform.rotation = constrainedTarget.rotation;
	}
}
