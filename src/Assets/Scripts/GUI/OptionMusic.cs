/*
 * A GUI tile for music: a click toggles it on or off, and a drag sets its level, both kept in
 * static fields that other code reads. It also keeps the set of active ring notes. With music on,
 * the set is the current score's scale (SetDefaultNotes). With music off, it is the player's own
 * choice, saved per note under "options.music.note" plus the note name. activeRingNotes is indexed
 * by Note value, and ringNoteList is rebuilt from it in ascending order. The tile state combines
 * the music flag, OptionSound and the level.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionMusic : GUITile {

	public static OptionMusic optionmusic;
	
	public static bool music;
	public static float musicLevel;

	Texture _defaultTexture;

	[SerializeField]
	GUITexture _indicatorTexture;

	[SerializeField]
	GUIText _indicatorText;
	int _indicatorTextFontSize;

	[SerializeField]
	GUITexture _indicatorBGTexture;

	[SerializeField]
	GUITile _soundTile;

	[SerializeField]
	GUITile _scaleTile;
	
	public AudioClip[] ringBullsEyeNotes;
	public AudioClip[] ringNotes;
	public AudioClip[] ringSing;
	
	public enum Note {
		_4G, _4Gs, _4A, _4As, _4B,
		_5C, _5Cs, _5D, _5Ds, _5E,
		_5F, _5Fs, _5G, _5Gs, _5A,
		_5As, _5B, _6C, _6Cs, _6D, _6Ds};
	
	/// <summary>
	/// Index is (int)Note. Awake sizes the array from ringNotes.Length.
	/// </summary>
	public bool[] activeRingNotes;
	public List<Note> ringNoteList;
	public int ringNoteCount;
	
	public void SaveRingNotes ()
	{
		// Only while music is off do the notes hold the player's choice, so only then are they
		// saved.
		if (music) return;
		// Every note key is first reset to 0, so notes dropped from the list are stored as off.
		for (int i = 0; i < System.Enum.GetValues(typeof(Note)).Length; i++) {
			string temp = "options.music.note" + ((Note)i).ToString ();
			PlayerPrefs.SetInt(temp, 0);
		}

		foreach (Note note in ringNoteList)
		{
			string temp = "options.music.note" + note.ToString ();
			PlayerPrefs.SetInt(temp, 1);
		}
	}
	
	public void LoadRingNotes ()
	{
		ClearNotes ();
		// Indexes activeRingNotes for every Note value, so ringNotes must have at least one entry
		// per Note.
		for (int i = 0; i < System.Enum.GetValues (typeof(Note)).Length; i++) {
			string temp = "options.music.note" + ((Note)i).ToString ();

			{
				if (PlayerPrefs.GetInt (temp, 0) > 0) activeRingNotes[i] = true;
			}
		}
		RebuildRingNoteList ();
	}

	/// <summary>
	/// Afterwards ringNoteCount equals ringNoteList.Count. The clear button is refreshed, and
	/// Gate.noteTime is stamped with the current time.
	/// </summary>
	public void RebuildRingNoteList () {
		ringNoteList.Clear ();
		
		ringNoteCount = 0;
		for (int i = 0; i < activeRingNotes.Length; i++) {
			if (activeRingNotes[i]) {
				ringNoteList.Add((Note)i);
				ringNoteCount++;
			}
		}
		string debug = "Ringnotelist:";
		foreach (Note note in ringNoteList)
		{
			debug += note.ToString () + ", ";
		}
		NoteClearButton.noteclearbutton.UpdateAppearance ();
		Gate.noteTime = Time.time;
	}

	public AudioClip clickMusic;
	public AudioClip[] ringCymbals;

	public override void Awake ()
	{
		optionmusic = this;

		base.Awake ();

		// Kept because a drag swaps textures[0] for a blank button and OnRelease restores it.
		_defaultTexture = textures [0];

		activeRingNotes = new bool[ringNotes.Length];
		ringNoteList = new List<Note> ();
		
		ringNoteCount = 0;
		
		// The base size is kept so each drag can scale it by UIScale without compounding.
		_indicatorTextFontSize = _indicatorText.fontSize;
	}

	public override void Start ()
	{
		base.Start ();
		
		// Load prefs after the superconductor prepared the latest score.
		LoadPrefs ();
	}

	public void SetDefaultNotes () {
		// If any level of the current score is empty, the active notes are left as they were, but
		// the list is still rebuilt.
		if (SuperConductor._superConductor &&
			SuperConductor._superConductor.scores.Length > 0 &&
		    SuperConductor._superConductor.scores[SuperConductor._superConductor.currentScoreIndex].clipGroups.Length > 0 &&
		    SuperConductor._superConductor.scores[SuperConductor._superConductor.currentScoreIndex].clipGroups[0].variations.Length > 0 &&
		    SuperConductor._superConductor.scores[SuperConductor._superConductor.currentScoreIndex].clipGroups[0].variations[0].scale.Length > 0) {
			
			ClearNotes ();
			for (int i = 0; i < SuperConductor._superConductor.scores[SuperConductor._superConductor.currentScoreIndex].clipGroups[0].variations[0].scale.Length; i++)
			{
				// Each scale entry is cast to an index into activeRingNotes.
				activeRingNotes[(int)SuperConductor._superConductor.
				                scores[SuperConductor._superConductor.currentScoreIndex].clipGroups[0].variations[0].scale[i]] = true;
			}
		}
		
		RebuildRingNoteList ();
	}

	public void ClearNotes () {
		for (int i = 0; i < activeRingNotes.Length; i++) activeRingNotes[i] = false;
	}
	
	public void UpdateIndicatorDisplay() {
		if (!open) return;
		_indicatorTexture.texture = GUIMain.guimain.GetProgressRingTexture (musicLevel);
		// The ring shows only when music and sound are both on with levels above zero.
		_indicatorTexture.enabled =_indicatorBGTexture.enabled = music && musicLevel > 0 && OptionSound.sound && OptionSound.soundLevel > 0;
		
		// Each refresh also swaps the note set to match the music mode.
		if (music) SetDefaultNotes ();
		else LoadRingNotes ();

		_scaleTile.visible = tilestate == TileState.disabled || tilestate == TileState.warning;
		if (_scaleTile.visible) _scaleTile.ShowGUI ();
	}

	public override void OnShow ()
	{
		refreshTile ();
		base.OnShow ();
	}

	public override void OnShown() {
		_indicatorText.enabled = false;
		UpdateIndicatorDisplay ();
		_indicatorTexture.color = new Color (0.5f, 0.5f, 0.5f, 0.25f);
		// A square of 24×UIScale pixels at the tile's right edge, aligned with its bottom (yMin).
		_indicatorTexture.pixelInset = _indicatorBGTexture.pixelInset = new Rect (guiTexture.pixelInset.xMax - 24*GUIMain.UIScale, guiTexture.pixelInset.yMin, 24*GUIMain.UIScale, 24*GUIMain.UIScale);
		base.OnShown ();
	}

	public override void OnHide ()
	{
		_indicatorBGTexture.enabled = false;
		_indicatorTexture.enabled = false;
		_indicatorText.enabled = false;
		SaveRingNotes ();
		base.OnHide ();		
	}

	void LoadPrefs ()
	{
		{
			// Music defaults to on, and the level defaults to 1.
			music = PlayerPrefs.GetInt ("options.music", 1) == 0 ? false : true;
			musicLevel = PlayerPrefs.GetFloat ("options.musicLevel", 1f);
		}
		
		if (!music) LoadRingNotes ();
		else SetDefaultNotes ();
	}
	
	void SavePrefs ()
	{
		PlayerPrefs.SetInt ("options.music", music ? 1 : 0);
		PlayerPrefs.SetFloat ("options.musicLevel", musicLevel);
		SaveRingNotes ();
	}

	public override void OnRelease () {
		// Undoes the drag look and stops the preview loop. Prefs are saved only if a drag changed
		// the level.
		textures[0] = _defaultTexture;
		_indicatorText.enabled = false;
		UpdateIndicatorDisplay ();
		_indicatorTexture.color = new Color (0.5f, 0.5f, 0.5f, 0.25f);
		_indicatorTexture.pixelInset = _indicatorBGTexture.pixelInset;
		GUIMain.guimain.GUIStopSound ();
		if (dragged) {
			refreshTile();
			SavePrefs();
		}

		base.OnRelease ();
	}

	void refreshTile () {
		// Music off gives disabled. Music on with sound off or at 0 gives inactive. Otherwise a
		// level of 0 gives warning, and any higher level gives normal.
		tilestate = music? OptionSound.sound && OptionSound.soundLevel > 0? musicLevel > 0? TileState.normal : TileState.warning : TileState.inactive : TileState.disabled;
		// Only in the normal state, with snapping enabled, is the title anchored to this tile.
		if (tilestate == TileState.normal && hacks.snapTitleToTileOnOpen && visible) TitleTexture.anchorTile = this;
		UpdateIndicatorDisplay ();
	}
	
	public void MusicDragCallback(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput) {
		refreshTile ();
	}
	public void MusicReleaseCallback () {
		refreshTile ();
	}

	public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		// The level can be dragged only while music is on.
		if (music && tilestate != TileState.disabled) {
			// The first drag event switches to a large ring with a percentage and starts the music
			// preview loop.
			if (!dragged) {
				textures[0] = GUIMain.guimain.blankButton;
				_indicatorTexture.pixelInset = new Rect(guiTexture.pixelInset.x + 4, guiTexture.pixelInset.y + 4, guiTexture.pixelInset.width - 8, guiTexture.pixelInset.height - 8);
				_indicatorTexture.color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
				_indicatorText.enabled = true;
				_indicatorText.fontSize = Mathf.RoundToInt(_indicatorTextFontSize*GUIMain.UIScale);
				_indicatorText.pixelOffset = new Vector2(guiTexture.pixelInset.center.x, guiTexture.pixelInset.center.y);
				_indicatorBGTexture.enabled = false;
				GUIMain.guimain.GUIPlaySound (GUIMain.GUISound.musicLoop);
			}

			// Each d-pad input moves 1% (inverted). Drag moves 0.003 per unit, so 100 units up
			// adds 0.3. The result is clamped to 0..1.
			musicLevel = Mathf.Clamp (musicLevel + (dPadInput != 0? dPadInput*-0.01f :dragRelative.y * 0.003f), 0, 1);
			GUIMain.guimain.audio.volume = musicLevel;

			_indicatorTexture.texture = GUIMain.guimain.GetProgressRingTexture (musicLevel);
			// For example, 0.456 becomes 45.6, which shows as "46%".
			_indicatorText.text = (Mathf.RoundToInt (Mathf.Lerp (0, 100, musicLevel))).ToString () + "%";
			
			GUIMain.guimain.SoundLevels[1] = musicLevel;
			
			// The same state rule as refreshTile, except that the scale tile also requires the
			// tile to be open.
			if (!dragged) {
				tilestate = music? OptionSound.sound && OptionSound.soundLevel > 0? musicLevel > 0? TileState.normal : TileState.warning : TileState.inactive : TileState.disabled;
				if (tilestate == TileState.normal && hacks.snapTitleToTileOnOpen && visible) TitleTexture.anchorTile = this;
				_scaleTile.visible = (tilestate == TileState.disabled || tilestate == TileState.warning) && open;
			}

		}
		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}
	public override void OnClick (Vector2 clickPosition, bool MouseClick = false)
	{
		// A click flagged by ignoreNextClick does not toggle music.
		if(!hacks.ignoreNextClick)
		{
			SaveRingNotes (); // keep the chosen notes: music on swaps in the score's scale
			music = !music;
			if (!music) LoadRingNotes (); // music off: the chosen notes again, the tile open or not
			refreshTile();
			SavePrefs();
		}
		

		base.OnClick (clickPosition, false);
	}
	
	public override void OnDisable ()
	{
		base.OnDisable ();
		// The player's notes are saved on disable only while they are the ones loaded.
		if (!music)
			SaveRingNotes ();
	}
}
