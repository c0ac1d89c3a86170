/*
 * Toggles the main camera's AmbientObscurance, saves the choice in PlayerPrefs, and shows it as
 * the tile's normal or disabled state. A click flips the choice. A vertical drag or d-pad sets it
 * on or off by direction, and any change is saved and applied at once.
 */
using UnityEngine;

public class OptionSSAO : GUITile {
	[SerializeField] AmbientObscurance _ambientobscurance;
	[SerializeField] bool _ssaoenabled = false;
	
	public override void Awake() {
		base.Awake();
		// Replaces the serialized reference with the main camera's component; if there is none,
		// UpdateSSAO only sets the tile state.
		_ambientobscurance = Camera.main.GetComponent<AmbientObscurance>();
		LoadPrefs();
	}
	
	void UpdateSSAO() {
		if (_ambientobscurance) _ambientobscurance.enabled = _ssaoenabled;
		tilestate = _ssaoenabled ? TileState.normal : TileState.disabled;
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt("options.ambientobscurance", _ssaoenabled ? 1 : 0);
	}
	
	void LoadPrefs() {
		// Defaults to on when no key is stored; any positive stored value counts as on.
		_ssaoenabled = PlayerPrefs.GetInt("options.ambientobscurance", 1) > 0;
		UpdateSSAO();
	}
	
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false) {
		_ssaoenabled = !_ssaoenabled;
		GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
		SavePrefs();
		UpdateSSAO();
		base.OnClick(clickPosition);
	}
	
	float _dragOffset = 0;
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		if (!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;
		// D-pad input is negated so both inputs share one sign convention; every 24 drag units is
		// one step.
		int delta = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24);
		if (delta != 0) {
			_dragOffset = 0;
			bool oldSSAOval = _ssaoenabled;
			// A positive step turns the effect on and a negative step turns it off; further steps
			// the same way change nothing and play no sound.
			_ssaoenabled = (delta > 0) ? true : false;
			if (oldSSAOval != _ssaoenabled) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
				SavePrefs();
				UpdateSSAO();
			}
		}
		
		base.OnDrag(dragAbsolute, dragRelative, dPadInput);
	}
}
