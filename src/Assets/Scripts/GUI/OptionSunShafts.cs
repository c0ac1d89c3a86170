/*
 * Toggles the main camera's SunShafts effect, saves the choice in PlayerPrefs, and shows it as the
 * tile's normal or disabled state. A click flips the choice. A vertical drag or d-pad sets it by
 * direction, and a change is saved and applied at once.
 */
using UnityEngine;

public class OptionSunShafts : GUITile {
	[SerializeField] SunShafts _sunshafts;
	[SerializeField] bool _sunshaftsenabled = false;
	
	public override void Awake() {
		base.Awake();
		// Overrides the serialized reference; with no component on the camera, only the tile state
		// follows the flag.
		_sunshafts = Camera.main.GetComponent<SunShafts>();
		LoadPrefs();
	}
	
	void UpdateSunShafts() {
		if (_sunshafts) _sunshafts.enabled = _sunshaftsenabled;
		tilestate = _sunshaftsenabled ? TileState.normal : TileState.disabled;
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt("options.sunshafts", _sunshaftsenabled ? 1 : 0);
	}
	
	void LoadPrefs() {
		// Defaults to on when no key is stored.
		_sunshaftsenabled = PlayerPrefs.GetInt("options.sunshafts", 1) > 0;
		UpdateSunShafts();
	}
	
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false) {
		_sunshaftsenabled = !_sunshaftsenabled;
		GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
		SavePrefs();
		UpdateSunShafts();
		base.OnClick(clickPosition);
	}
	
	float _dragOffset = 0;
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		if (!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;
		int delta = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24);
		if (delta != 0) {
			_dragOffset = 0;
			bool oldSunShaftsval = _sunshaftsenabled;
			// A positive step means on and a negative step means off; no sound or save happens
			// unless the value actually changes.
			_sunshaftsenabled = (delta > 0) ? true : false;
			if (oldSunShaftsval != _sunshaftsenabled) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
				SavePrefs();
				UpdateSunShafts();
			}
		}
		
		base.OnDrag(dragAbsolute, dragRelative, dPadInput);
	}
}
