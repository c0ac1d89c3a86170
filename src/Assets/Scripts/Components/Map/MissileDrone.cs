/*
 * Flies a drone beside a hold point and fires its weapon at salvo targets. Start launches three
 * independent coroutines, each guarded by its own flag against a second copy. DroneFlightAI pulses
 * impulse thrusters toward a point ahead of holdPos. DroneRotationAI torques the body to face
 * holdPos's forward and match its up. DroneCombatAI finds a target and fires at it. holdPos falls
 * back to the player's transform and is shared by the flight and rotation loops.
 */
using UnityEngine;
using System.Collections;

public class MissileDrone : MonoBehaviour 
{
	[SerializeField]
	Transform holdPos;
	[SerializeField]
	GameObject thruster_forward;
	[SerializeField]
	GameObject thruster_back;
	[SerializeField]
	GameObject thruster_up;
	[SerializeField]
	GameObject thruster_down;
	[SerializeField]
	GameObject thruster_left;
	[SerializeField]
	GameObject thruster_right;
	public SalvoTarget target;
	bool _droneCombatAI = false;
	[SerializeField]
	DroneWeapon weapon;
	bool _droneFlightAI = false;
	bool _droneRotationAI = false;
	
	void Start () 
	{
		StartCoroutine(DroneRotationAI());
		StartCoroutine(DroneFlightAI());
		StartCoroutine(DroneCombatAI());
	}
	
	
	IEnumerator DroneCombatAI()
	{
		if (_droneCombatAI)
		{
			yield break;
		}
		_droneCombatAI = true;
		while (_droneCombatAI)
		{
			yield return new WaitForFixedUpdate();
			if (!target)
			{
				// With no target, it scans every SalvoTarget and takes the first one marked
				// targeted whose incoming damage is still below its health; to spread the search
				// over frames it yields after the first 10 objects and then after every 15.
				Object[] objects = FindObjectsOfType(typeof(SalvoTarget));
				int batchSearch = 10;
				foreach (Object o in objects)
				{
					batchSearch--;
					if (batchSearch < 1)
					{
						batchSearch = 15;
						yield return null;
					}
					SalvoTarget st = (SalvoTarget)o;
					if (st != null)
					{
						if (st.targeted)
						{
							if (st.incomingDamageAmount < st.health)
							{
								target = st;
								break;
							}
						}
					}
				}
			}
			else
			{
				// The fire loop drops the target once it is dead or once incoming damage already
				// covers its health, and fires at weapon.fireDelay intervals.
				while (target)
				{
					if (target.health <= 0 || target.incomingDamageAmount >= target.health)
					{
						target = null;
					}
					if (weapon)
					{
						weapon.Fire(target, gameObject);
						yield return new WaitForSeconds(weapon.fireDelay);
					}
					else
					{
						yield return null;
					}
				}
			}
		}
	}
	
	IEnumerator DroneFlightAI()
	{
		if (_droneFlightAI)
		{
			yield break;
		}
		_droneFlightAI = true;
		float pulseOnInterval = 0.0125f;
		float pulseOffInterval = 0.05f;
		float thrusterMultiplier = 25.0f;
		// stability works out to 0.25, and one pulse cycle lasts 0.0625 s, 0.0125 on and 0.05 off.
		float stability = 0.01f * thrusterMultiplier;
		float deviationMult = 0.125f;
		float minJetSize = 1.0f;
		float maxJetSize = 3.0f;
		if (!holdPos)
		{
			holdPos = Player.player.transform;
		}
		while (_droneFlightAI)
		{
			//cruise alignment
			Vector3 chasePos = holdPos.position + holdPos.forward * 10.0f + holdPos.right * 3;
			Vector3 aimDirection = (chasePos - transform.position).normalized;
			// The chase point sits 10 units ahead of holdPos and 3 to its right; subtracting
			// velocity plus half a cycle of gravity, times 0.25, before converting to local space
			// makes existing motion count against the thrust needed.
			Vector3 localPositionDeviation = transform.InverseTransformPoint(chasePos - ((rigidbody.velocity + (Physics.gravity * ((pulseOnInterval + pulseOffInterval) * 0.5f))) * stability));
			// Each local deviation is scaled by 0.125, split into a positive and a negative part
			// each clamped to magnitude 1, then multiplied by 25: a forward deviation of 4 gives a
			// 12.5 impulse, 10 or more gives the full 25, and a negative one feeds thrust_back
			// instead.
			Vector3 thrust_forward = transform.forward * Mathf.Clamp(localPositionDeviation.z * deviationMult, 0, 1) * thrusterMultiplier;
			Vector3 thrust_back = transform.forward * Mathf.Clamp(localPositionDeviation.z * deviationMult, -1, 0) * thrusterMultiplier;
			Vector3 thrust_left = transform.right * Mathf.Clamp(localPositionDeviation.x * deviationMult, 0, 1) * thrusterMultiplier;
			Vector3 thrust_right = transform.right * Mathf.Clamp(localPositionDeviation.x * deviationMult, -1, 0) * thrusterMultiplier;
			Vector3 thrust_up = transform.up * Mathf.Clamp(localPositionDeviation.y * deviationMult, 0, 1) * thrusterMultiplier;
			Vector3 thrust_down = transform.up * Mathf.Clamp(localPositionDeviation.y * deviationMult, -1, 0) * thrusterMultiplier;
			// Only thrusters with nonzero thrust fire and show their jet, sized between 1 and 3
			// from the deviation; every jet is hidden again after the on interval.
			if (thrust_forward != Vector3.zero)
			{
				rigidbody.AddForce(thrust_forward, ForceMode.Impulse);
				thruster_forward.renderer.enabled = true;
				thruster_forward.transform.localScale = Vector3.one * VMath.Remap(0f, 1f, minJetSize, maxJetSize, localPositionDeviation.z, 2f, false);
			}
			if (thrust_back != Vector3.zero)
			{
				rigidbody.AddForce(thrust_back, ForceMode.Impulse);
				thruster_back.renderer.enabled = true;
				thruster_back.transform.localScale = Vector3.one * VMath.Remap(0f, -1f, minJetSize, maxJetSize, localPositionDeviation.z, 2f, false);
			}
			if (thrust_left != Vector3.zero)
			{
				rigidbody.AddForce(thrust_left, ForceMode.Impulse);
				thruster_left.renderer.enabled = true;
				thruster_left.transform.localScale = Vector3.one * VMath.Remap(0f, 1f, minJetSize, maxJetSize, localPositionDeviation.x, 2f, false);
			}
			if (thrust_right != Vector3.zero)
			{
				rigidbody.AddForce(thrust_right, ForceMode.Impulse);
				thruster_right.renderer.enabled = true;
				thruster_right.transform.localScale = Vector3.one * VMath.Remap(0f, -1f, minJetSize, maxJetSize, localPositionDeviation.x, 2f, false);
			}
			if (thrust_up != Vector3.zero)
			{
				rigidbody.AddForce(thrust_up, ForceMode.Impulse);
				thruster_up.renderer.enabled = true;
				thruster_up.transform.localScale = Vector3.one * VMath.Remap(0f, 1f, minJetSize, maxJetSize, localPositionDeviation.y, 2f, false);
			}
			if (thrust_down != Vector3.zero)
			{
				rigidbody.AddForce(thrust_down, ForceMode.Impulse);
				thruster_down.renderer.enabled = true;
				thruster_down.transform.localScale = Vector3.one * VMath.Remap(0f, -1f, minJetSize, maxJetSize, localPositionDeviation.y, 2f, false);
			}
			audio.Play();
			yield return new WaitForSeconds(pulseOnInterval);
			thruster_forward.renderer.enabled = false;
			thruster_back.renderer.enabled = false;
			thruster_left.renderer.enabled = false;
			thruster_right.renderer.enabled = false;
			thruster_up.renderer.enabled = false;
			thruster_down.renderer.enabled = false;
			yield return new WaitForSeconds(pulseOffInterval);
		}
	}
	
	IEnumerator DroneRotationAI()
	{
		if (_droneRotationAI)
		{
			yield break;
		}
		_droneRotationAI = true;
		while (_droneRotationAI)
		{
			// holdPos is first read after this wait, by which time DroneFlightAI, started in the
			// same Start call, has filled it in if it was unset.
			yield return new WaitForFixedUpdate();
			
			float stability = 0.3f;
			float speed = 50.0f;
			Vector3 chasePos = holdPos.position;
			Vector3 aimDirection = (holdPos.forward);
			// Forward is rotated ahead by the angular speed times 0.3/50 in degrees, so the cross
			// product with the aim direction accounts for spin already in progress; the torque is
			// scaled by 50 squared, 2500, as an acceleration.
			Vector3 predictedUp = Quaternion.AngleAxis(rigidbody.angularVelocity.magnitude * Mathf.Rad2Deg * stability / speed, rigidbody.angularVelocity) * transform.forward;
			Vector3 torqueVector = Vector3.Cross(predictedUp, aimDirection);
			Vector3 aimAlignTorqueForce = torqueVector * speed * speed;
			Vector3 idealLookUp = Mathf.Sign(transform.up.y) * transform.up;
			Vector3 ChaseLookUp = Vector3.Slerp(transform.up, idealLookUp, Mathf.Abs(Vector3.Dot(transform.up, Vector3.up)));
			ChaseLookUp = holdPos.up;
			predictedUp = Quaternion.AngleAxis(rigidbody.angularVelocity.magnitude * Mathf.Rad2Deg * stability / speed, rigidbody.angularVelocity) * transform.up;
			torqueVector = Vector3.Cross(predictedUp, ChaseLookUp);
			// Roll correction is projected onto the forward axis so it only rolls, and it is
			// weighted by how closely forward matches the aim, dropping to zero when the drone
			// faces more than 90 degrees away.
			torqueVector = Vector3.Project(torqueVector, transform.forward);
			Vector3 upAlignTorqueForce = torqueVector * speed * speed * Mathf.Max(0, Vector3.Dot(transform.forward, aimDirection));
			if (aimAlignTorqueForce != Vector3.zero)
			{
				rigidbody.AddTorque(aimAlignTorqueForce, ForceMode.Acceleration);
			}
			if (upAlignTorqueForce != Vector3.zero)
			{
				rigidbody.AddTorque(upAlignTorqueForce, ForceMode.Acceleration);
			}
		}
	}
}
