/*
 * Adjusts and stores two field-of-view options: a maximum FOV kept between 60 and 120, and a
 * static-FOV flag. Dragging steps the maximum, and clicking toggles the flag. Both are written to
 * PlayerPrefs immediately. The tile's override texture frame is maxFOV minus 60.
 */
using UnityEngine;

public class OptionFOV : GUITile {
	
	public static int maxFOV = 60;
	public static bool staticFOV = false;
	
	float _dragOffset = 0f;

	public override void Awake () {
		base.Awake ();
		LoadPrefs ();
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt("options.maxFOV",maxFOV);
		PlayerPrefs.SetInt("options.staticFOV",staticFOV?1:0);
	}
	
	void LoadPrefs() {
		// With no saved value, the maximum starts at 90, not at the field's initial 60.
		maxFOV = PlayerPrefs.GetInt("options.maxFOV",90);
		staticFOV = PlayerPrefs.GetInt("options.staticFOV",0)>0;
		hacks.overrideTextureIndex = maxFOV - 60;
		tilestate = (staticFOV) ? TileState.disabled : TileState.normal;
	}
	
	public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		// Vertical drag builds up across drag events and restarts on the first event of a new
		// drag.
		if(!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;
		// D-pad input gives a single step, inverted: -1 raises the FOV by 1. For a drag, every 24
		// units is one degree. Example: 37 units rounds to 2, so the FOV changes by 2 degrees, and
		// the leftover drag is dropped.
		int newMaxFov = (dPadInput!=0) ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24f);
		if(newMaxFov != 0) {
			_dragOffset = 0f;
			float oldMaxFov = maxFOV;
			maxFOV = Mathf.Clamp(maxFOV + newMaxFov, 60, 120);
			if(oldMaxFov!=maxFOV) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenStoppedClick);
				hacks.overrideTextureIndex = maxFOV-60;
				SavePrefs();
			}
		}
		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}
	
	public override void OnClick (Vector2 clickPosition, bool MouseClick = false) {
		staticFOV = !staticFOV;
		tilestate = staticFOV ? TileState.disabled : TileState.normal;
		GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
		SavePrefs();
		base.OnClick (clickPosition);
	}
}
