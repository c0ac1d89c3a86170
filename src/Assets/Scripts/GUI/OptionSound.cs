/*
 * Master sound tile. A click toggles mute, and while sound is on, a vertical drag or d-pad adjusts
 * a 0..1 level. The level is shown as a progress ring and a percentage. State lives in static
 * fields so OptionMusic and OptionAudio can read it. Drag and release events are also forwarded to
 * OptionMusic, so one gesture drives both tiles. Settings are saved on click and at the end of a
 * drag. refreshTile keeps this tile's state, OptionAudio's state, the listener volume and the
 * automatic open state consistent.
 */
using UnityEngine;

public class OptionSound : GUITile {
	/// <summary>
	/// Set in Awake so other tiles can reach this instance.
	/// </summary>
	public static OptionSound optionsound;
	public static bool sound = false;
	public static float soundLevel;
	Texture _defaultTexture;
	[SerializeField] GUITexture _indicatorTexture;
	[SerializeField] GUIText _indicatorText;
	int _indicatorTextFontSize;
	[SerializeField] GUITexture _indicatorBGTexture;
	
	public override void Awake() {
		optionsound = this;
		base.Awake();
		// Remembers the normal texture, because a drag replaces textures[0] with a blank button
		// and OnRelease restores it.
		_defaultTexture = textures[0];
		_indicatorTextFontSize = _indicatorText.fontSize;
		LoadPrefs();
	}
	
	public override void OnShown() {
		_indicatorText.enabled = false;
		_indicatorTexture.texture = GUIMain.guimain.GetProgressRingTexture(soundLevel);
		// The ring shows only while sound is on and the level is above zero.
		_indicatorTexture.enabled = _indicatorBGTexture.enabled = (sound && soundLevel > 0);
		OptionMusic.optionmusic.UpdateIndicatorDisplay();
		_indicatorTexture.color = new Color(.5f, .5f, .5f, .25f);
		// A 24 * UIScale square at the tile's xMax/yMin corner; the background texture shares this
		// rect.
		_indicatorTexture.pixelInset = _indicatorBGTexture.pixelInset = new Rect(
			guiTexture.pixelInset.xMax - 24 * GUIMain.UIScale,
			guiTexture.pixelInset.yMin,
			24 * GUIMain.UIScale,
			24 * GUIMain.UIScale);
		
		base.OnShown();
	}
	
	public override void OnHide() {
		_indicatorBGTexture.enabled = false;
		_indicatorTexture.enabled = false;
		_indicatorText.enabled = false;
		base.OnHide();
	}
	
	void LoadPrefs() {
		sound = !(PlayerPrefs.GetInt("options.sound", 1) == 0);
		soundLevel = PlayerPrefs.GetFloat("options.soundLevel", 1);
		refreshTile();
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt("options.sound", sound ? 1 : 0);
		PlayerPrefs.SetFloat("options.soundLevel", soundLevel);
	}
	
	public override void OnReleaseOver(Vector2 clickPosition) {
		OptionMusic.optionmusic.MusicReleaseCallback();
		base.OnReleaseOver(clickPosition);
	}
	
	public override void OnRelease() {
		textures[0] = _defaultTexture;
		_indicatorText.enabled = false;
		_indicatorTexture.enabled = _indicatorBGTexture.enabled = (sound && soundLevel > 0);
		OptionMusic.optionmusic.UpdateIndicatorDisplay();
		_indicatorTexture.color = new Color(.5f, .5f, .5f, .25f);
		// Returns the ring to the background's small rect, which dragging never changes.
		_indicatorTexture.pixelInset = _indicatorBGTexture.pixelInset;
		// Only a drag saves here; a click saves in OnClick.
		if (dragged) {
			refreshTile();
			SavePrefs();
		}
		base.OnRelease();
	}
	
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		if (sound) {
			// On the first drag event, the ring grows to fill the tile inset 4 units on each side
			// and the percentage text appears.
			if (!dragged) {
				textures[0] = GUIMain.guimain.blankButton;
				_indicatorTexture.pixelInset = new Rect(
					guiTexture.pixelInset.x + 4,
					guiTexture.pixelInset.y + 4,
					guiTexture.pixelInset.width - 8,
					guiTexture.pixelInset.height - 8);
				_indicatorTexture.color = new Color(.5f, .5f, .5f, .5f);
				_indicatorText.enabled = true;
				_indicatorText.fontSize = Mathf.RoundToInt(_indicatorTextFontSize * GUIMain.UIScale);
				_indicatorText.pixelOffset = new Vector2(guiTexture.pixelInset.center.x, guiTexture.pixelInset.center.y);
				_indicatorBGTexture.enabled = false;
			}
			// Each d-pad unit changes the level by 0.01, with the sign inverted; drag adds 0.003
			// per unit, so 100 units up adds 0.3. The result is clamped to 0..1.
			soundLevel = Mathf.Clamp(soundLevel + (dPadInput != 0 ? dPadInput * -0.01f : dragRelative.y * 0.003f), 0, 1f);
			float oldVol = AudioListener.volume;
			// The volume is applied live during the drag; the value is saved on release.
			AudioListener.volume = soundLevel;
			_indicatorTexture.texture = GUIMain.guimain.GetProgressRingTexture(soundLevel);
			// Sound on at level 0 shows as pending, and muted shows as disabled; OptionAudio
			// mirrors the same state.
			GUITile.TileState t = (sound) ? (soundLevel > 0 ? TileState.normal : TileState.pending) : TileState.disabled;
			tilestate = t;
			OptionAudio.optionaudio.tilestate = t;
			_indicatorText.text = Mathf.RoundToInt(Mathf.Lerp(0, 100, soundLevel)).ToString() + "%";
			// Clicks only when the volume actually moved, so a drag pinned at 0 or 1 stays silent.
			if (oldVol != soundLevel) GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.volumeClick);
		}
		
		base.OnDrag(dragAbsolute, dragRelative, dPadInput);
		// The forward to OptionMusic happens whether or not sound is on.
		OptionMusic.optionmusic.MusicDragCallback(dragAbsolute, dragRelative, dPadInput);
	}
	
	void refreshTile() {
		GUITile.TileState t = (sound) ? (soundLevel > 0 ? TileState.normal : TileState.pending) : TileState.disabled;
		tilestate = t;
		OptionAudio.optionaudio.tilestate = t;
		AudioListener.volume = sound ? soundLevel : 0;
		bool oldOpen = open;
		// Opens automatically only when audible, and stays open only while OptionAudio is open;
		// the open/close update runs only on an actual change.
		openAutomatically = (sound && soundLevel > 0) ? true : false;
		open = openAutomatically && OptionAudio.optionaudio.open;
		if (open != oldOpen) UpdateOpenCloseSingleTile();
	}
	
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false) {
		// When the click is flagged to be ignored, mute is not toggled, but the base handler still
		// runs.
		if (!hacks.ignoreNextClick) {
			sound = !sound;
			refreshTile();
			// refreshTile has already restored the listener volume, so the confirmation click is
			// audible; muting plays nothing.
			if (sound) GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.volumeClick, true);
			SavePrefs();
		}
		base.OnClick(clickPosition);
	}
}
