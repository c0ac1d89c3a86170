/*
 * A tile that clears every ring note, then brings the note list and every NoteButton's state up to
 * date. The last instance to run Awake becomes the static noteclearbutton.
 */
using UnityEngine;

public class NoteClearButton : GUITile

{
	// Use this for initialization
	public override void Awake ()
	{
		base.Awake();
		noteclearbutton = this;
	}

	public void UpdateAppearance()
	{
		// Invalid while any notes are set, disabled when none are.
		if (OptionMusic.optionmusic.ringNoteCount > 0)
		{
			tilestate = TileState.invalid;
		}
		else
		{
			tilestate = TileState.disabled;
		}
	}

	public override void OnClick(Vector2 clickPosition, bool MouseClick = false)
    {
		OptionMusic.optionmusic.ClearNotes();
		OptionMusic.optionmusic.RebuildRingNoteList();
		
		// Each NoteButton refreshes so its tile matches the cleared flags.
		var nbtns = GameObject.FindObjectsOfType(typeof(NoteButton));
		
		foreach(var element in nbtns)
		{
			var noteButton = (NoteButton)element;
			noteButton.RefreshNoteTileState();
		}
		
		base.OnClick(clickPosition, false);
    }

	public static NoteClearButton noteclearbutton;
}
