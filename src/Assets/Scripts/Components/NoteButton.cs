/*
 * A tile that toggles one ring note in OptionMusic.activeRingNotes, chosen by the serialized note
 * enum. The tile shows unselected when that note is active and disabled when it is not.
 */
using UnityEngine;

public class NoteButton : GUITile {

    public override void Awake()
    {
        base.Awake();
        // The hover sound is the ringSing clip at this note's index.
        hacks.customHoverAudioClip = OptionMusic.optionmusic.ringSing[(int)note];
    }
	public void RefreshNoteTileState()
	{
		tilestate = OptionMusic.optionmusic.activeRingNotes[(int)note] ? TileState.unselected : TileState.disabled;
	}

    public override void OnLoseFocus()
    {
        // Sets GUIMain's target volume to zero when focus leaves the tile.
        GUIMain.guimain._targetVolume = 0;
        base.OnLoseFocus();
    }

	public override void OnShow ()
	{
		base.OnShow ();
		RefreshNoteTileState();
	}

	public override void OnClick (Vector2 clickPosition, bool MouseClick = false) {
		base.OnClick (clickPosition, false);
        // The flag is flipped first, so the sound, tile state and rebuilt note list all see the
        // new value. A note is played only when it is switched on.
        OptionMusic.optionmusic.activeRingNotes[(int)note] = !OptionMusic.optionmusic.activeRingNotes[(int)note];

		if (OptionMusic.optionmusic.activeRingNotes[(int)note])
		{
			GUIMain.guimain.audio.PlayOneShot(OptionMusic.optionmusic.ringNotes[(int)note]);
		}
		RefreshNoteTileState();
		OptionMusic.optionmusic.RebuildRingNoteList();
	}

	[SerializeField] private OptionMusic.Note note;
}
