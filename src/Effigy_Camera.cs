/*
 * Drives a camera that renders only into a render texture, blending its pose and field of view
 * toward a chosen follow target or toward OptionControl's goal and aim points, as OptionControl's
 * ChaseLock flag selects. Each time the goal changes, the pose at that moment is stored and a
 * shared blend factor restarts at 0, then climbs back to 1 over unscaled time.
 */
using UnityEngine;

public class Effigy_Camera : MonoBehaviour {
	
	public static Effigy_Camera effigy_camera;
	
	
	
	[System.Serializable]
	public enum FollowTargetIndex {
		None,
		Turntable_Camera,
		Left_Aileron
	}
	
	[System.Serializable]
	public class FollowTarget {
		public Transform transform;
		public float fov = 50;
	}
	
	/// <summary>
	/// Indexed by the integer value of FollowTargetIndex, so element order must match the enum,
	/// with None at element 0.
	/// </summary>
	[SerializeField]
	private FollowTarget[] _followTargets;
	
	
	public static FollowTargetIndex _followTarget;
	
	private float _followLerp;
	
	private Transform _followTargetTransform;
	
	private bool _chaseLock;
	private Vector3 _tempGoalPos = Vector3.zero;
	private Vector3 _oldPosition = Vector3.zero;
	private Quaternion _oldRotation = Quaternion.identity;
	
	
	private void Awake() {
		effigy_camera = this;
	}
	
	/// <summary>
	/// Records the target it jumps to, so LateUpdate sees no target change and does not restart a
	/// blend from the old pose.
	/// </summary>
	public void SnapTo() {
		Transform followTarget = _followTargets[(int)_followTarget].transform;
		
		if (followTarget) {
			_followTargetTransform = followTarget;
			transform.position = followTarget.position;
			transform.rotation = followTarget.rotation;
			
			_oldPosition = transform.position;
			_oldRotation = transform.rotation;
			_followLerp = 0f;
		}
	}
	
	private void LateUpdate() {
		GetComponent<Camera>().enabled = GetComponent<Camera>().targetTexture;
		
		if (_chaseLock != OptionControl.optioncontrol.ChaseLock) {
			_followLerp = 1f;
			
			_chaseLock = OptionControl.optioncontrol.ChaseLock;
			_tempGoalPos = OptionControl.optioncontrol.tempGoalPos;
		}
		
		// The MoveTowards step alone takes the factor from 0 to 1 within one unscaled second, and
		// unscaled time keeps blends moving when the time scale is 0.
		_followLerp = Mathf.Lerp(_followLerp, 1f, Time.unscaledDeltaTime);
		_followLerp = Mathf.MoveTowards(_followLerp, 1f, Time.unscaledDeltaTime);
		
		if (OptionControl.optioncontrol.ChaseLock) {
			
			Transform followTarget = _followTargets[(int)_followTarget].transform;
			
			if (followTarget) {
				if (_followTargetTransform != followTarget) {
					_followTargetTransform = followTarget;
					_oldPosition = transform.position;
					_oldRotation = transform.rotation;
					_followLerp = 0f;
				}
				
				transform.position = Vector3.Lerp(_oldPosition, followTarget.position, _followLerp);
				transform.rotation = Quaternion.Lerp(_oldRotation, followTarget.rotation, _followLerp);
				
				float targetFOV = _followTargets[(int)_followTarget].fov;
				GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, targetFOV, _followLerp);
			}
		}
		else {
			
			if (_tempGoalPos != OptionControl.optioncontrol.tempGoalPos) {
				_tempGoalPos = OptionControl.optioncontrol.tempGoalPos;
				_oldPosition = transform.position;
				_oldRotation = transform.rotation;
				_followLerp = 0f;
			}
			
			transform.position = Vector3.Lerp(_oldPosition, OptionControl.optioncontrol.tempGoalPos, _followLerp);
			transform.LookAt(OptionControl.optioncontrol.tempAimPos, Vector3.up);
			transform.rotation = Quaternion.Lerp(_oldRotation, transform.rotation, _followLerp);
			
			// The inner curve gives 35 at both ends of a blend and 65 at its middle: with
			// _followLerp 0.5, the difference from 0.5 is 0, InverseLerp returns 1 and the curve
			// gives 65; at 0 or 1 it gives 35.
			GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, Mathf.Lerp(65f - 30f, 65f, Mathf.Pow(Mathf.InverseLerp(0.5f, 0f, Mathf.Abs(_followLerp - 0.5f)), 0.33f)), _followLerp);
		}
	}
}
