/*
 * Destroy only deactivates the object; enabling it again turns its renderer back on.
 */
using UnityEngine;

public class DroneProjectile : MonoBehaviour {
	
	public SalvoTarget target;
	public GameObject owner;
	public float damagePerShot;
	
	public virtual void OnEnable(){
		renderer.enabled = true;
	}
	
	public virtual void Destroy(){
		gameObject.SetActive(false);
	}
}
