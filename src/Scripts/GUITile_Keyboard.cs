/*
 * Tile that switches input to the keyboard controller on click and refreshes OptionControl's
 * status indicators; pressing starts OptionControl's reset routine, and releasing or hiding the
 * tile clears its resetting flag.
 */
using UnityEngine;

public class GUITile_Keyboard : GUITile {

	// Here to set the editor link inside the class itself
	[SerializeField] public GUITile _guitile;

	public override void OnClick (Vector2 clickPosition, bool MouseClick=false)
	{	
		// Skipped when the base OnClick is about to swallow this click.
		if (!hacks.ignoreNextClick) {
			KeyInputHandler.keyinputhandler.controllerEnabled = true;
			InputHandler.inputhandler.controller = InputHandler.Controller.keyboard;
			KeyInputHandler.keyinputhandler.scanControls = KeyInputHandler.keyinputhandler.controllerEnabled;
			KeyInputHandler.keyinputhandler.ControllerActivation();
			
			OptionControl.optioncontrol.RefreshControllerStatusIndicators();
		}
		base.OnClick (clickPosition, false);
	}
	public override void OnHide ()
	{
		OptionControl.optioncontrol.isResetting = false;
		base.OnHide ();
	}
	
	public override void OnPress ()
	{
		OptionControl.optioncontrol.StartCoroutine(OptionControl.optioncontrol.ResetControl());
		base.OnPress ();
	}
	
	public override void OnRelease ()
	{
		OptionControl.optioncontrol.isResetting = false;
		base.OnRelease ();
	}

}
