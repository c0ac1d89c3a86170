/*
 * A tile for choosing among the screen's supported resolutions by vertical drag or d-pad. Dragging
 * only moves a pending index and updates the label, the frame animation and the tile state. The
 * resolution controller is asked to switch only on click or when the tile is hidden. While the
 * tile is shown, it also enables a surrounding frame and an FPS readout. A coroutine updates that
 * readout and ends once the readout is disabled. The frame and readout layout is recomputed on
 * show and again a few frames after a UI scale change.
 */
using UnityEngine;
using System.Collections;

public class OptionResolution : GUITile {
	[SerializeField] Vector2 offset  = new Vector2(-8, -8);
	[SerializeField] Vector2 padding = new Vector2(32, 16);
	[SerializeField] GUITexture _GUIframe;
	[SerializeField] GUIText _fpsCounter;
	int fpsCounterFontSize;
	/// <summary>
	/// The counter's position relative to the frame's corner, captured unscaled so it can be
	/// multiplied by the current UIScale later.
	/// </summary>
	Vector2 fpsCounterOffset;
	[SerializeField] ResolutionController resolutioncontroller;
	Resolution[] resolutions;
	/// <summary>
	/// Index into Screen.resolutions that the user has scrolled to; it differs from the
	/// controller's current index until applied.
	/// </summary>
	int pendingResolutionIndex;
	MultiTexture _frameMultitexture;
	int resolutionFontSize;
	
	public override void Awake() {
		base.Awake();
		hacks.layoutOffset.x = leftHandedGUI ? -guiTexture.pixelInset.width + padding.x : -padding.x;
		hacks.layoutOffset.y = -offset.y;
		_frameMultitexture = _GUIframe.GetComponent<MultiTexture>();
		// Frame, label and counter start hidden; OnShown enables them.
		_GUIframe.enabled = false;
		guiText.enabled = false;
		_fpsCounter.enabled = false;
		fpsCounterFontSize = _fpsCounter.fontSize;
		fpsCounterOffset = _fpsCounter.pixelOffset - new Vector2(_GUIframe.pixelInset.x, _GUIframe.pixelInset.y);
		resolutionFontSize = guiText.fontSize;
		guiText.text = resolutioncontroller.CurrentResolutionString;
		pendingResolutionIndex = resolutioncontroller.CurrentResolutionIndex;
	}
	
	public override void OnDisable() {
		base.OnDisable();
		_fpsCounter.enabled = false;
	}
	
	/// <summary>
	/// Accumulated vertical drag, sign-inverted, measured since the last step.
	/// </summary>
	float _dragOffset;
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		// When not yet dragged, the accumulator restarts from this event's movement instead of
		// adding to any leftover from an earlier gesture.
		if (!dragged) _dragOffset = -dragRelative.y;
		else _dragOffset -= dragRelative.y;
		// A d-pad press overrides drag; otherwise each 24 units of drag is one step, so -30 gives
		// RoundToInt(-1.25) = -1.
		int delta = dPadInput != 0 ? dPadInput : Mathf.RoundToInt(_dragOffset / 24);
		if (delta != 0) {
			// After a drag step the accumulator becomes delta * -10 (delta 1 gives -10), so the
			// new label starts displaced and transparent; d-pad steps reset it to 0.
			_dragOffset = dPadInput == 0 ? delta * -10 : 0;
			// C# % keeps the sign, so the next line adds the count back: with 5 resolutions, index
			// 0 and delta -1 gives -1, then 4, wrapping both ways.
			pendingResolutionIndex = (pendingResolutionIndex + delta) % Screen.resolutions.Length;
			pendingResolutionIndex = pendingResolutionIndex < 0 ? pendingResolutionIndex + Screen.resolutions.Length : pendingResolutionIndex;
			GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
			guiText.text = resolutioncontroller.GetResolutionString(Screen.resolutions[pendingResolutionIndex]);
			tilestate = (pendingResolutionIndex != resolutioncontroller.CurrentResolutionIndex) ? TileState.pending : TileState.normal;
		}
		
		// The label follows the drag within one 24-unit step and fades: the clamped InverseLerp
		// gives alpha 1 at offset 0, 0.5 at 5, and 0 at 10 or more.
		guiText.pixelOffset = guiTexture.pixelInset.center + new Vector2(0, _dragOffset % 24);
		guiText.color = new Color(1, 1, 1, Mathf.InverseLerp(10, 0, Mathf.Abs(_dragOffset % 24)));
		// Picks a frame in proportion to the pending position: 8 frames, 5 resolutions, index 2
		// gives Lerp(0, 8, 0.5) = 4.
		_frameMultitexture.UpdateFrames((int)Mathf.Lerp(0, _frameMultitexture.frames.Length, (float)pendingResolutionIndex / (Screen.resolutions.Length - 1)));
		base.OnDrag(dragAbsolute, dragRelative, dPadInput);
	}
	
	public override void OnRelease() {
		guiText.pixelOffset = guiTexture.pixelInset.center;
		guiText.color = Color.white;
		base.OnRelease();
	}
	
	/// <summary>
	/// Asks for a switch only when the pending choice differs, then re-reads the controller's
	/// current index, so a change that did not take leaves the tile pending.
	/// </summary>
	void ApplyScreenRes() {
		if (pendingResolutionIndex != resolutioncontroller.CurrentResolutionIndex) {
			resolutioncontroller.TryChangeResolution(pendingResolutionIndex);
			tilestate = (pendingResolutionIndex != resolutioncontroller.CurrentResolutionIndex) ? TileState.pending : TileState.normal;
		}
	}
	
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false) {
		ApplyScreenRes();
		base.OnClick(clickPosition);
	}
	
	/// <summary>
	/// Runs once per frame while the counter is enabled; OnHidden and OnDisable end it by disabling
	/// the counter.
	/// </summary>
	IEnumerator CheckFPS() {
		float fps = 0;
		int fastFPS = 0;
		while (_fpsCounter.enabled) {
			yield return null;
			// The 0.0001 floor avoids dividing by zero and caps the instant reading at 10000.
			fastFPS = (int)(1 / Mathf.Max(0.0001f, Time.unscaledDeltaTime));
			// The smoothing rate grows with the gap between instant and smoothed fps: dt*1 at 25
			// or less, dt*5 at 100 or more, cubic between. A gap of 62.5 gives 0.5^3 = 0.125, so
			// the rate is dt*1.5.
			fps = Mathf.Lerp(fps, fastFPS, Time.unscaledDeltaTime * Mathf.Lerp(1f, 5f, Mathf.Pow(Mathf.InverseLerp(25f, 100f, Mathf.Abs(fastFPS - fps)), 3)));
			_fpsCounter.text = Mathf.RoundToInt(fps).ToString() + " fps";
		}
	}

	public override void OnHidden() {
		_GUIframe.enabled = false;
		guiText.enabled = false;
		_fpsCounter.enabled = false;
		// Hiding commits any pending resolution, so leaving the menu applies the choice.
		ApplyScreenRes();
		base.OnHidden();
	}
	
	public override void OnShown() {
		guiText.enabled = true;
		guiText.fontSize = Mathf.RoundToInt(resolutionFontSize * GUIMain.UIScale);
		guiText.pixelOffset = guiTexture.pixelInset.center;
		guiText.color = Color.white;
		
		_fpsCounter.enabled = true;
		_fpsCounter.fontSize = Mathf.RoundToInt(fpsCounterFontSize * GUIMain.UIScale);
		StartCoroutine(CheckFPS());
		_GUIframe.enabled = true;
		// The frame is the tile rect shifted by offset and grown by padding; with the defaults, a
		// 100x50 tile at the origin gives (-8, -8, 132, 66).
		_GUIframe.pixelInset = new Rect(guiTexture.pixelInset.x + offset.x, guiTexture.pixelInset.y + offset.y, guiTexture.pixelInset.width + padding.x, guiTexture.pixelInset.height + padding.y);
		_fpsCounter.pixelOffset = new Vector2(_GUIframe.pixelInset.x, _GUIframe.pixelInset.y) + fpsCounterOffset * GUIMain.UIScale;
		base.OnShown();
	}
	
	public override void OnUIScaleChanged() {
		base.OnUIScaleChanged();
		StartCoroutine (MoveOrnaments());
	}
	
	IEnumerator MoveOrnaments() {
		// Waits five frames, so the re-layout reads the tile's pixelInset only after that delay
		// rather than at the moment of the scale change.
		yield return null; yield return null; yield return null; yield return null; yield return null;
		_GUIframe.pixelInset = new Rect(guiTexture.pixelInset.x + offset.x, guiTexture.pixelInset.y + offset.y, guiTexture.pixelInset.width + padding.x, guiTexture.pixelInset.height + padding.y);
		_fpsCounter.fontSize = Mathf.RoundToInt(fpsCounterFontSize * GUIMain.UIScale);
		_fpsCounter.pixelOffset = new Vector2(_GUIframe.pixelInset.x, _GUIframe.pixelInset.y) + fpsCounterOffset * GUIMain.UIScale;
		guiText.fontSize = Mathf.RoundToInt(resolutionFontSize * GUIMain.UIScale);
		guiText.pixelOffset = guiTexture.pixelInset.center;
		hacks.layoutOffset.x = leftHandedGUI ? -guiTexture.pixelInset.width + padding.x : -padding.x / GUIMain.UIScale;
	}
}
