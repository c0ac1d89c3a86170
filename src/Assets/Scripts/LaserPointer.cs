/*
 * Draws a forward laser from this object, updated by a coroutine started in Start. Each frame it
 * casts two 100-unit rays, both starting one unit ahead. One ray hits the Gate and Enemy layers:
 * it marks a SalvoTarget as targeted, or else places a sprite dot on the gate's plane and flags a
 * near-centre hit. The other ray hits the Obstacle layer and places the end dot. The laser texture
 * scrolls with forward speed.
 */
using UnityEngine;
using System.Collections;

public class LaserPointer : MonoBehaviour
{
	[SerializeField] Transform			LaserDot;
	[SerializeField] Transform			LaserGateDot;
	[SerializeField] LineRenderer		Laser;
	[SerializeField] MeshRenderer		LaserShell;
	
	bool								_updateLaser;
	
 	IEnumerator UpdateLaser()
	{
		if (_updateLaser)
		{
			yield break;
		}
		if (!LaserDot)
		{
			yield break;
		}
		
		_updateLaser = true;
		
		// The dots are detached so the world positions set below are not moved by this object's
		// motion.
		LaserDot.parent = null;
		LaserGateDot.parent = null;
		
		int GateMask = (1 << LayerMask.NameToLayer("Gate"));
		GateMask |= (1 << LayerMask.NameToLayer("Enemy"));
		int ObstacleMask = (1 << LayerMask.NameToLayer("Obstacle"));
		
		float laserTextureOffset = 0.0f;
		
		SpriteRenderer spriteRenderer = LaserGateDot.GetComponent<SpriteRenderer>();
		Color clearColor = new Color(1.0f, 1.0f, 1.0f, 0.25f);
			
		while (_updateLaser)
		{
			yield return null;
		
			RaycastHit hit;
			if (Physics.Raycast(transform.position+transform.forward, transform.forward, out hit, 100.0f, GateMask))
			{
				SalvoTarget paintedTarget = hit.transform.gameObject.GetComponent<SalvoTarget>();
				if (paintedTarget)
				{
					paintedTarget.targeted = true;
				}
				else
				{
					Vector3 intersectionPoint;
					// Uses the hit object's up axis as the plane normal, so the dot lands on the
					// gate's face and not on its collider surface.
					if (VMath.LinePlaneIntersection(out intersectionPoint, transform.position, transform.forward, hit.transform.up, hit.transform.position))
					{
						LaserGateDot.position = intersectionPoint;
	
						bool bullsEye = (intersectionPoint - hit.transform.position).magnitude < 2.0f;
						if (bullsEye)
						{
							Gate hitGate = hit.transform.GetComponent<Gate>();
							if (hitGate)
							{
								hitGate.LaserHit = true;	
							}
						}
						
						LaserGateDot.rotation = hit.transform.rotation;
						LaserGateDot.Rotate(Vector3.right, 90.0f, Space.Self);
						LaserGateDot.localScale = Vector3.one * (bullsEye ? 2.0f : 1.0f) * VMath.Remap(100.0f, 1.0f, 2.5f, 1.0f, hit.distance);
						// InverseLerp clamps, so the dot's alpha is 0.25 at 1 unit or closer and
						// fully opaque from 5 units out.
						spriteRenderer.color = Color.Lerp(clearColor, Color.white, Mathf.InverseLerp(1.0f, 5.0f, hit.distance));
						spriteRenderer.enabled = true;
					}
				}
			}
			else
			{
				spriteRenderer.enabled = false;

			}

			if (Physics.Raycast(transform.position+transform.forward, transform.forward, out hit, 100.0f, ObstacleMask))
			{
				// Pushed 0.1 along the normal so the dot sits just off the surface.
				LaserDot.position = hit.point + hit.normal * 0.1f;
				LaserDot.light.enabled = true;
				LaserShell.enabled = true;
			}
			else
			{
				LaserDot.light.enabled = false;
				LaserShell.enabled = false;
			}

			// Speed along the beam divided by 12.5 sets the scroll rate; modulo 1 keeps the offset
			// between −1 and 1.
			laserTextureOffset = (laserTextureOffset + (rigidbody.velocity.magnitude * Vector3.Dot(rigidbody.velocity.normalized, transform.forward) * Time.deltaTime / 12.5f))%1.0f;
			Laser.renderer.material.SetTextureOffset("_MainTex", new Vector2(laserTextureOffset, 0.0f));
			
		}
	}

	void Start()
	{
		StartCoroutine(UpdateLaser());
	}

}
