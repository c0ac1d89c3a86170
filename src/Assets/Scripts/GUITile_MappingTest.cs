/*
 * A settings tile that toggles test mode on click. While test mode is on and the tile is visible,
 * it shows a warning state and drives its texture index from _testModeTimer. Afterwards it returns
 * to disabled with index 30.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUITile_MappingTest : GUITile
{
    private bool _waitfortestmode = false;

    public override void OnClick( Vector2 clickPosition, bool MouseClick = false )
    {
        OptionControl.optioncontrol.ToggleTestMode();
        if ( OptionControl.optioncontrol._testMode )
            StartCoroutine( WaitForTestMode() );
        // Passes the default false for MouseClick, whatever value was received.
        base.OnClick( clickPosition );
    }

    public override void Awake()
    {
        base.Awake();
        _waitfortestmode = false;
        tilestate = GUITile.TileState.disabled;
        hacks.overrideTextureIndex = 30;
    }

    private IEnumerator WaitForTestMode()
    {
        if ( _waitfortestmode )
            yield break;
        _waitfortestmode = true;
        tilestate = GUITile.TileState.warning;
        while ( OptionControl.optioncontrol._testMode && visible )
        {
            yield return new WaitForEndOfFrame();
            // Timer 3 gives index 0 and timer 0 gives 30, e.g. 1.5 gives 15.
            hacks.overrideTextureIndex = (int)Mathf.Lerp( 0f, 30f, Mathf.InverseLerp( 3f, 0f, OptionControl.optioncontrol._testModeTimer ) );
        }
        hacks.overrideTextureIndex = 30;
        tilestate = GUITile.TileState.disabled;
        _waitfortestmode = false;
    }
}
