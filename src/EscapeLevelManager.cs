using UnityEngine;

/// <summary>
/// Escape mode. Its fields are static so other scripts can read them, and Awake reassigns them
/// because statics outlive a scene reload.
/// </summary>
public class EscapeLevelManager : MonoBehaviour {
    public static float SpawnRadius = 100;              //radius at which to spawn props and pillars
    public int SpawnSlices = 5;                         //number of pillar to spawn at a time around the circle

    public static Vector3 SpawnPos;                     //the current position around which we are spawning
    public static SimplexNoiseGenerator simplex;        //seeded simplex noise generator
    public static Transform player;
    public Transform _player;

    public static float worldAltitude;                  //the accumulated change in player y position relative to start

    private ObjectPool objectpool;


    private void OnEnable() {
        Tempo.onBeat += OnBeat;
    }

    private void OnDisable() {
        Tempo.onBeat -= OnBeat;
    }

    private void Awake() {
        objectpool = GetComponent<ObjectPool>();
        player = _player;

        // Flattened to y = 0, as in the endless mode.
        SpawnPos = Vector3.Scale(player.position, new Vector3(1, 0, 1));
        worldAltitude = 0;
        SpawnRadius = 100;
        simplex = new SimplexNoiseGenerator("randomseedstring");
    }



    //Spawns a new segment ahead of the player
    private GameObject SpawnSegment() {
        // Segments appear 100 units straight ahead of the player.
        Vector3 newSegmentPos = player.position + (player.forward) * 100;

        //Get a new segment from the ObjectPool
        return objectpool.GetPooledObject(newSegmentPos, new Quaternion());
    }

    // Called on every beat
    private void OnBeat() {
        // Only beat 0 spawns, so there is at most one segment per bar.
        if (Tempo.timing.beat == 0) {
            GameObject segment = SpawnSegment();
            // The segment is stretched 5x along z, and LookAt turns that long axis to the player's
            // forward direction.
            segment.transform.localScale = new Vector3(1, 1, 5 * 1);
            segment.transform.LookAt(segment.transform.position + player.forward * 100, Vector3.up);
        }
    }

    private void Update() {

        Vector3 PlayerPos = new Vector3(player.position.x, 0, player.position.z);
        if (EventManager.gamestage == EventManager.GameStage.outro) {
            SpawnPos = PlayerPos;
            worldAltitude = player.position.y;

            //restart once all pillars are dead
            if (GameObject.FindGameObjectsWithTag("Obstacle").Length == 0) {
                // Unlike the endless mode, an emptied outro goes straight back to running.
                EventManager.eventmanager.SetGameStage(EventManager.GameStage.running);
            }

            return;
        }
    }
}
