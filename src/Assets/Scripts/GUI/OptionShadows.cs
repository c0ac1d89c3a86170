/*
 * Picks one of five shadow modes by drag or d-pad, saves the mode, and applies its numeric value
 * directly as the Unity quality level. A Unity quality level also carries its own vSync and
 * anti-aliasing settings. For that reason, UpdateShadows restores the saved vsync mode and
 * re-applies anti-aliasing after every level change. Off shows the tile as disabled.
 */
using UnityEngine;

public class OptionShadows : GUITile {
	float _dragOffset = 0;
	
	enum ShadowMode {
		off = 0,
		lowQuality = 1,
		medQuality = 2,
		highQuality = 3,
		HDQuality = 4
	}
	
	[SerializeField] ShadowMode _shadowmode = ShadowMode.highQuality;
	
	public override void Awake() {
		base.Awake();
		LoadPrefs();
	}
	
	void UpdateShadows() {
		tilestate = _shadowmode == ShadowMode.off ? TileState.disabled : TileState.normal;
		// Medium, high and HD select override textures 0, 1 and 2; off and low leave the override
		// turned off.
		hacks.useOverrideTexture = _shadowmode >= ShadowMode.medQuality;
		hacks.overrideTextureIndex = _shadowmode == ShadowMode.medQuality ? 0 : _shadowmode == ShadowMode.highQuality ? 1 : 2;
		// The enum value is used as the quality level index, so the project's quality levels must
		// follow this same order, from 0 to 4.
		QualitySettings.SetQualityLevel((int)_shadowmode);
		// Reads the same key that OptionVSync saves, with 0 when nothing is stored.
		QualitySettings.vSyncCount = PlayerPrefs.GetInt("options.vsyncmode", 0);
		OptionAntiAliasing.optionantialiasing.ApplyAntiAliasing();
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt("options.shadows", (int)_shadowmode);
	}
	
	void LoadPrefs() {
		_shadowmode = (ShadowMode)PlayerPrefs.GetInt("options.shadows", (int)ShadowMode.highQuality);
		UpdateShadows();
	}
	
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		if (!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;
		int delta = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24);
		if (delta != 0) {
			_dragOffset = 0;
			ShadowMode old = _shadowmode;
			int modeCount = System.Enum.GetValues(typeof(ShadowMode)).Length;
			// Clamps instead of wrapping: HD (4) plus one stays at 4, so nothing is saved and no
			// sound plays.
			int newShadowMode = Mathf.Clamp((int)_shadowmode + delta, 0, modeCount - 1);
			_shadowmode = (ShadowMode)newShadowMode;
			if (old != _shadowmode) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
				SavePrefs();
				UpdateShadows();
			}
		}
		
		base.OnDrag(dragAbsolute, dragRelative, dPadInput);
	}
}
