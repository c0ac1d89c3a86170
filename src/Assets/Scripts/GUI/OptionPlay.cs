/*
 * A GUI tile for the play menu's tabs, of which Modes is the only real one. It carries the open
 * tab across a scene reload through temporary prefs. OnDisable writes the tab when the tile is
 * open and the application is not quitting. The next Start reads the values back, except on the
 * first load in the process. Start then deletes the keys and, if a mode was stored, opens the tile
 * and selects the tab and slide.
 */
using UnityEngine;

public class OptionPlay : GUITile {

	public static OptionPlay optionplay;

	/// <summary>
	/// Static, so only the first LoadPrefs in the process ignores leftover temporary keys.
	/// </summary>
	static bool _virginSession = true;

	public enum PlayTab {
		None = -1,
		Modes = 0
	}

	public PlayTab tab;
	bool _setPreviousPlayMode;
	PlayTab _previousPlayMode = PlayTab.None;
	int _previousLevel = -1;

	public override void Awake ()
	{
		_previousPlayMode = PlayTab.None;
		_previousLevel = -1;
		optionplay = this;
		
		base.Awake ();
	}
	
	void LoadPrefs() {
		
		if (!_virginSession)
		{
			_previousPlayMode = (PlayTab)PlayerPrefs.GetInt("TempPref.PreviousPlayMode", (int)PlayTab.None);
			_previousLevel = PlayerPrefs.GetInt("TempPref.PreviousLevel", -1);
		}
		
		_virginSession = false;
		
		// The keys are deleted on every load, so a stored mode is restored at most once.
		PlayerPrefs.DeleteKey("TempPref.PreviousPlayMode");
		PlayerPrefs.DeleteKey("TempPref.PreviousLevel");

	}

	public override void Start ()
	{
		base.Start ();
		LoadPrefs ();

		if (_previousPlayMode != PlayTab.None) {
			// The same base click the d-pad uses to open the tile.
			base.OnClick (Vector2.zero);
			SetTabAndSlide(_previousPlayMode, _previousLevel);
		}
	}

	public override void OnOpened ()
	{
		hacks.useOverrideTexture = true;
		SetTabDisplay ();
		base.OnOpened ();
	}

	void SetTabDisplay () {
		// With two names (None, Modes) the upper bound is 0, so every tab, including None (-1),
		// clamps to Modes.
		tab = (PlayTab)Mathf.Clamp((int)tab, 0, System.Enum.GetNames(typeof(PlayTab)).Length-2);
		hacks.overrideTextureIndex = (int)tab;
		TitleTexture.titletexture.ChangeSubTexture ((int)tab);
	}

	public override void OnEnable ()
	{
		base.OnEnable ();
		// Reset on each enable, so OnDisable writes the tab at most once per enable.
		_setPreviousPlayMode = false;
	}

	public override void OnDisable ()
	{
		base.OnDisable ();

		if (open && GUIMain.transition != GUIMain.Transition.quitApplication && !_setPreviousPlayMode) {
			PlayerPrefs.SetInt("TempPref.PreviousPlayMode",(int)tab);
			_setPreviousPlayMode = true;
		}
	}
	public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		// Only the d-pad acts here: the first input opens the tile, and later inputs step the tab.
		if (dPadInput != 0) {
			if (!open) {
				base.OnClick(Vector2.zero);
			} else {
				tab = (PlayTab)Mathf.Clamp((int)tab + dPadInput, 0, System.Enum.GetNames(typeof(PlayTab)).Length-2);
				SetTabDisplay ();
			}
		}
	
		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}

	public void SetTabAndSlide (PlayTab desiredTab, int desiredSlideIndex) {
		tab = desiredTab;
		SetTabDisplay ();
		GUITile_SlideShow.SetSlide (desiredSlideIndex);
	}

	public override void OnClose ()
	{
		// Closing resets to Modes and drops the override texture and border.
		tab = PlayTab.Modes;
		SetTabDisplay ();
		hacks.useOverrideTexture = false;
		guiTexture.border = new RectOffset(0,0,0,0);
		base.OnClose ();
	}

	public override void OnReceiveFocus ()
	{
		base.OnReceiveFocus ();
	}
	
	public override void OnUIScaleChanged ()
	{
		base.OnUIScaleChanged ();
		// The offset is scaled by UIScale, but width and height come from textureRect unchanged.
		guiTexture.pixelInset = new Rect(textureRect.x + GUIMain.UIScale*hacks.layoutOffset.x, textureRect.y + GUIMain.UIScale*hacks.layoutOffset.y, textureRect.width, textureRect.height);
	}
}
