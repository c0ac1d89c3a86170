/*
 * Freezes the trigger target's rigidbody while this component is enabled and releases it when
 * disabled. OnEnable saves the body's linear and angular velocity, zeroes both and makes it
 * kinematic. OnDisable makes it dynamic again and then applies the chosen unfreeze behaviour,
 * using either the saved velocities or the eject vectors. With config.triggerOnce set, the base
 * OnEnable marks the component as triggered, so later enables return early and skip the freeze,
 * but OnDisable still releases the body.
 */
using UnityEngine;

public class MU_ObjectFreezer : MapUtil
{
	public enum UnfreezeBehaviour
	{
		/// <summary>
		/// This value has no case in OnDisable, so the body keeps the zero velocities that OnEnable
		/// gave it.
		/// </summary>
		ZeroVelocity,
		RestoreVelocity,
		EjectRelative,
		EjectAbsolute
	}
	[SerializeField]
	UnfreezeBehaviour _unfreezeBehaviour = UnfreezeBehaviour.ZeroVelocity;
	Vector3 _frozenVelocity = Vector3.zero;
	Vector3 _frozenAngularVelocity = Vector3.zero;
	public Vector3 ejectVelocity = Vector3.zero;
	public Vector3 ejectAngularVelocity = Vector3.zero;
	
	public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		Gizmos.DrawIcon(transform.position, "MU_ObjectFreezer.psd", false);
		Vector3 v;
		// The preview uses world axes in absolute mode or when there is no target, and the
		// target's current axes otherwise, matching how OnDisable resolves the eject vector.
		if (_unfreezeBehaviour == UnfreezeBehaviour.EjectAbsolute || !config.triggerTarget)
		{
			v = ejectVelocity;
			// This translation-only matrix replaces the base class's localToWorldMatrix, so the
			// ray starts at the object's position but ignores its rotation and scale.
			Gizmos.matrix = Matrix4x4.TRS(transform.position, Quaternion.identity, Vector3.one);
		}
		else
		{
			v = config.triggerTarget.transform.right * ejectVelocity.x + config.triggerTarget.transform.up * ejectVelocity.y + config.triggerTarget.transform.forward * ejectVelocity.z;
			Gizmos.matrix = Matrix4x4.TRS(transform.position, Quaternion.identity, Vector3.one);
		}
		if (ejectVelocity != Vector3.zero)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawRay(Vector3.zero, v);
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(v, 0.1f);
		}
	}
	
	public override void OnEnable ()
	{
		if (hiddenVars.alreadyTriggered)
		{
			return;
		}
		base.OnEnable();
		if (config.triggerTarget && config.triggerTarget.rigidbody)
		{
			_frozenVelocity = config.triggerTarget.rigidbody.velocity;
			_frozenAngularVelocity = config.triggerTarget.rigidbody.angularVelocity;
			config.triggerTarget.rigidbody.velocity = Vector3.zero;
			config.triggerTarget.rigidbody.angularVelocity = Vector3.zero;
			config.triggerTarget.rigidbody.isKinematic = true;
		}
	}
	
	public override void OnDisable ()
	{
		base.OnDisable();
		if (config.triggerTarget && config.triggerTarget.rigidbody)
		{
			config.triggerTarget.rigidbody.isKinematic = false;
			switch (_unfreezeBehaviour)
			{
				case UnfreezeBehaviour.RestoreVelocity:
					config.triggerTarget.rigidbody.velocity = _frozenVelocity;
					config.triggerTarget.rigidbody.angularVelocity = _frozenAngularVelocity;
					break;
				case UnfreezeBehaviour.EjectRelative:
					// Each eject component runs along one of the target's own axes, so (0, 5, 0)
					// launches it at 5 along its local up whichever way it faces; angular velocity
					// is still set in world space.
					config.triggerTarget.rigidbody.velocity = config.triggerTarget.transform.right * ejectVelocity.x + config.triggerTarget.transform.up * ejectVelocity.y + config.triggerTarget.transform.forward * ejectVelocity.z;
					config.triggerTarget.rigidbody.angularVelocity = ejectAngularVelocity;
					break;
				case UnfreezeBehaviour.EjectAbsolute:
					config.triggerTarget.rigidbody.velocity = ejectVelocity;
					config.triggerTarget.rigidbody.angularVelocity = ejectAngularVelocity;
					break;
			}
		}
	}
	
	public override void Update ()
	{
		if (config.triggerTarget && config.triggerTarget.rigidbody)
		{
			
		}
		base.Update();
	}
}
