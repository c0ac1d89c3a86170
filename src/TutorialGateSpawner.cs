/*
 * Every second, counts the "Gate" objects on screen and, if there are fewer than five, adds a gate
 * ahead of the player.
 */
using UnityEngine;

public class TutorialGateSpawner : MonoBehaviour {
    public GameObject GateObject;
    public Transform player;
    float SpawnTime;
	
    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // SpawnTime starts at zero, so the first Update already spawns.
        SpawnTime -= Time.deltaTime;
        if (SpawnTime < 0) {
            SpawnTime = 1;
            int TotalGatesOnScreen = 0;
            Object[] gates = GameObject.FindGameObjectsWithTag("Gate");
            foreach(GameObject gate in gates){
                Renderer myRenderer = gate.GetComponent<Renderer>();
                TotalGatesOnScreen += myRenderer.isVisible ? 1 : 0;
            }
            
            if (TotalGatesOnScreen < 5) {
                // Speed scales the spread: at 40 units/s, t = 0.5, so the gate is 150 ahead, the
                // sideways offset is an integer from -5 to 4 times 1.25, and the lift is up to
                // 3.75; t reaches 1 at 80 units/s.
                Vector3 spawnPos = player.position + player.forward * Mathf.Lerp(100, 200, player.rigidbody.velocity.magnitude * .0125f) + player.right * (float)Random.Range(-5, 5) * Mathf.Lerp(.5f,2, player.rigidbody.velocity.magnitude * .0125f) + player.up * (Random.Range(0, Mathf.Lerp(.5f, 7, player.rigidbody.velocity.magnitude * .0125f)));
                GameObject newgate = (GameObject)GameObject.Instantiate(GateObject, spawnPos, player.rotation);
                newgate.transform.LookAt(transform.position + player.transform.up, (player.position - transform.position).normalized);
			}
        }
	}
}
