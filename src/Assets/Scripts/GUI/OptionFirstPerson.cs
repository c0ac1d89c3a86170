/*
 * A GUI tile that flips a saved first-person flag only after it is held for three seconds of
 * unscaled time. Awake registers the single static instance, and the static isFirstPerson property
 * reads and writes the flag through it. The setter also mirrors the flag into
 * hacks.useOverrideTexture. OnPress starts the hold coroutine, and OnRelease cancels it by
 * clearing _isTogglingFirstPerson. The flag is stored as 0 or 1 under "options.firstPerson".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Toggles First Person mode.
/// </summary>
public class OptionFirstPerson : GUITile
{
	public static OptionFirstPerson optionFirstPerson;
	bool _isFirstPerson = false;
	bool _isTogglingFirstPerson = false;
	public static bool isFirstPerson
	{
		get {
			// False when no instance is registered or it has been destroyed, since Unity objects
			// test false then.
			return optionFirstPerson && optionFirstPerson._isFirstPerson;
		}
		set {
			if (!optionFirstPerson) return;
			optionFirstPerson._isFirstPerson = value;
			optionFirstPerson.hacks.useOverrideTexture = optionFirstPerson._isFirstPerson;
		}
	}
	public override void Awake ()
	{
		// Must be set before LoadPrefs, because the isFirstPerson setter returns early while no
		// instance is registered.
		optionFirstPerson = this;
		base.Awake ();
		LoadPrefs ();
	}

	public override void OnPress ()
	{
		StartCoroutine (ToggleFirstPerson ());
		base.OnPress ();
	}

	public override void OnRelease ()
	{
		_isTogglingFirstPerson = false;
		base.OnRelease ();
		hacks.ignoreClickOpenClose = false;
	}

	IEnumerator ToggleFirstPerson ()
	{
		// Only one hold runs at a time, and only while this tile has focus.
		if (_isTogglingFirstPerson) yield break;
		if (GUIMain.guimain.focus != this) yield break;

		hacks.ignoreClickOpenClose = false;

		_isTogglingFirstPerson = true;
		float toggleFirstPerson = 3f;

		GUITile focusedGUITile = this;
		GUITile.TileState oldTileState = TileState.normal;
		// Ends when the three seconds run out, or when the hold is cancelled by release, a focus
		// change or a drag.
		while (_isTogglingFirstPerson  && toggleFirstPerson > 0) {
			yield return null;

			if (focusedGUITile != GUIMain.guimain.focus || focusedGUITile.dragged)
				_isTogglingFirstPerson = false;

			toggleFirstPerson -= Time.unscaledDeltaTime;
			// Once half a second has passed (timer below 2.5), ignoreClickOpenClose is set and
			// stays set until OnRelease clears it.
			hacks.ignoreClickOpenClose = toggleFirstPerson < 2.5f ? true : hacks.ignoreClickOpenClose;
			// The blink speeds up as time runs out: the factor goes from 9 at t=3 to 18 at t=0, so
			// t*factor (27 at start, 20.25 at t=1.5) crosses whole numbers faster.
			focusedGUITile.tilestate = (Mathf.Sin (toggleFirstPerson*Mathf.PI *Mathf.Lerp(18f, 9f, toggleFirstPerson/3f)) > 0 ? TileState.warning : TileState.normal);

			// A click sounds on every flip between warning and normal.
			if (oldTileState != focusedGUITile.tilestate)
				GUIMain.guimain.GUIPlaySound (GUIMain.GUISound.tileOpenStoppedClick, false);
			oldTileState = focusedGUITile.tilestate;
		}

		// Reached without cancellation means the full three seconds were held.
		if (_isTogglingFirstPerson  && GUIMain._guiEnabled) {		
			isFirstPerson = !isFirstPerson;
			GUIMain.guimain.GUIPlaySound (GUIMain.GUISound.tileOpenFlick, false);

			SavePrefs ();
		}

		// The tile returns to normal whether or not the flag was toggled.
		tilestate = TileState.normal;

		_isTogglingFirstPerson = false;
	}

	void SavePrefs ()
	{
		PlayerPrefs.SetInt ("options.firstPerson", isFirstPerson ? 1 : 0);
	}
	
	void LoadPrefs ()
	{
		// Any nonzero stored value counts as on, and the default is off.
		isFirstPerson = PlayerPrefs.GetInt ("options.firstPerson", 0) == 0 ? false : true;		
	}
}
