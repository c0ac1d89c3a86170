/*
 * A GUI tile that chooses among three screen modes. Dragging or the d-pad moves
 * _pendingScreenmode, which the override texture shows, while screenmode holds the mode last
 * applied through ResolutionController. Clicking applies and saves at once, and hiding saves and
 * applies one second of game time later. The static _sessionFullscreenModeSet lets only the first
 * Awake in the process apply the saved mode, after a 0.1 s real-time delay. Later instances adopt
 * the saved mode as already applied.
 */
using UnityEngine;
using System.Collections;

public class OptionFullscreen : GUITile {

	/// <summary>
	/// Static, so shared by every instance for the life of the process.
	/// </summary>
	static bool _sessionFullscreenModeSet = false;
	
	/// <summary>
	/// Values are stored as ints in prefs, used as texture indices and wrapped by OnDrag, so their
	/// order matters.
	/// </summary>
	public enum ScreenMode {
		windowed,
		windowedfullscreen,
		fullscreen
	}
	
	[SerializeField]
	public ScreenMode screenmode;
	
	[SerializeField]
	public ScreenMode _pendingScreenmode;

	[SerializeField]
	ResolutionController _controller;

	public override void Awake ()
	{
		base.Awake ();
		hacks.useOverrideTexture = true;
		LoadPrefs ();

		if (!_sessionFullscreenModeSet)
		{
			StartCoroutine ( DelayedUpdateFullScreen());
			_sessionFullscreenModeSet = true;
		} else
		                  {
			// Marks the saved mode as applied, so UpdateFullScreen will not change the display
			// again.
			screenmode = _pendingScreenmode;
		}
	}

	IEnumerator DelayedUpdateFullScreen() {
		float start = Time.realtimeSinceStartup;
		// Real time, so the wait is not affected by the time scale.
		while (Time.realtimeSinceStartup < start + 0.1f ) {
			yield return null;
		}
		UpdateFullScreen ();
	}
	
	void LoadPrefs ()
	{
		{
			// Defaults to windowedfullscreen when nothing is saved.
			_pendingScreenmode = (ScreenMode)PlayerPrefs.GetInt ("options.fullscreen", (int)ScreenMode.windowedfullscreen);
		}
		RefreshTileImages ();
	}

	void RefreshTileImages () {
		// The texture index equals the enum value.
		hacks.overrideTextureIndex = (int)_pendingScreenmode;
	}
	
	void SavePrefs ()
	{
		PlayerPrefs.SetInt ("options.fullscreen", (int)_pendingScreenmode);
	}

	public override void OnClick (Vector2 clickPosition, bool MouseClick = false)
	{
		UpdateFullScreen ();
		SavePrefs ();
		base.OnClick (clickPosition, false);
	}

	bool _isDelayedUpdateRunning = false;

	IEnumerator DelayedUpdateFullscreen () {
		// The flag keeps repeated hides from stacking delayed applies.
		if (_isDelayedUpdateRunning) yield break;
		_isDelayedUpdateRunning = true;
		float endTime = Time.time + 1f;
		while (Time.time < endTime) {
			yield return null;
		}
		UpdateFullScreen ();
		_isDelayedUpdateRunning = false;
	}

	public override void OnHide () {
		base.OnHide ();
		StartCoroutine (DelayedUpdateFullscreen ());
		SavePrefs ();
	}
	
	float _dragOffset = 0;
	public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		// The first drag event starts a new accumulation, and later events add to it.
		if (!dragged) _dragOffset = dragRelative.y;
		else _dragOffset += dragRelative.y;

		// A d-pad step wins. Otherwise every 24 units of accumulated drag is one step, for example
		// 30 / 24 = 1.25, which rounds to 1.
		int indexOffset = dPadInput != 0? dPadInput : Mathf.RoundToInt(_dragOffset / 24f);
		
		if (indexOffset != 0) {
			_dragOffset = 0;
			ScreenMode oldMode = _pendingScreenmode;
			int enumLength = System.Enum.GetValues(typeof(ScreenMode)).Length;
			// Wraps at both ends: fullscreen (2) + 1 gives 0, windowed. Windowed - 1 gives -1 % 3
			// = -1, then +3 gives 2, fullscreen.
			int tempIndex = ((int)_pendingScreenmode + indexOffset)%enumLength;
			if (tempIndex < 0 ) tempIndex += enumLength;
			_pendingScreenmode = (ScreenMode)tempIndex;
			
			if (oldMode != _pendingScreenmode) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
				hacks.overrideTextureIndex = (int)_pendingScreenmode;
				// Warning marks a pending mode that has not been applied yet.
				tilestate = _pendingScreenmode == screenmode? TileState.normal : TileState.warning;
			}
		}
		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}

	void UpdateFullScreen ()
	{
		// Returns early when nothing changed, so repeated clicks do not reset the display.
		if (screenmode == _pendingScreenmode) return;
		tilestate = TileState.normal;
		screenmode = _pendingScreenmode;
		if (screenmode == ScreenMode.fullscreen) {
			_controller.TryChangeDisplayMode (ResolutionController.DisplayModes.Fullscreen);
		} else if (screenmode == ScreenMode.windowedfullscreen) {
			_controller.TryChangeDisplayMode (ResolutionController.DisplayModes.Borderless);
		} else
			_controller.TryChangeDisplayMode (ResolutionController.DisplayModes.Windowed);
	}
}
