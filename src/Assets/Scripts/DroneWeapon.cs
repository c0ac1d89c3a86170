/*
 * Fire draws volleySize projectiles from oPool at this weapon's pose, sends each at victim with
 * the attacker's velocity plus random spread, and adds each projectile's damage to
 * victim.incomingDamageAmount; without a pool it adds only this weapon's damagePerShot.
 */
using UnityEngine;

public class DroneWeapon : MonoBehaviour {
	
	[SerializeField]
	private ObjectPool oPool;
	
	public float damagePerShot;
	public float fireDelay;
	
	public int maxAmmo = -1;
	public int ammo = -1;
	
	public int magazine = -1;
	public int maxMagazine = -1;
	
	public int volleySize = 1;
	
	public virtual void Fire(SalvoTarget victim, GameObject attacker){
		if(oPool){
			for(int j = 0;j<volleySize;j++){
				DroneProjectile dp = oPool.GetPooledObject(transform.position, transform.rotation).GetComponent<DroneProjectile>();
				
				// Ends the volley if the pooled object has no DroneProjectile.
				if(!dp){
					return;
				}
				audio.pitch = Time.timeScale * Random.Range(0.9f, 1.1f);
				audio.Play();
				
				//Set missile properly
				if(!victim){
					return;
				}
				dp.target = victim;
				dp.owner = attacker;
				dp.rigidbody.velocity = attacker.rigidbody.velocity + Random.onUnitSphere*5.0f;
				
				victim.incomingDamageAmount += dp.damagePerShot;
			}
		}else if(victim){
			victim.incomingDamageAmount += damagePerShot;
		}
	}
}
