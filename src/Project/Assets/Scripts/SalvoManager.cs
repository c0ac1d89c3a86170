/*
 * Specialises the endless level manager to spawn pooled obstacles ahead of the player. FixedUpdate
 * keeps worldAltitude 75 units below the player and eases flightPath toward the player's forward
 * direction. SpawnObjects places up to SpawnSlices targets, one per frame, along that smoothed
 * heading with a noise-based sideways bias, skips any spot within 5 units of an active obstacle,
 * and then waits 3 seconds before another run may start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SalvoManager : EndlessLevelManager
{
    [System.NonSerialized]
    bool _spawnObjects;    
    Vector3 flightPath;

    public override void Awake()
    {
        base.Awake();

        if (Player.player)
        {
            flightPath = Player.player.transform.forward;
        }

    }

    public override IEnumerator SpawnObjects()
    {
        if (_spawnObjects)
            yield break;

        _spawnObjects = true;

		if (Player.NewGame)
        {
            Player.NewGame = false;
            // On a new game, altitude is pulled down to at least 75 below the player.
            worldAltitude = Mathf.Min(worldAltitude, Player.player.transform.position.y - 75f);
        }

        // Three noise samples at the player's world position (floating-origin offset added); the
        // -500 shifts on y and z make the three components differ.
        Vector3 targetOffset = new Vector3(
            simplex.coherentNoise(Player.player.transform.position.x + FloatingOrigin.offset.x, Player.player.transform.position.y + FloatingOrigin.offset.y, Player.player.transform.position.z + FloatingOrigin.offset.z, 1, 500, 0.5f, 0f, 0.25f),
            simplex.coherentNoise(Player.player.transform.position.x + FloatingOrigin.offset.x, Player.player.transform.position.y + FloatingOrigin.offset.y - 500f, Player.player.transform.position.z + FloatingOrigin.offset.z, 1, 500, 0.5f, 0f, 0.25f),
            simplex.coherentNoise(Player.player.transform.position.x + FloatingOrigin.offset.x, Player.player.transform.position.y + FloatingOrigin.offset.y, Player.player.transform.position.z + FloatingOrigin.offset.z - 500f, 1, 500, 0.5f, 0f, 0.25f)
            );

        SpawnPos = Player.player.transform.position;
        // The obstacle list is read once per run; new spawns are appended, so later slices in the
        // same run also keep 5 units from them, and inactive entries are ignored.
        List<GameObject> targets = new List<GameObject>(GameObject.FindGameObjectsWithTag("Obstacle"));
        
        for (int i = 0; i < SpawnSlices; i++) 
        {
            
            // The 1.5 to 0.35 weighting keeps the heading near flightPath; the distance is
            // SpawnRadius × 0.95 to 1.25 from the player, plus up to 25 units of jitter.
            Vector3 newTargetPos = Vector3.Normalize(flightPath * 1.5f + targetOffset.normalized * 0.35f) * SpawnRadius * Random.Range(0.95f, 1.25f) + SpawnPos + Random.insideUnitSphere * 25f;
            bool spawnTarget = true;
            
            foreach (GameObject target in targets) 
            {
                if (target.activeSelf && (target.transform.position - newTargetPos).magnitude < 5f)
                {
                    spawnTarget = false;
                    break;
                }
            }

            if (spawnTarget)
            {
                targets.Add(objectpool.GetPooledObject(newTargetPos, default(Quaternion)));
            }
            yield return null;
        }
        yield return new WaitForSeconds(3f);

        _spawnObjects = false;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
		worldAltitude = Player.player.transform.position.y - 75f;

        // A quarter of delta time per step makes flightPath trail turns, so spawns follow the
        // average heading rather than every twitch.
        flightPath = Vector3.Slerp(flightPath, Player.player.transform.forward, Time.deltaTime * 0.25f);
    }
}
