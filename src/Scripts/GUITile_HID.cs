/*
 * Tile that turns the HID controller on or off on click and picks its device index, 0 to 10, by
 * vertical drag or d-pad. OnShow records the index in effect. While a drag lasts,
 * HIDDeviceCallback polls for changes to click and refresh the label; after release it saves the
 * index and reapplies axis names if the index differs from the recorded one. Press starts
 * OptionControl's reset routine and release clears its flag.
 */
using UnityEngine;
using System.Collections;

public class GUITile_HID : GUITile {
	
	float _HIDDeviceDragOffset;
	
	int oldDeviceIndex;
	
	public void UpdateHIDDeviceLabel()
	{
		// Textures 0 to 10 label the device while HID is not the active controller, 11 to 21 while
		// it is.
		hacks.overrideTextureIndex = HIDInputHandler.hidinputhandler.deviceIndex + ((InputHandler.inputhandler.controller == InputHandler.Controller.hid) ? 11 : 0);
		hacks.useOverrideTexture = HIDInputHandler.hidinputhandler.controllerEnabled;
		// Warning marks a device change not yet committed since the tile was shown.
		tilestate = (HIDInputHandler.hidinputhandler.controllerEnabled) ? ((HIDInputHandler.hidinputhandler.deviceIndex != oldDeviceIndex) ? TileState.warning : TileState.normal) : TileState.disabled;
	}
	
	public override void OnShow ()
	{
		oldDeviceIndex = HIDInputHandler.hidinputhandler.deviceIndex;
		
		UpdateHIDDeviceLabel();
		base.OnShow ();
	}
	
	public override void OnHide ()
	{
		if (oldDeviceIndex != HIDInputHandler.hidinputhandler.deviceIndex) {
			HIDInputHandler.hidinputhandler.SetAxesButtonNames();
		}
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

	public override void OnClick (Vector2 clickPosition, bool MouseClick=false)
	{
		// Base OnClick consumes ignoreNextClick, so this check has to run before it.
		if (!hacks.ignoreNextClick) {
			// An enabled but inactive HID is only made active; otherwise the enabled flag toggles
			// and is persisted.
			if (InputHandler.inputhandler.controller == InputHandler.Controller.hid || HIDInputHandler.hidinputhandler.controllerEnabled == false) {
				HIDInputHandler.hidinputhandler.controllerEnabled = !HIDInputHandler.hidinputhandler.controllerEnabled;
				PlayerPrefs.SetInt("HIDInputHandler.hidinputhandler.controllerEnabled", (HIDInputHandler.hidinputhandler.controllerEnabled)  ? 1 : 0);
				if (HIDInputHandler.hidinputhandler.controllerEnabled) {
					HIDInputHandler.hidinputhandler.SetAxesButtonNames();
					oldDeviceIndex = HIDInputHandler.hidinputhandler.deviceIndex;
				}
			}
			
			if (HIDInputHandler.hidinputhandler.controllerEnabled == true) {
				InputHandler.inputhandler.controller = InputHandler.Controller.hid;
			} else {
				InputHandler.inputhandler.controller = InputHandler.Controller.keyboard;
			}
			
			HIDInputHandler.hidinputhandler.scanControls = HIDInputHandler.hidinputhandler.controllerEnabled;
			UpdateHIDDeviceLabel();
			OptionControl.optioncontrol.RefreshControllerStatusIndicators();
		}
		base.OnClick (clickPosition, false);
	}

    public override void OnDrag (Vector3 dragAbsolute, Vector3 dragRelative, int dPadInput)
	{
		if (HIDInputHandler.hidinputhandler.controllerEnabled == true) {
			if (!dragged) {
				_HIDDeviceDragOffset = dragRelative.y;
				// The first drag sample starts the poller for this gesture.
				StartCoroutine(HIDDeviceCallback());
			} else {
				_HIDDeviceDragOffset += dragRelative.y;
			}
			
			// D-pad input steps opposite to drag.
			int offset = dPadInput != 0 ? -dPadInput : Mathf.RoundToInt(_HIDDeviceDragOffset / 24f);
			
			// supporting user not hitting contact edge and moving the fractional remainder causing the selection to fail
			if (offset != 0) {
				// The remainder carries to the next sample: dragging 30 pixels gives one step and
				// leaves 6.
				_HIDDeviceDragOffset = Mathf.MoveTowards(_HIDDeviceDragOffset, 0f, Mathf.Abs(offset) * 24f);
				HIDInputHandler.hidinputhandler.deviceIndex = Mathf.Clamp(HIDInputHandler.hidinputhandler.deviceIndex + offset, 0, 10);
				UpdateHIDDeviceLabel();
			}
		}
		base.OnDrag (dragAbsolute, dragRelative, dPadInput);
	}

	IEnumerator HIDDeviceCallback()
	{
		// Skips a frame before reading the starting index.
		yield return null;
		int deviceIndex_ = HIDInputHandler.hidinputhandler.deviceIndex;
		while(dragged) {
			yield return null;
			if (deviceIndex_ != HIDInputHandler.hidinputhandler.deviceIndex) {
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenStoppedClick, false);
				deviceIndex_ = HIDInputHandler.hidinputhandler.deviceIndex;
				UpdateHIDDeviceLabel();
			}
		}
		if (oldDeviceIndex != HIDInputHandler.hidinputhandler.deviceIndex) {
			PlayerPrefs.SetInt("HIDInputHandler.deviceIndex", HIDInputHandler.hidinputhandler.deviceIndex);
			HIDInputHandler.hidinputhandler.SetAxesButtonNames();
		}
		UpdateHIDDeviceLabel();
	}
}
