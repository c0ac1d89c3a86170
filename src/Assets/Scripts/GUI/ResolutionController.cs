/*
 * Finds the listed resolution nearest to the current screen size and changes resolution or display
 * mode through Screen.SetResolution.
 */
using UnityEngine;

public class ResolutionController : MonoBehaviour {
	public enum DisplayModes {
		Fullscreen,
		Borderless,
		Windowed
	}
	
	public int CurrentResolutionIndex {
		get {
			// Distance is the summed width and height difference; ties keep the lower index.
			// Example: a 1366x768 screen is 134 from 1280x720 and 366 from 1600x900, so 1280x720
			// is chosen.
			int best = 0;
			for (int i = 1; i < Screen.resolutions.Length; i++)
				if (Distance(Screen.resolutions[i]) < Distance(Screen.resolutions[best])) best = i;
			return best;
		}
	}
	
	public string CurrentResolutionString {
		get { return GetResolutionString(Screen.resolutions[CurrentResolutionIndex]); }
	}
	
	int Distance(Resolution r) {
		return Mathf.Abs(r.width - Screen.width) + Mathf.Abs(r.height - Screen.height);
	}
	
	public string GetResolutionString(Resolution r) {
		return r.width + " x " + r.height;
	}
	
	public void TryChangeResolution(int index) {
		Screen.SetResolution(Screen.resolutions[index].width, Screen.resolutions[index].height, Screen.fullScreen);
	}
	
	public void TryChangeDisplayMode(DisplayModes mode) {
		if (mode == DisplayModes.Borderless) {
			// Borderless uses the last listed resolution in windowed mode.
			Resolution r = Screen.resolutions[Screen.resolutions.Length - 1];
			Screen.SetResolution(r.width, r.height, false);
		} else
			Screen.SetResolution(Screen.width, Screen.height, mode == DisplayModes.Fullscreen);
	}
}
