/*
 * Drives a homing missile that is reset on each enable. OnEnable refills fuel and mass and starts
 * MissileThink, which lets the missile fall under gravity briefly, then each physics step steers
 * it toward target with torque and forward thrust until fuel runs out or the target is gone. The
 * first collision explodes it, damages any SalvoTarget hit and zeroes fuel, ending the steering
 * loop; MissileThink then hides it, waits two seconds and calls Destroy.
 */
using UnityEngine;
using System.Collections;

public class DroneMissile : DroneProjectile {
	
	[SerializeField]
	private float maxFuel;
	
	[SerializeField]
	private float emptyMass;
	
	[SerializeField]
	private float fuelMass;
	
	[SerializeField]
	private float fuel;
	
	[SerializeField]
	private Transform exhaust;
	
	[SerializeField]
	private AudioClip thruster_aclip;
	
	[SerializeField]
	private AudioClip explode_aclip;
	
	[SerializeField]
	private float _mainEngineThrust;
	
	private bool hasExploded = false;
	
	private bool _missileThink = false;
	
	private float MainEngineThrustForce = 0.0f;
	
	
	public override void Destroy(){
		particleSystem.Stop();
		
		base.Destroy();
	}
	
	public override void OnEnable(){
		base.OnEnable();
		
		StartCoroutine(MissileThink());
		exhaust.renderer.enabled = false;
		exhaust.localScale = Vector3.one*0.1f;
		rigidbody.isKinematic = false;
		fuel = maxFuel;
		// Mass scales with remaining fuel: emptyMass 1, fuelMass 2, maxFuel 10 and fuel 5 give 1 +
		// 0.5 × 2 = 2.
		rigidbody.mass = emptyMass + Mathf.InverseLerp(0.0f, maxFuel, fuel)*fuelMass;
		
		hasExploded = false;
	}
	
	void OnCollisionEnter(Collision col){
		// Only the first contact counts; later ones are ignored until OnEnable clears the flag.
		if(hasExploded){
			return;
		}else{
			fuel = 0.0f;
			hasExploded = true;
			particleSystem.Play();
			audio.volume = 1.0f;
			audio.clip = explode_aclip;
			audio.pitch = Time.timeScale * Random.Range(0.9f, 1.1f);
			audio.minDistance = 100.0f;
			audio.loop = false;
			audio.Play();
			
			rigidbody.isKinematic = true;
			
			SalvoTarget st = col.gameObject.GetComponent<SalvoTarget>();
			if(st){
				st.TakeDamage(damagePerShot);
			}
		}
	}
	
	private IEnumerator MissileThink(){
		if(_missileThink){
			yield break;
		}else{
			_missileThink = true;
			
			rigidbody.useGravity = true;
			
			yield return new WaitForSeconds(Random.Range(0.25f,1.0f));
			
			rigidbody.useGravity = false;
			
			rigidbody.AddForce(Random.onUnitSphere*3.0f, ForceMode.Impulse);
			rigidbody.AddTorque(Random.onUnitSphere*30.0f, ForceMode.Impulse);
			
			exhaust.renderer.enabled = true;
			audio.clip = thruster_aclip;
			audio.pitch = Time.timeScale * Random.Range(0.9f, 1.1f);
			audio.volume = 1.0f;
			audio.minDistance = 5.0f;
			audio.loop = true;
			audio.Play();
			
			float initialBlastThrust = 1.0f;
			
			float thrusterUndulate = 0.0f;
			
			while(fuel > 0.0f && target){
				if(!target.gameObject.activeSelf){
					break;
				}
				
				float stability = 0.50f;
				float speed = 50.0f;
				
				// Both positions are projected 0.5 seconds ahead along current velocities, so the
				// missile leads a moving target.
				Vector3 chasePos = target.transform.position+target.rigidbody.velocity*stability;
				Vector3 predictedPos = transform.position+rigidbody.velocity*stability;
				Vector3 aimDirection = (chasePos-predictedPos).normalized;
				
				// Predicts the nose direction by turning forward about the angular-velocity axis;
				// the cross product below gives the axis that turns that nose toward the aim.
				Vector3 predictedUp = Quaternion.AngleAxis(rigidbody.angularVelocity.magnitude*Mathf.Rad2Deg*stability/speed, rigidbody.angularVelocity)*transform.forward;
				
				Vector3 torqueVector = Vector3.Cross(predictedUp, aimDirection);
				Vector3 aimAlignTorqueForce = torqueVector*speed*speed*VMath.Remap(1.0f,0.0f, 0.0f,0.05f, initialBlastThrust,1.0f);
							
				// The launch boost decays each step: with deltaTime 0.02 the factor is 0.06, so 1
				// becomes 0.94, then about 0.88.
				initialBlastThrust = Mathf.Lerp (initialBlastThrust, 0.0f, Time.deltaTime*3.0f);
				
				// Thrust share is the cosine between nose and aim, zero when sideways or facing
				// away; fuel burns at that rate, so facing the target drains one unit per second.
				MainEngineThrustForce = Mathf.Max(0.0f,Vector3.Dot(transform.forward, aimDirection));
				
				thrusterUndulate += Time.deltaTime;
				
				// Flicker runs ten sine cycles per second, varying thrust by ±10%, plus a large
				// initial-blast term.
				exhaust.localScale = Vector3.one*VMath.Remap(0.0f,_mainEngineThrust, 1.0f,10.0f, 
					(MainEngineThrustForce*VMath.Remap(-1f,1f, 0.9f,1.1f, Mathf.Sin(thrusterUndulate*10f*Mathf.PI*2f)) + initialBlastThrust*25));
				
				if(aimAlignTorqueForce != Vector3.zero){
					rigidbody.AddTorque(aimAlignTorqueForce, ForceMode.Acceleration);
				}
				if(MainEngineThrustForce > 0.0f){
					rigidbody.AddForce(transform.forward*_mainEngineThrust*(MainEngineThrustForce+initialBlastThrust), ForceMode.Acceleration);
				}
				
				fuel -= Time.deltaTime*MainEngineThrustForce;
				
				rigidbody.mass = emptyMass + Mathf.InverseLerp(0.0f, maxFuel, fuel)*fuelMass;
				
				audio.volume = Mathf.Clamp(MainEngineThrustForce+initialBlastThrust,0,1);
				
				yield return new WaitForFixedUpdate();
			}
			
			renderer.enabled = false;
			exhaust.renderer.enabled = false;
			
			yield return new WaitForSeconds(2.0f);
			
			_missileThink = false;
			audio.Stop();
			
			Destroy();
		}
	}
}
