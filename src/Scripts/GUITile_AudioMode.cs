/*
 * Tile that picks the audio speaker mode by vertical drag or d-pad steps, showing it through
 * override textures indexed by the mode. The mode is static, so all instances share it. Awake
 * loads it from PlayerPrefs, defaulting to the current speaker mode, and applies it to
 * AudioSettings; a release after a drag writes it back.
 */
using UnityEngine;

public class GUITile_AudioMode : GUITile {

	[SerializeField] static AudioMode audiomode;
	enum AudioMode {
		Mono = 0,
		Stereo = 1,
		Quad = 2,
		Surround = 3,
		Mode5point1 = 4,
		Mode7point1 = 5,
		Prologic = 6
	}
	
	float _audioModeDragOffset;
	
	public override void Awake ()
	{
		base.Awake ();
		LoadPrefs();
	}
	
	public override void OnShown ()
	{
		hacks.overrideTextureIndex = (int)audiomode;
		base.OnShown ();
	}
	
	public override void OnRelease ()
	{
		if (dragged) {
			SavePrefs();
		}
		base.OnRelease();
	}
	
	public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		if (OptionSound.sound == true && (OptionSound.soundLevel > 0f)) {
			if (!dragged) {
				_audioModeDragOffset = dragRelative.y;
			} else {
				_audioModeDragOffset += dragRelative.y;
			}
			// One step per 24 pixels of accumulated vertical drag, rounded, unless a d-pad step is
			// given; the remainder is dropped after a step.
			int offset = dPadInput != 0 ? dPadInput : Mathf.RoundToInt(_audioModeDragOffset / 24f);
			
			if (offset != 0) {
				_audioModeDragOffset = 0f;
				AudioMode oldAudioMode = audiomode;
				int n = System.Enum.GetValues(typeof(AudioMode)).Length;
	            // C# % keeps the dividend's sign, so negatives are wrapped: Mono (0) stepped by -1
	            // gives -1, then 6, Prologic.
	            int r = ((int)audiomode + offset) % n;
	            if (r < 0) {
	                r += n;
	            }
				audiomode = (AudioMode)r;
				if (oldAudioMode != audiomode) {
					GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick, false);
					hacks.overrideTextureIndex = (int)audiomode;
				}
			}
		}
		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}
	
	void SetSpeakerMode()
	{
		// Unmatched values keep the current speaker mode.
		AudioSettings.speakerMode = (audiomode == AudioMode.Mono) ? AudioSpeakerMode.Mono : (audiomode == AudioMode.Stereo) ? AudioSpeakerMode.Stereo : (audiomode == AudioMode.Quad) ? AudioSpeakerMode.Quad : (audiomode == AudioMode.Surround) ? AudioSpeakerMode.Surround : (audiomode == AudioMode.Mode5point1) ? AudioSpeakerMode.Mode5point1 : (audiomode == AudioMode.Mode7point1) ? AudioSpeakerMode.Mode7point1 : (audiomode == AudioMode.Prologic) ? AudioSpeakerMode.Prologic : AudioSettings.speakerMode;
	}
	
	AudioMode DeserialzeAudioSpeakerMode(AudioSpeakerMode aMode)
	{
		// Speaker modes with no entry here default to Stereo.
		return (aMode == AudioSpeakerMode.Mono) ? AudioMode.Mono : (aMode == AudioSpeakerMode.Stereo) ? AudioMode.Stereo : (aMode == AudioSpeakerMode.Quad) ? AudioMode.Quad : (aMode == AudioSpeakerMode.Surround) ? AudioMode.Surround : (aMode == AudioSpeakerMode.Mode5point1) ? AudioMode.Mode5point1 : (aMode == AudioSpeakerMode.Mode7point1) ? AudioMode.Mode7point1 : (aMode == AudioSpeakerMode.Prologic) ? AudioMode.Prologic : AudioMode.Stereo;
	}

	void LoadPrefs()
	{
		audiomode = (AudioMode)PlayerPrefs.GetInt("options.audiomode", (int)DeserialzeAudioSpeakerMode(AudioSettings.speakerMode));
		SetSpeakerMode();
	}
	
	void SavePrefs()
	{
		// Only stores the choice; AudioSettings is updated in LoadPrefs.
		PlayerPrefs.SetInt("options.audiomode", (int)audiomode);
	}
}
