/*
 * Runs the menu camera: it glides forward, keeps the menu music in line with the sound and music
 * options, and fades a dark overlay in when GUIMain asks for the background to be dimmed.
 */
using UnityEngine;

public class MenuMainCamera : MonoBehaviour{
	
	[SerializeField]
	private GameObject DarkSpotBG;
	private float backgroundDimmingAlpha=0;
	
	/// <summary>
	/// Adjusts graphical FX related to menu / options / pause.
	/// </summary>
	private void UIBackgroundDimmingFX() {
		// Changes by 5 per second, so a full dim or undim takes 0.2 s.
		backgroundDimmingAlpha = Mathf.MoveTowards(backgroundDimmingAlpha, GUIMain.dimBackground ? 1 : 0, Time.unscaledDeltaTime*5f);
		
		//...adjust position, set appropriate alpha
		DarkSpotBG.transform.localPosition = new Vector3(0, 0, Camera.main.nearClipPlane + .05f);
		DarkSpotBG.renderer.enabled = (backgroundDimmingAlpha > 0);
		// At full dimming this reaches half-transparent black.
		DarkSpotBG.renderer.material.color = Color.Lerp(Color.clear, Color.black, backgroundDimmingAlpha*.5f);
	}
	
	// Use this for initialization
	void Start () {
		// Resets timeScale because the forward motion in Update is scaled by deltaTime.
		Time.timeScale = 1.0f;
		backgroundDimmingAlpha = 0;
		bool shouldPlay = OptionSound.sound && OptionSound.soundLevel > 0 && OptionMusic.music && OptionMusic.musicLevel > 0;
		// Sets the volume directly at start, so there is no fade-in on entry.
		audio.volume = shouldPlay ? OptionMusic.musicLevel : 0;
	}

	private void UpdateMusic() {
		bool shouldPlay = OptionSound.sound && OptionSound.soundLevel > 0 && OptionMusic.music && OptionMusic.musicLevel > 0;
		if(shouldPlay && !audio.isPlaying) {
			audio.Play();
		} else if(!shouldPlay && audio.isPlaying) {
			audio.Stop();
		}
		audio.volume = Mathf.MoveTowards(audio.volume, shouldPlay ? OptionMusic.musicLevel : 0, Time.unscaledDeltaTime*5f);
	}
	
	// Update is called once per frame
	void Update () {
		UpdateMusic();
		transform.position += Vector3.forward*Time.deltaTime*25f;
		UIBackgroundDimmingFX();
	}
}
