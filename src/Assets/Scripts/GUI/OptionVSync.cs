/*
 * Selects a vSync count of 0, 1 or 2 by drag or d-pad into a pending mode. The pending mode is
 * shown through the override texture index and the pending tile state. It is applied to
 * QualitySettings and saved only on click or when the tile hides. The saved key is the one
 * OptionShadows reads to restore vsync after changing the quality level.
 */
using UnityEngine;

public class OptionVSync : GUITile {
	public enum VSyncMode {
		off			= 0,
		mode1		= 1,
		mode2		= 2
	}
	
	public VSyncMode vsyncmode = VSyncMode.off;
	/// <summary>
	/// Mode chosen by dragging, not yet applied; it equals vsyncmode after loading or applying.
	/// </summary>
	public VSyncMode pendingvsyncmode = VSyncMode.off;
	
	public override void Awake() {
		base.Awake();
		LoadPrefs();
	}
	
	public override void OnHide() {
		ApplyVSync();
		SavePrefs();
		base.OnHide();
	}
	
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false) {
		ApplyVSync();
		SavePrefs();
		base.OnClick(clickPosition);
	}
	
	void ApplyVSync() {
		// Applies only when the pending mode differs, then clears the pending state.
		if (pendingvsyncmode != vsyncmode) {
			vsyncmode = pendingvsyncmode;
			QualitySettings.vSyncCount = (int)vsyncmode;
			tilestate = TileState.normal;
		}
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt("options.vsyncmode", (int)vsyncmode);
	}
	
	void LoadPrefs() {
		// Loading applies the saved mode at once and clears any pending choice.
		vsyncmode = (VSyncMode)PlayerPrefs.GetInt("options.vsyncmode", (int)VSyncMode.off);
		pendingvsyncmode = vsyncmode; 
		hacks.overrideTextureIndex = (int)vsyncmode;
		QualitySettings.vSyncCount = (int)vsyncmode;
	}
	
	float _dragOffset = 0;
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		if (!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;
		int delta = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24);
		if (delta != 0) {
			_dragOffset = 0;
			VSyncMode old = pendingvsyncmode;
			int modeCount = System.Enum.GetValues(typeof(VSyncMode)).Length;
			// Clamped to 0..2 without wrapping; a step past either end changes nothing.
			int newVSyncMode = Mathf.Clamp((int)pendingvsyncmode + delta, 0, modeCount - 1);
			pendingvsyncmode = (VSyncMode)newVSyncMode;
			if (old != pendingvsyncmode) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
				hacks.overrideTextureIndex = (int)pendingvsyncmode;
				// Dragging back to the applied mode returns the tile to normal.
				tilestate = pendingvsyncmode != vsyncmode ? TileState.pending : TileState.normal;
			}
		}
		
		base.OnDrag(dragAbsolute, dragRelative, dPadInput);
	}
}
