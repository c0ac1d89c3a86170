/*
 * Each late update moves up to 300 live particles onto a 5×5×5 lattice with 4-unit spacing,
 * centred on the multiple of 4 nearest the point 4 units ahead of the player, so the grid snaps
 * from cell to cell instead of sliding.
 */
using UnityEngine;

public class particle3DGrid : MonoBehaviour
{
	public ParticleSystem particles;
	public Transform player;
	ParticleSystem.Particle[] gos = new ParticleSystem.Particle[300];

	void Start ()
	{
		
	}

	void LateUpdate()
	{
		int i = 0;
		int count = 0;

		count = particles.GetParticles(gos);
		
		Vector3 offset = player.position + player.forward * 4f;

		// Example: x 9.7 becomes 2.425, rounds to 2, and returns as 8.
		offset = new Vector3(Mathf.Round(offset.x * 0.25f), Mathf.Round(offset.y * 0.25f), Mathf.Round(offset.z * 0.25f)) * 4f;

		for (;i < count; i++)
		{
			// Example: i 37 gives (0, 0, -1) × 4 plus the offset. Indices from 125 upward repeat
			// the same 125 cells, so extra particles stack.
			Vector3 position = new Vector3((i % 5) - 2, (i / 5 % 5) - 2, (i / 25 % 5) - 2) * 4f + offset;
			gos[i].position = position;
		}
		particles.SetParticles(gos, count);
	}
}
