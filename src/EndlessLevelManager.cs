using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Scene singleton that spawns pillar arcs around the player, tracks difficulty and world altitude,
/// drives the fog height and ends the run. The static reference is set in Awake, so a later
/// instance replaces an earlier one.
/// </summary>
public class EndlessLevelManager : MonoBehaviour {

	public static EndlessLevelManager endlesslevelmanager;

    public float SpawnRadius = 100;         //radius at which to spawn props and pillars
    public int SpawnSlices = 5;             //number of pillar to spawn at a time around the circle

    public bool _spawnActive;               //can we currently spawn?
    public Vector3 SpawnPos;                //the current position around which we are spawning
    public SimplexNoiseGenerator simplex;   //seeded simplex noise generator
    public float worldAltitude;             //the accumulated change in player y position relative to start
    public float worldRotation;             //the accumulated change in player yrotation relative to start
    public float outOfBounds;               //a normalized score of how far out of bounds the player is

    public ObjectPool objectpool;           //the pillar pool containing all our cached pillar game objects

    public float difficultyScore = 0;       //the raw difficulty (score-based)
    public float difficulty = 0;            //the normalized difficulty score
    public AlphaSortedGlobalFog _globalFog;
    List<GameObject> pillars;               //our current list of all pillars (for fast searching)
    [System.NonSerialized]
    bool _spawnObjects;

	public virtual void Awake () {
        endlesslevelmanager = this;
        objectpool = GetComponent<ObjectPool>();
        _spawnActive = false;
        // Spawn centre is flattened to y = 0 so the respawn distance check in FixedUpdate measures
        // horizontal travel only.
        SpawnPos = Vector3.Scale(Player.player.transform.position, new Vector3(1, 0, 1));
        worldAltitude = 0;
        difficultyScore = 0;
        difficulty = 0;
        simplex = new SimplexNoiseGenerator("randomseedstring");
        pillars = new List<GameObject>(GameObject.FindGameObjectsWithTag("Obstacle"));
        _globalFog = Camera.main.GetComponent<AlphaSortedGlobalFog>();
	}

    // make sure we're always ready when an event is raised
    public virtual void OnEnable() {
        EventManager.onGameStageChanged += OnGameStageChanged;
    }

    // stop responding to events when it is disabled
    public virtual void OnDisable() {
        EventManager.onGameStageChanged -= OnGameStageChanged;
    }

    public virtual void Start() {
        // The floor reference starts 75 units below the player; SpawnObjects can only lower it
        // further on a new game.
        worldAltitude = Player.player.transform.position.y - 75;
    }

    // Called when a new GameStage is reached
    public virtual void OnGameStageChanged() {
        _spawnActive = EventManager.gamestage == EventManager.GameStage.running;
        // Entering the running stage resets both difficulty values; every other stage keeps them
        // as they are.
        difficultyScore = EventManager.gamestage == EventManager.GameStage.running ? 0 : difficultyScore;
        difficulty = EventManager.gamestage == EventManager.GameStage.running ? 0 : difficulty;
    }

    // Spawns new pillars in a semicircle around the player
    public virtual IEnumerator SpawnObjects() {
        // The flag is cleared only at the end of the sweep, so FixedUpdate can request a spawn
        // every step without stacking sweeps.
        if (_spawnObjects) yield break;                                                             //only one IEnumerator can run at a time
        _spawnObjects = true;
        
        Vector3 PlayerPos = new Vector3(Player.player.transform.position.x, 0, Player.player.transform.position.z);
        
        //Set the world altitude on the first spawned background object 
        if (Player.NewGame) {
            Player.NewGame = false;
            // Min keeps a lower altitude already set, so the floor never jumps up when a new game
            // starts.
            worldAltitude = Mathf.Min(worldAltitude, Player.player.transform.position.y - 75);
        }

        //Which direction is out from the last spawn?
        Vector3 spawnDirection = Vector3.Scale((PlayerPos - SpawnPos), new Vector3(1, 0, 1)).normalized;
        // Noise is sampled at position plus FloatingOrigin.offset, so the same world spot gives
        // the same spin after the origin shifts. The result is scaled to degrees (x400).
        float spin = simplex.coherentNoise(Player.player.transform.position.x + FloatingOrigin.offset.x, Player.player.transform.position.y + FloatingOrigin.offset.y - 500, Player.player.transform.position.z + FloatingOrigin.offset.z, 1, 500, .5f, 0, .25f) * 400;
        // The arc spans 60 degrees either side of the travel direction, and the whole arc is
        // turned by spin.
        Vector3 spawnDirectionStart = Quaternion.Euler(0, spin + 60, 0) * (spawnDirection);
        Vector3 spawnDirectionEnd = Quaternion.Euler(0, spin - 60, 0) * (spawnDirection);

        //Reset the new spawn center
        SpawnPos = PlayerPos;

        //Spawn pillars in an arc in front of the player
        float sweepStep = 1f / SpawnSlices;
		// Refreshed so the proximity check in SpawnPillar sees every tagged pillar, not only ones
		// spawned here.
		pillars = new List<GameObject>(GameObject.FindGameObjectsWithTag("Obstacle"));
        // Steps of 1/SpawnSlices from 0 to 1. Each step spawns a lower and an upper pillar.
        for (float sweepProgress = 0; sweepProgress <= 1; sweepProgress += sweepStep) {
            for (int TopBottom = -1; TopBottom <= 1; TopBottom += 2) {
                // The first half eases from the start edge toward the travel direction, the second
                // half from the end edge toward it. Radius is jittered to 95%-125%, e.g. 95 to 125
                // units for SpawnRadius 100.
                Vector3 newPillarPos = Vector3.Slerp(sweepProgress < .5f ? spawnDirectionStart : spawnDirectionEnd, spawnDirection, sweepProgress < .5f ? Mathf.InverseLerp(0, .5f, sweepProgress) : Mathf.InverseLerp(.5f, 1f, sweepProgress)) * SpawnRadius * Random.Range(.95f, 1.25f) + SpawnPos;
                // TopBottom -1 and 1 place pillars at worldAltitude - 50 and worldAltitude + 150.
                newPillarPos = new Vector3(newPillarPos.x, worldAltitude + 50 + 100 * TopBottom, newPillarPos.z);

                //run the spawn method offered for returning pooled pillars
                SpawnPillar(newPillarPos);
                
                // One pillar per frame spreads the pooling and search cost over the sweep.
                yield return null;
            }
        }
        
        _spawnObjects = false;
    }


    //pull a pillar from the pool
    public Pillar SpawnPillar(Vector3 newPillarPos, Vector3 pillarDirection = new Vector3(), Pillar pseudoParent = null) {
        
        //Check to see if we'll be too close to other pillars
        bool pillarClear = true;
		// Returns null if an active pillar is within 15 units. Child pillars (with a pseudoParent)
		// skip this check. A zero pillarDirection means the direction is derived from noise.
		if (!pseudoParent) {
            foreach (GameObject g in pillars) {
                if (g.activeSelf) {
                    if ((g.transform.position - newPillarPos).magnitude < 15) {
                        pillarClear = false;
                        break;
            		}
                }
            }
        }
        
        if (!pillarClear) return null;

        //calculate the new pillars scale, direction, rotation
        Vector3 scaleNoise = new Vector3(
            Mathf.Abs(endlesslevelmanager.simplex.coherentNoise(newPillarPos.x + FloatingOrigin.offset.x, newPillarPos.y + FloatingOrigin.offset.y - 500, newPillarPos.z + FloatingOrigin.offset.z, 2, 100, difficulty, .25f, 0.25f))
            , Mathf.Abs(endlesslevelmanager.simplex.coherentNoise(newPillarPos.x + FloatingOrigin.offset.x, newPillarPos.y + FloatingOrigin.offset.y, newPillarPos.z + FloatingOrigin.offset.z, 2, 100, difficulty, .25f, 0.25f))
            , Mathf.Abs(endlesslevelmanager.simplex.coherentNoise(newPillarPos.x + FloatingOrigin.offset.x, newPillarPos.y + FloatingOrigin.offset.y + 500, newPillarPos.z + FloatingOrigin.offset.z, 2, 100, difficulty, .25f, 0.25f))
        );
        
        if (pillarDirection == Vector3.zero) 
			pillarDirection = new Vector3(scaleNoise.x, Mathf.Sign(Player.player.transform.position.y - newPillarPos.y) * (Mathf.Abs(scaleNoise.y) * 4 + 1), scaleNoise.z).normalized;

        // The up vector points away from the player, so the pillar faces outward from them.
        Quaternion newPillarRotation = pseudoParent ? pseudoParent.transform.rotation : Quaternion.LookRotation(pillarDirection, (newPillarPos-Player.player.transform.position).normalized);

        //Get a new pillar from the ObjectPool
        GameObject pillar = objectpool.GetPooledObject(newPillarPos, newPillarRotation);
        Pillar pillarComponent = pillar.GetComponent<Pillar>();
        pillars.Add(pillar);

        pillarComponent.heightMult = scaleNoise.y;

        float platformRotation = endlesslevelmanager.simplex.coherentNoise(newPillarPos.x + FloatingOrigin.offset.x, newPillarPos.y + FloatingOrigin.offset.y - 500, newPillarPos.z + FloatingOrigin.offset.z, 1, 500, .5f, 0, .25f) * 400;
        if (!pseudoParent) {
            pillar.transform.Rotate(new Vector3(0, 0, platformRotation), Space.Self);
            // endRotation records the orientation before the random spin below is added.
            pillarComponent.endRotation = pillar.transform.rotation;
            pillarComponent.transform.Rotate(new Vector3(0, 0, Random.Range(-360f, 360f) * scaleNoise.y * 5), Space.Self); //Spinning platforms
        } else {
            pillarComponent.endRotation = newPillarRotation;
        }
        
        // Pillars start at a tenth of full size. Child pillars override this below with the
        // parent's x/y and a thin z.
        pillarComponent.transform.localScale = Vector3.one * .1f;
        pillarComponent.pseudoParent = pseudoParent;
        
        pillarComponent.slamAnchorPosition = newPillarPos;

        if (pseudoParent) {
            pillarComponent.transform.localScale = new Vector3(pseudoParent.transform.localScale.x, pseudoParent.transform.localScale.y, .125f);
            // Children get 1.25-2x the parent's maxScale, but their depth is always 0.125.
            pillarComponent.maxScale = pseudoParent.maxScale * Random.Range(1.25f, 2);
            pillarComponent.maxScale.z = .125f;
        }
        
        return pillarComponent;
    }

	public virtual void FixedUpdate () {

        // Difficulty runs from 1 at score 0 to 6 at score 666 and is clamped beyond that. Score
        // 333 gives 0.5^1.25 ≈ 0.42, so about 3.1.
        difficulty = Mathf.Lerp(1, 6, Mathf.Pow(Mathf.InverseLerp(0, 666, difficultyScore), 1.25f));
        Vector3 PlayerPos = new Vector3(Player.player.transform.position.x, 0, Player.player.transform.position.z);
        
        //End the run if the player has come to rest
        if (Player.player.timeInContact >= 1) {
             if (Player.player.rigidbody.velocity.magnitude < 1) {
                 if (EventManager.gamestage == EventManager.GameStage.running && !Player.player.engine.burn) {
                     EventManager.eventmanager.SetGameStage(EventManager.GameStage.outro);
                 }
             }
        }
        if (EventManager.gamestage == EventManager.GameStage.outro) {
            // During the outro, the spawn centre and altitude follow the player until every
            // obstacle is gone.
            SpawnPos = PlayerPos;
            worldAltitude = Player.player.transform.position.y;

            //end the game and reset all other stuff if all pillars are dead
            if (GameObject.FindGameObjectsWithTag("Obstacle").Length == 0) {
                // On cleanup, altitude is reset to 50 below the player. NewGame lets the next
                // sweep lower it again.
                worldAltitude = Player.player.transform.position.y - 50;
                EventManager.eventmanager.SetGameStage(EventManager.GameStage.cleanup);
                Player.NewGame = true;
                ColourManager.colourManager.ProfileA = 0;
                if (ChaseCamera.chasecamera) {
                    ChaseCamera.chasecamera.colorSchemeChanged = true;
                }
            }
        } else {
            if (_spawnActive) {
                if ((SpawnPos - PlayerPos).magnitude > SpawnRadius * .2f) {      //spawn again once the player has moved 20% of the spawn radius
                    StartCoroutine(SpawnObjects());
                }
            }

            //keep worldAltitude tied to the player while spawning is inactive
            if (!_spawnActive) {
				// While spawning is inactive, the floor stays 50 units below the player.
				worldAltitude = Player.player.transform.position.y - 50;
            }
        }
        
        if (!Player.player.engine.burn || EventManager.gamestage != EventManager.GameStage.running) {
            // difficultyScore approaches ringScore at 10 points per second. It is frozen while
            // burning during a run.
            difficultyScore = Mathf.MoveTowards(difficultyScore, Player.player.ringScore, Time.deltaTime * 10);
        }

        if (EventManager.gamestage == EventManager.GameStage.running && SuperConductor._bSideActive && Player.player.ringScore >= 600) {
                 Player.player.bSideSurvivalTime += Time.deltaTime;
            if (LocalData.localData) {
                LocalData.localData.lData[(int)LocalData.DataID.survivalTime].score = (int) (Time.deltaTime * 1000);
            }
        } else if (Player.player.bSideSurvivalTime > 0) {
             Player.player.bSideSurvivalTime = 0;
            if (LocalData.localData) {
                // When the B-side streak ends, survivalTime replaces survivalHiTime if it is
                // higher, then survivalTime is cleared.
                if (LocalData.localData.lData[(int)LocalData.DataID.survivalTime].score > LocalData.localData.lData[(int)LocalData.DataID.survivalHiTime].score) {
                    LocalData.localData.lData[(int)LocalData.DataID.survivalHiTime].score = 0;
                    LocalData.localData.lData[(int)LocalData.DataID.survivalHiTime].score = LocalData.localData.lData[(int)LocalData.DataID.survivalTime].score;
                }
                LocalData.localData.lData[(int)LocalData.DataID.survivalTime].score = 0;
            }
        }

        //inc/decrement the fog height depending on whether we're out of bounds or not
        worldAltitude = Mathf.Max(worldAltitude, Player.player.transform.position.y - 300f);
        // outOfBounds is 0 at 15 units above the floor and 1 at 40, e.g. 27.5 above gives 0.5.
        outOfBounds = Mathf.InverseLerp(15, 40, Player.player.transform.position.y - worldAltitude);

        if (_globalFog) {
            // Fog eases toward 100 units under the floor but is never higher than 5 units under
            // the player.
            _globalFog.height = Mathf.Min(Player.player.transform.position.y - 5, Mathf.Lerp(_globalFog.height, worldAltitude - 100f, Time.deltaTime));
            _globalFog.heightScale = VMath.Remap(200f, 0f, 5, 300, Player.player.transform.position.y - _globalFog.height, 1, false);
        }
	}
}
