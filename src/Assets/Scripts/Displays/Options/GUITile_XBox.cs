using System;
using UnityEngine;

public class GUITile_XBox : GUITile
{
	//Used for prying apart vibration drag ticks
	private float _XBOXVibrationDragOffset;
	
	//This is how we enable our entire XBOX controller
	//Keyboard and mouse controls no longer work when this is set
	//Double-click cancels out (sorry)
	public override void OnClick(Vector2 clickPosition, bool MouseClick = false)
	{
		// While ignoreNextClick is set, the controller toggle is skipped but the click still
		// reaches the base tile.
		if (!hacks.ignoreNextClick)
		{
			//If we're not using an xbox controller, turn it on
			//If we are using an xbox controller, turn it off
			if (InputHandler.inputhandler.controller == InputHandler.Controller.xbox 
			    || !XboxInputHandler.xboxinputhandler.controllerEnabled)
			{
				XboxInputHandler.xboxinputhandler.controllerEnabled = !XboxInputHandler.xboxinputhandler.controllerEnabled;
				PlayerPrefs.SetInt("XboxInputHandler.xboxinputhandler.controllerEnabled", XboxInputHandler.xboxinputhandler.controllerEnabled ? 1 : 0);
			}

			// The active controller always follows the enabled flag, even on clicks that did not
			// flip it.
			if (XboxInputHandler.xboxinputhandler.controllerEnabled)
				InputHandler.inputhandler.controller = InputHandler.Controller.xbox;
			else
				InputHandler.inputhandler.controller = InputHandler.Controller.keyboard;

			// Scanning for controls runs only while the Xbox controller is enabled.
			XboxInputHandler.xboxinputhandler.scanControls = XboxInputHandler.xboxinputhandler.controllerEnabled;

			//Refresh point for our controller read-outs
			OptionControl.optioncontrol.RefreshControllerStatusIndicators();
		}
		// MouseClick is never forwarded; the base tile always receives false.
		base.OnClick (clickPosition, false);
	}

	//Hold down to start a reset control sequence
	public override void OnPress()
	{
		OptionControl.optioncontrol.StartCoroutine(OptionControl.optioncontrol.ResetControl());
		base.OnPress();
	}

	//This ensures you can't reset option controls from the play panel
	public override void OnHide()
	{
		OptionControl.optioncontrol.isResetting = false;
		base.OnHide();
	}

	//Used to toggle vibration on or off, dPad multiplier for controllers
	public override void OnDrag(Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		// With the controller disabled, drags and d-pad input cannot change vibration.
		if (!XboxInputHandler.xboxinputhandler.controllerEnabled)
			return;
		
		//This is a bit of a trick
		//Because I want
		//1 ) The vibration tickers to move with the drag
		//2 ) Progress from beginning drag, not from the last drag step
		//Basically, I want a progress bar across the entire drag user action
		if (!dragged)
			_XBOXVibrationDragOffset = dragRelative.y;
		else
			_XBOXVibrationDragOffset += dragRelative.y;
		
		//Apply vibration if there's a change of 1 spot on the toggle control
		//Remember, this is inverted mapping. Vertical drag is an inverse transform from 
		//XBOXVibrationBar panning (that transform pans up likes your head, or a camera)
		int spotsDragged = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_XBOXVibrationDragOffset / 24f);
		// D-pad input takes priority over the drag. A drag must total more than 12 pixels (half of
		// 24) to count. For example, an offset of 13 rounds to 1 and turns vibration on, and -13
		// turns it off.
		if (spotsDragged != 0)
		{
			//Keep the drag offset at zero, since we're moving this bad boy instead
			//That way we get to keep our original actions valid from last frame if things have changed
			_XBOXVibrationDragOffset = 0;
			
			//Create buffer of vibration
			bool xboxvibration = XboxInputHandler.xboxinputhandler.vibration;
			// Any positive move turns vibration on and any negative move turns it off, so repeated
			// moves in one direction change nothing after the first.
			XboxInputHandler.xboxinputhandler.vibration = spotsDragged > 0;
			
			//Play click, give some vibration on toggle
			if (xboxvibration != XboxInputHandler.xboxinputhandler.vibration)
			{
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick, false);
				if (ChaseCamera.chasecamera)
				{
					// The camera rumbles only when vibration is being switched on, and only if a
					// ChaseCamera exists.
					ChaseCamera.chasecamera.rumbleQueue += XboxInputHandler.xboxinputhandler.vibration ? 10 : 0;
					ChaseCamera.chasecamera.vibrationQueue += XboxInputHandler.xboxinputhandler.vibration ? 10 : 0;
				}
				PlayerPrefs.SetInt("XboxInputHandler.xboxinputhandler.vibration", XboxInputHandler.xboxinputhandler.vibration ? 1 : 0);
				
				//Refresh point for our controller read-outs
				OptionControl.optioncontrol.RefreshControllerStatusIndicators();
			}
		}

		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}

	//Used to stop vibration reset sequence
	public override void OnRelease()
	{
		OptionControl.optioncontrol.isResetting = false;
		base.OnRelease();
	}

}
