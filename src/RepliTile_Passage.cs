using UnityEngine;

public class RepliTile_Passage : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Logs once per instance when it starts.
		Debug.Log("Start");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
