using UnityEngine;

/// <summary>
/// Saves GhostPrefs on focus change, pause, quit, destroy and level load, so changes persist
/// without explicit save calls.
/// </summary>
public class GhostPrefsAutoSave : MonoBehaviour {

	//Automatically call GhostPrefs.Save on certain events
	//Can attach GhostPrefsAutoSave to any gameobject or even create your own object that is not destroyed on load to have GhostPrefsAutoSave on it
	void OnApplicationFocus(bool focused) {
		GhostPrefs.Save();
	}

	void OnApplicationPause(bool paused) {
		GhostPrefs.Save();
	}

	void OnApplicationQuit() {
		GhostPrefs.Save();
	}

	void OnDestroy() {
		GhostPrefs.Save();
	}

	void OnLevelWasLoaded(int level) {
		GhostPrefs.Save();
	}
}
