/*
 * Start spawns one randomly chosen prefab from Tiles at this transform and marks its RepliTile as
 * an inner tile with unit extents.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepliTile_Spawner : MonoBehaviour {

	public List<GameObject> Tiles;

	// Use this for initialization
	void Start () {
		GameObject repliTileSpawned = (GameObject)Instantiate(Tiles[Random.Range(0, Tiles.Count)], transform.position, transform.rotation);
		RepliTile repliTile = repliTileSpawned.GetComponent<RepliTile>();
		// Start on the spawned object runs after Instantiate returns, so it reads these values.
		repliTile.top = 1f; repliTile.bottom = 1f; repliTile.left = 1f; repliTile.right = 1f; repliTile.inner = true;
	}
}
