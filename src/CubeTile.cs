using UnityEngine;

/// <summary>
/// Holds no data, and both message methods are empty.
/// </summary>
public class CubeTile : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	private void OnValidate() {
		
	}
}
