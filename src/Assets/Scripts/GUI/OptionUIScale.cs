/*
 * Sets the UI scale percentage by drag or d-pad within 50 to 200, pushes it to
 * GUIMain.DesiredUIScale, and saves it. A click only toggles the automatic-scale flag, which is
 * saved and shown as the disabled state when automatic. The percentage label is visible only while
 * the tile is shown. It is resized and repositioned on show and five frames after a scale change.
 */
using UnityEngine;
using System.Collections;

public class OptionUIScale : GUITile {
	public static int UIScale = 100;
	public static bool autoUIScale = true;
	float _dragOffset = 0;
	static Vector2 _textOffset;
	static int _textFontSize;
	/// <summary>
	/// Static, so only the first instance to run Awake captures the unscaled font size and offset;
	/// later instances reuse those values.
	/// </summary>
	static bool textSizeSet;
	
	public override void Awake() {
		base.Awake();
		guiText.enabled = false;
		if (!textSizeSet) {
			textSizeSet = true;
			_textFontSize = guiText.fontSize;
			// The label offset is stored relative to the tile's corner, so it can be rescaled as
			// corner + offset * UIScale.
			_textOffset = guiText.pixelOffset - new Vector2(guiTexture.pixelInset.x, guiTexture.pixelInset.y);
		}
	}
	
	public override void Start() {
		base.Start();
		LoadPrefs();
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt("options.UIScale", UIScale);
		PlayerPrefs.SetInt("options.autoUIScale", autoUIScale ? 1 : 0);
	}
	
	void LoadPrefs() {
		UIScale = PlayerPrefs.GetInt("options.UIScale", 100);
		autoUIScale = PlayerPrefs.GetInt("options.autoUIScale", 1) > 0;
		// Automatic scaling shows the tile as disabled.
		tilestate = autoUIScale ? TileState.disabled : TileState.normal;
		guiText.text = string.Format("{0}%", UIScale);
		// A stored 100 becomes a desired scale of 1.0, and 150 becomes 1.5.
		GUIMain.DesiredUIScale = UIScale / 100f;
	}
	
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		if (!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;
		int delta = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_dragOffset / 24);
		if (delta != 0) {
			_dragOffset = 0;
			int oldval = UIScale;
			// One percent per step; the accumulator resets after each step, so a single 72-unit
			// drag event gives 3 percent.
			UIScale = Mathf.Clamp(UIScale + delta, 50, 200);
			if (oldval != UIScale) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenStoppedClick);
				GUIMain.DesiredUIScale = UIScale / 100f;
				guiText.text = string.Format("{0}%", UIScale);
				SavePrefs();
			}
		}
		
		base.OnDrag(dragAbsolute, dragRelative, dPadInput);
	}
	
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false) {
		// Only the flag and the tile state change; DesiredUIScale is left as it is.
		autoUIScale = !autoUIScale;
		tilestate = autoUIScale ? TileState.disabled : TileState.normal;
		GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
		SavePrefs();
		base.OnClick(clickPosition);
	}
	
	public override void OnUIScaleChanged() {
		base.OnUIScaleChanged();
		StartCoroutine (ScaleOrnaments());
	}
	
	public override void OnShown() {
		base.OnShown();
		guiText.enabled = true;
		guiText.fontSize = Mathf.RoundToInt(_textFontSize * GUIMain.UIScale);
		guiText.pixelOffset = new Vector2(guiTexture.pixelInset.x, guiTexture.pixelInset.y) + _textOffset * GUIMain.UIScale;
	}
	
	public override void OnHidden() {
		base.OnHidden();
		guiText.enabled = false;
	}
	
	IEnumerator ScaleOrnaments() {
		// Waits five frames before reading the tile's pixelInset and GUIMain.UIScale to re-lay out
		// the label.
		yield return null; yield return null; yield return null; yield return null; yield return null;
		guiText.fontSize = Mathf.RoundToInt(_textFontSize * GUIMain.UIScale);
		guiText.pixelOffset = new Vector2(guiTexture.pixelInset.x, guiTexture.pixelInset.y) + _textOffset * GUIMain.UIScale;
	}
}
