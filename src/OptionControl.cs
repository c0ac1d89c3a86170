/*
 * Runs the controller-options tile and the live binding preview that goes with it. Holding the
 * tile for three seconds flips between standard and advanced control sets. Holding a device tile
 * for three seconds clears that device's mapping. While the tile is open, TwiddleControls runs
 * every frame and SetBindingCamera aims the chase camera at the aircraft part for
 * currentBindingParameter. The static optioncontrol and showControlGUI are shared with other code.
 * Because SetStartingBindParameter reads useStandardControls, it must run after LoadPrefs or after
 * any toggle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OptionControl : GUITile {
	/// <summary>
	/// Singleton reference, assigned in Awake.
	/// </summary>
	public static OptionControl optioncontrol;

	[SerializeField] BindCameraCoordinates[] _bindCameraCoordinates;
	/// <summary>
	/// The BindCameraCoordinates entry last matched in SetBindingCamera. TwiddleControls pulses its
	/// HighlightRenderers. It keeps the previous match when no entry matches the current parameter.
	/// </summary>
	BindCameraCoordinates _currentBindCameraCoordinate;

	[SerializeField] ControlHUD _controlhud;
	[SerializeField] GUITexture _XBoxMappingIcon;
	[SerializeField] MultiTexture _XBoxMappingIconTexture;

	/// <summary>
	/// Seconds left in the ResetControl hold. It counts down from 3.
	/// </summary>
	[SerializeField] float resetControlTimer = 0f;
	public bool isResetting = false;
	public bool _remapperHasFocus;

	[SerializeField] GUITile_HID _guitile_hid;
	[SerializeField] GUITile_XBox _guitile_xbox;
	[SerializeField] GUITile_Keyboard _guitile_keyboard;
	/// <summary>
	/// True while a ToggleAdvancedControls hold is running. It guards against re-entry, and
	/// OnRelease clears it to cancel the hold.
	/// </summary>
	bool _isTogglingAdvancedControls;

	public static bool showControlGUI = false,
		controlCapture = false;
	float mainGuiAlpha = 0f,
		remapAlpha = 0f;

	/// <summary>
	/// The parameter being previewed. It is written by SetStartingBindParameter, and also by
	/// TwiddleControls when test mode is on.
	/// </summary>
	public InputHandler.PlayerControlParameter currentBindingParameter;
	public Dictionary<InputHandler.PlayerControlParameter,string> parameterNames;
	/// <summary>
	/// Copy of currentBindingParameter from the last frame. TwiddleControls compares the two to
	/// detect a change and re-aim the camera only then.
	/// </summary>
	InputHandler.PlayerControlParameter _currentBindingParameter_;

	// general variables
	[SerializeField] Color highlightColor1, 
		highlightColor2;

	/////
	// Test Mode
	/////
	public bool _testMode;
	/// <summary>
	/// Seconds left in test mode. TwiddleControls sets it back to 3 whenever a different control is
	/// pushed, and ToggleTestMode zeroes it to end test mode.
	/// </summary>
	public float _testModeTimer;
	

	/////
	// GUI Control
	/////
	public float tempFOV = 30f;
	/// <summary>
	/// True when the chase camera should follow normally. False while it is framing a bound part.
	/// </summary>
	public bool ChaseLock = true;
	/// <summary>
	/// Camera targets in world space. SetBindingCamera converts them into the player's local space
	/// before handing them to ChaseCamera.
	/// </summary>
	public Vector3 tempGoalUp = Vector3.up;
	public Vector3 tempGoalPos = Vector3.zero;
	public Vector3 tempAimPos = Vector3.zero;

	public override void Awake ()
	{
		base.Awake ();

		optioncontrol = this;
		_testMode = false;

		// The dictionary is built here so parameterNames already exists before any Start method
		// runs.
		InitializeControlDictionary();

		// Since this icon can be used for multiple parameters, let's be sure
		// to keep it hidden for now. It'll activate later when InputHandler
		// changes to XBox mode.
		_XBoxMappingIconTexture.UpdateFrames(-1);
	}

	private void SetStartingBindParameter() {
		InputHandler.PlayerControlParameter inputParam = InputHandler.PlayerControlParameter.leftAileron;
		// With standard controls on, the starting parameter is shifted by the integer value of
		// rightAirbrake2. The result therefore depends on the declared order of
		// PlayerControlParameter.
		int standardParameterOffset = InputHandler.inputhandler.useStandardControls ? (int)InputHandler.PlayerControlParameter.rightAirbrake2 : 0;
		currentBindingParameter = (InputHandler.PlayerControlParameter)((int)inputParam + standardParameterOffset);
		// The shadow copy is synced so TwiddleControls does not treat the reset as a
		// pushed-control change.
		_currentBindingParameter_ = currentBindingParameter;
	}
	public override void Start ()
	{
		base.Start ();
		// LoadPrefs must come first, because both calls below read useStandardControls.
		LoadPrefs ();
		RefreshControllerStatusIndicators();
		SetStartingBindParameter();
	}

	/// <summary>
	/// Display labels for each bindable parameter. leftAirbrake2 and tuckLeft share the label "L
	/// Tuck", and rightAirbrake2 and tuckRight share "R Tuck".
	/// </summary>
	private void InitializeControlDictionary() {
		parameterNames = new Dictionary<InputHandler.PlayerControlParameter, string>();
		parameterNames[InputHandler.PlayerControlParameter.leftAileron] = "L Aileron +";
		parameterNames[InputHandler.PlayerControlParameter.leftAileron_] = "L Aileron -";
		parameterNames[InputHandler.PlayerControlParameter.rightAileron] = "R Aileron +";
		parameterNames[InputHandler.PlayerControlParameter.rightAileron_] = "R Aileron -";
		parameterNames[InputHandler.PlayerControlParameter.leftAirbrake] = "L Airbrake";
		parameterNames[InputHandler.PlayerControlParameter.rightAirbrake] = "R Airbrake";
		parameterNames[InputHandler.PlayerControlParameter.leftAirbrake2] = "L Tuck";
		parameterNames[InputHandler.PlayerControlParameter.rightAirbrake2] = "R Tuck";
		parameterNames[InputHandler.PlayerControlParameter.pitch] = "Climb";
		parameterNames[InputHandler.PlayerControlParameter.pitch_] = "Dive";
		parameterNames[InputHandler.PlayerControlParameter.yaw] = "Turn Left";
		parameterNames[InputHandler.PlayerControlParameter.yaw_] = "Turn Right";
		parameterNames[InputHandler.PlayerControlParameter.roll] = "Roll Left";
		parameterNames[InputHandler.PlayerControlParameter.roll_] = "Roll Right";

		parameterNames[InputHandler.PlayerControlParameter.brake] = "Brake";
		parameterNames[InputHandler.PlayerControlParameter.tuckLeft] = "L Tuck";
		parameterNames[InputHandler.PlayerControlParameter.tuckRight] = "R Tuck";
		parameterNames[InputHandler.PlayerControlParameter.back] = "Back";
		parameterNames[InputHandler.PlayerControlParameter.start] = "Start";

		parameterNames[InputHandler.PlayerControlParameter.east] = "Menu [>]";
		parameterNames[InputHandler.PlayerControlParameter.south] = "Menu [v]";
		parameterNames[InputHandler.PlayerControlParameter.west] = "Menu [<]";
		parameterNames[InputHandler.PlayerControlParameter.north] = "Menu [^]";
		parameterNames[InputHandler.PlayerControlParameter.confirm] = "Confirm";
		parameterNames[InputHandler.PlayerControlParameter.cancel] = "Cancel";
	}

	public override void OnPress() {
		// A coroutine is started on every press. ToggleAdvancedControls returns at once if a hold
		// is already running or if this tile lacks focus.
		StartCoroutine(ToggleAdvancedControls());
		base.OnPress();
	}

	public override void OnRelease() {
		// Clearing this ends the ToggleAdvancedControls loop early, so releasing before three
		// seconds never toggles.
		_isTogglingAdvancedControls = false;
		base.OnRelease();
		// Reset after base.OnRelease, so the suppression set during a long hold applies to this
		// release only.
		hacks.ignoreClickOpenClose = false;
	}

	IEnumerator ToggleAdvancedControls() {
		if (_isTogglingAdvancedControls) yield break;
		if (GUIMain.guimain.focus != this) yield break;
		hacks.ignoreClickOpenClose = false;
		_isTogglingAdvancedControls = true;
        float toggleControlTimer = 3f;
		GUITile focusedGUITile = this;
		TileState oldTileState = TileState.normal;

        while(_isTogglingAdvancedControls && toggleControlTimer>0f) {
            yield return null;
			// The hold is cancelled if focus moves to another tile or if the tile starts being
			// dragged.
			if(focusedGUITile != GUIMain.guimain.focus || focusedGUITile.dragged) _isTogglingAdvancedControls = false;
            toggleControlTimer -= Time.unscaledDeltaTime;
            // After half a second of holding, the release is kept from opening or closing the
            // tile. Before that, the existing value is left as it is.
            hacks.ignoreClickOpenClose = (toggleControlTimer < 2.5f) ? true : hacks.ignoreClickOpenClose;
            // The blink speeds up as the hold goes on. Lerp(18,9,t/3) gives 9 at t=3 and 18 at
            // t=0, so the sine's rate roughly doubles by the end. Each sign change swaps normal
            // and negative states and plays a click.
            focusedGUITile.tilestate = (Mathf.Sin(toggleControlTimer*Mathf.PI*(Mathf.Lerp(18f,9f,toggleControlTimer/3f))) > 0)
                ? TileState.negative
                : TileState.normal;
			if(oldTileState!=focusedGUITile.tilestate) GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenStoppedClick);
			oldTileState = focusedGUITile.tilestate;
        }
    	// A toggle happens only if the hold ran the full three seconds uncancelled and the GUI is
    	// enabled. The new mode is saved right away, and the bind parameter and camera are reset
    	// to match it.
    	if (_isTogglingAdvancedControls && GUIMain._guiEnabled) {
			InputHandler.inputhandler.useStandardControls = !InputHandler.inputhandler.useStandardControls;
			GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenFlick);
			SavePrefs();
			RefreshControllerStatusIndicators();
			SetStartingBindParameter();
			SetBindingCamera();
		}
        // Always runs, so the tile never stays stuck in a blink state.
        tilestate = TileState.normal;
		_isTogglingAdvancedControls = false;
	}

	public void RefreshControllerStatusIndicators() {
		// This tile's own override texture marks advanced mode, meaning useStandardControls is
		// false.
		hacks.useOverrideTexture = !InputHandler.inputhandler.useStandardControls;
		
		// While closed, only the Xbox mapping icon is hidden. The device tiles are left unchanged.
		if(!open) {
			_XBoxMappingIconTexture.UpdateFrames(-1);
			return;
		}
		
		// Currently has focus. Procced to update the indicator.
		//
		// Toggle controller indicators based on current state.
		if (!XboxInputHandler.xboxinputhandler.controllerEnabled) _guitile_xbox.hacks.useOverrideTexture = false;
		else if(InputHandler.inputhandler.controller == InputHandler.Controller.xbox) {
			_guitile_xbox.hacks.useOverrideTexture = true;
			_guitile_xbox.hacks.overrideTextureIndex = XboxInputHandler.xboxinputhandler.vibration ? 0 : 2;
		}
		else {
			_guitile_xbox.hacks.useOverrideTexture = (!XboxInputHandler.xboxinputhandler.vibration || (InputHandler.inputhandler.controller == InputHandler.Controller.xbox));
			_guitile_xbox.hacks.overrideTextureIndex = XboxInputHandler.xboxinputhandler.vibration ? 0 : 1;
		}
		_guitile_keyboard.hacks.useOverrideTexture = (InputHandler.inputhandler.controller == InputHandler.Controller.keyboard);

		// Each device tile is greyed out (disabled) when its handler is not enabled.
		_guitile_xbox.tilestate = XboxInputHandler.xboxinputhandler.controllerEnabled					? TileState.normal : TileState.disabled;
		_guitile_keyboard.tilestate = KeyInputHandler.keyinputhandler.controllerEnabled					? TileState.normal : TileState.disabled;
		_guitile_hid.tilestate = HIDInputHandler.hidinputhandler.controllerEnabled						? TileState.normal : TileState.disabled;
		_guitile_hid.UpdateHIDDeviceLabel();

		// Toggle indicator for the Xbox button icon
		if(InputHandler.inputhandler.controller != InputHandler.Controller.xbox)
			_XBoxMappingIconTexture.UpdateFrames(-1);
		else {
			// Shows the Xbox button bound to the current parameter, using the BindingMap value
			// cast to a frame index.
			_XBoxMappingIconTexture.UpdateFrames((int)XboxInputHandler.xboxinputhandler
				.BindingMap[currentBindingParameter]);
		}

		// The layout overlay is only shown while the camera is framing a bound part.
		if(ControlLayoutDisplay.controlLayoutDisplay && !ChaseLock) {
			ControlLayoutDisplay.controlLayoutDisplay.Show();
		}
	}

	public override void OnShow ()
	{
		showControlGUI = true;

		_controlhud.visible = true;
		_controlhud.UpdateHUD ();
		// If the remembered controller is HID or Xbox but that handler is disabled, input falls
		// back to touch. Otherwise the controller is left as it is.
		InputHandler.inputhandler.controller = (
			InputHandler.inputhandler.controller == InputHandler.Controller.hid && !HIDInputHandler.hidinputhandler.controllerEnabled )
		                        	? InputHandler.Controller.touch
									: (InputHandler.inputhandler.controller == InputHandler.Controller.xbox && !XboxInputHandler.xboxinputhandler.controllerEnabled)
		                        		? InputHandler.Controller.touch
		                        		: InputHandler.inputhandler.controller;
									
		RefreshControllerStatusIndicators();
		// The preview starts again from the first parameter every time the tile is shown.
		SetStartingBindParameter();


		base.OnShow ();
	}

	public override void OnHide ()
	{
		// Cleared before SetBindingCamera, so that call takes its reset branch and flap colouring
		// is handed back to the player.
		showControlGUI = false;

		_controlhud.visible = false;
		_controlhud.UpdateHUD ();
		SetBindingCamera ();
		SavePrefs ();
		_isTogglingAdvancedControls = false;
		// Device handlers stop scanning for new input once the options GUI is hidden.
		XboxInputHandler.xboxinputhandler.scanControls = false;
		KeyInputHandler.keyinputhandler.scanControls = false;
		HIDInputHandler.hidinputhandler.scanControls = false;
		base.OnHide ();
	}

	public IEnumerator ResetControl() {
		if (isResetting) yield break;
		// Only runs while one of the three device tiles has focus.
		if(GUIMain.guimain.focus != _guitile_xbox && GUIMain.guimain.focus != _guitile_keyboard && GUIMain.guimain.focus != _guitile_hid) yield break;
		isResetting = true;
		resetControlTimer = 3f;
		GUITile focusedGUITile = GUIMain.guimain.focus;
		TileState oldTileState = TileState.normal;

		// The hold only counts while the game is paused or the level named "Menu" is loaded.
		// Losing focus or starting a drag cancels it. The blink and its clicks work as in
		// ToggleAdvancedControls, but alternate between positive and negative states.
		while(isResetting &&
			(EventManager.paused || Application.loadedLevelName == "Menu") &&
			resetControlTimer>0f) {
			yield return null;
			if(focusedGUITile != GUIMain.guimain.focus || focusedGUITile.dragged) isResetting = false;
			resetControlTimer -= Time.unscaledDeltaTime;
			// Past half a second, the focused tile ignores the click that the release would
			// produce.
			focusedGUITile.hacks.ignoreNextClick = (resetControlTimer < 2.5f) ? true : focusedGUITile.hacks.ignoreNextClick;
			focusedGUITile.tilestate = (Mathf.Sin(resetControlTimer*Mathf.PI*(Mathf.Lerp(18f,9f,resetControlTimer/3f))) > 0)
				? TileState.positive
				: TileState.negative;
			if(oldTileState!=focusedGUITile.tilestate) GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.tileOpenStoppedClick);
			oldTileState = focusedGUITile.tilestate;
		}
		// The loop can also end because pausing stopped, so the pause/menu condition is checked
		// again before any mapping is cleared.
		if(isResetting) {
			if(EventManager.paused || Application.loadedLevelName == "Menu") // Paused menu, menu level
			{
				// Only the device whose tile currently has focus is cleared.
				if(GUIMain.guimain.focus == _guitile_xbox) XboxInputHandler.xboxinputhandler.ClearMapping();
				else if(GUIMain.guimain.focus == _guitile_keyboard) KeyInputHandler.keyinputhandler.ClearMapping();
				else if(GUIMain.guimain.focus == _guitile_hid) HIDInputHandler.hidinputhandler.ClearMapping();
				
				GUIMain.guimain.GUIPlaySound(GUIMain.GUISound.controllerReset);
			}
		}
		// Always runs, so the indicators reflect the cleared mapping and isResetting is released
		// even on cancel.
		RefreshControllerStatusIndicators();
		isResetting = false;
	}

	/////
	// Control access
	/////

	void SavePrefs() {
		// Booleans are stored as 1/0 ints. Each device handler saves its own mapping.
		PlayerPrefs.SetInt("inputhandler.useStandardControls",InputHandler.inputhandler.useStandardControls?1:0);
		PlayerPrefs.SetInt("inputhandler.touchInputHandler.controllerEnabled",TouchInputHandler.touchinputhandler.controllerEnabled?1:0);
		XboxInputHandler.xboxinputhandler.SaveMapping();
		KeyInputHandler.keyinputhandler.SaveMapping();
		HIDInputHandler.hidinputhandler.SaveMapping();
	}

	void LoadPrefs() {
		// Missing keys default to standard controls off and touch input on. ControllerActivation
		// then applies the loaded touch setting.
		InputHandler.inputhandler.useStandardControls = PlayerPrefs.GetInt("inputhandler.useStandardControls",0)==0?false:true;
		TouchInputHandler.touchinputhandler.controllerEnabled = PlayerPrefs.GetInt("inputhandler.touchInputHandler.controllerEnabled",1)==0?false:true;
		TouchInputHandler.touchinputhandler.ControllerActivation();
		// All set
		_guitile_xbox.tilestate = XboxInputHandler.xboxinputhandler.controllerEnabled		? TileState.normal : TileState.disabled;
		_guitile_keyboard.tilestate = KeyInputHandler.keyinputhandler.controllerEnabled		? TileState.normal : TileState.disabled;
		_guitile_hid.tilestate = HIDInputHandler.hidinputhandler.controllerEnabled			? TileState.normal : TileState.disabled;
	}

	public void SetBindingCamera() {
		if(Player.player!=null) {
			// While the control GUI is shown, the player stops colouring its flaps. Flaps are
			// painted blue and set to neutral rotation so the highlight pulse stands out.
			Player.player.updateFlapColors = !OptionControl.showControlGUI;
			Player.player.Aileron_Left.renderer.material.color = 
				Player.player.Aileron_Right.renderer.material.color =
				Player.player.Airbrake_Left.renderer.material.color =
				Player.player.Airbrake_Right.renderer.material.color =
				Color.blue;
			Player.player.Aileron_Left.localRotation =
				Player.player.Aileron_Right.localRotation =
				Player.player.Airbrake_Left.localRotation =
				Player.player.Airbrake_Right.localRotation = 
				Quaternion.Euler(Vector3.zero);
		}

		// Refreshed before the early returns so the indicators update on every call.
		RefreshControllerStatusIndicators();
		
		// Reset branch: used when the GUI is hidden or the remapper lacks focus, provided a chase
		// camera exists and is not overridden. The camera is locked to chase at FOV 50 and the
		// layout overlay is hidden.
		if((!OptionControl.showControlGUI || !_remapperHasFocus) && ChaseCamera.chasecamera && !ChaseCamera.chasecamera.chaseOverride)
		{
			tempFOV = 50f;
			ChaseLock = true;
			
			if(ChaseCamera.chasecamera) {
				ChaseCamera.chasecamera.chaseLock = true;
				ChaseCamera.chasecamera.tempFOV = 50f;
			}
					// CONTROL LAYOUT
			if(ControlLayoutDisplay.controlLayoutDisplay) ControlLayoutDisplay.controlLayoutDisplay.Hide();
			return;
		}
		
		if(!Player.player) return;
		
		// Defaults when no BindCameraCoordinates entry matches: FOV 30 with the camera still
		// locked to chase.
		tempFOV = 30f;
		ChaseLock = true;
		tempGoalUp = Vector3.up;
		tempGoalPos = Vector3.zero;
		tempAimPos = Vector3.zero;
		// The first entry whose parameter matches is used. Its offsets are components along the
		// player's right, up and forward axes.
		foreach(BindCameraCoordinates bcc in _bindCameraCoordinates) {
			if(bcc.playerControlParameter==currentBindingParameter) {
				_currentBindCameraCoordinate = bcc;
				ChaseLock = false;
				// The player's up is always added to the offset. Example: upVectOffset (0,0,0)
				// gives the player's up, and (1,0,0) gives (up+right) normalized.
				tempGoalUp = (Player.player.transform.up +
				                Player.player.transform.right * bcc.upVectOffset.x +
				                Player.player.transform.up * bcc.upVectOffset.y +
				                Player.player.transform.forward * bcc.upVectOffset.z)
					.normalized;
				// The origin is the entry's target if set, otherwise the player. Example:
				// goalOffset (0,2,-5) lands 2 up and 5 behind that origin in the player's frame.
				tempGoalPos = (bcc.target ? bcc.target.position : Player.player.transform.position)
								+ Player.player.transform.right * bcc.goalOffset.x
								+ Player.player.transform.up * bcc.goalOffset.y
								+ Player.player.transform.forward * bcc.goalOffset.z;
				tempAimPos = (bcc.target ? bcc.target.position : Player.player.transform.position)
								+ Player.player.transform.right * bcc.aimOffset.x
								+ Player.player.transform.up * bcc.aimOffset.y
								+ Player.player.transform.forward * bcc.aimOffset.z;
				break;
			}
		}
		
		if(ChaseCamera.chasecamera) {
			ChaseCamera.chasecamera.tempFOV = tempFOV;
			ChaseCamera.chasecamera.chaseLock = ChaseLock;
			// ChaseCamera receives these in the player's local space, so the framing follows the
			// aircraft as it moves.
			ChaseCamera.chasecamera.tempGoalPos = Player.player.transform.InverseTransformPoint(tempGoalPos);
			ChaseCamera.chasecamera.tempAimPos = Player.player.transform.InverseTransformPoint(tempAimPos);
			ChaseCamera.chasecamera.tempGoalUp = Player.player.transform.InverseTransformDirection(tempGoalUp);
		}
		// CONTROL LAYOUT
		if(ControlLayoutDisplay.controlLayoutDisplay) {
			if(!ChaseLock) {
				ControlLayoutDisplay.controlLayoutDisplay.Show();
			} else {
				ControlLayoutDisplay.controlLayoutDisplay.Hide();
			}
		}
	}

	/// <summary>
	/// Inspector-editable framing for one parameter. goalOffset places the camera, aimOffset sets
	/// its look point, upVectOffset tilts its up vector. HighlightRenderers get the colour pulse.
	/// </summary>
	[System.Serializable]
	public struct BindCameraCoordinates {
		public InputHandler.PlayerControlParameter playerControlParameter;
		public Transform target;
		public Vector3 goalOffset, aimOffset, upVectOffset;
		public Renderer[] HighlightRenderers;
	}

	public override void OnOpened() {
		// Set before SetBindingCamera so the camera takes the framing branch rather than
		// resetting.
		_remapperHasFocus = true;
		_testMode = false; SetBindingCamera();
		// The highlight and demo loop runs only while showControlGUI is true and no remap is in
		// progress.
		StartCoroutine(TwiddleControls());
		base.OnReceiveFocus();
	}

	public override void OnClosed ()
	{
		_testMode = false;
		// Cleared before SetBindingCamera so that call returns the camera to chase mode.
		optioncontrol._remapperHasFocus = false; 
		optioncontrol.SetBindingCamera(); 
		base.OnLoseFocus();
	}

	public void ToggleTestMode() {
		// Zeroing the timer ends a running TestMode coroutine at its next check.
		if(_testMode) _testModeTimer = 0f;
		else StartCoroutine(TestMode());
	}
	
	/// <summary>
	/// Test mode lasts until three seconds pass with no new pushed control, counted in unscaled
	/// time so it also runs while paused.
	/// </summary>
	IEnumerator TestMode() {
		if(_testMode) yield break;
		_testMode = true; _testModeTimer = 3f;
		while(_testModeTimer > 0f) {
			_testModeTimer -= Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		_testMode = false;
	}

	/// TWIDDLE CURRENT CONTROL
	public IEnumerator TwiddleControls() {
		// The idle counter restarts so the automatic demo does not start immediately.
		InputHandler.inputhandler.controlIdle = 0;
		while(showControlGUI && !ControlRemapper.controlremapper.isRemapping) {
			// Colours pulse between the two highlight colours, following the shared UIPulse value.
			foreach(Renderer renderer in _currentBindCameraCoordinate.HighlightRenderers) {
				renderer.material.color = Color.Lerp(highlightColor1,highlightColor2,EventManager.UIPulse);
			}
			// PULSE CURRENT BINDING ACTION
			if(InputHandler.inputhandler.controlIdle>2f) {
				if(currentBindingParameter==InputHandler.PlayerControlParameter.pitch) InputHandler.inputhandler.playercontrolstate.pitch = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.pitch_) InputHandler.inputhandler.playercontrolstate.pitch_ = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.yaw) InputHandler.inputhandler.playercontrolstate.yaw = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.yaw_) InputHandler.inputhandler.playercontrolstate.yaw_ = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.roll) InputHandler.inputhandler.playercontrolstate.roll = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.roll_) InputHandler.inputhandler.playercontrolstate.roll_ = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.brake) InputHandler.inputhandler.playercontrolstate.brake = EventManager.UIPulse *  (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.tuckLeft) InputHandler.inputhandler.playercontrolstate.tuckLeft = EventManager.UIPulse *  (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.tuckRight) InputHandler.inputhandler.playercontrolstate.tuckRight = EventManager.UIPulse *  (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.leftAileron) InputHandler.inputhandler.playercontrolstate.leftAileron = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.leftAileron_) InputHandler.inputhandler.playercontrolstate.leftAileron_ = EventManager.UIPulse * -(InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.rightAileron) InputHandler.inputhandler.playercontrolstate.rightAileron = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.rightAileron_) InputHandler.inputhandler.playercontrolstate.rightAileron_ = EventManager.UIPulse * -(InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.leftAirbrake) InputHandler.inputhandler.playercontrolstate.leftAirbrake = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.rightAirbrake) InputHandler.inputhandler.playercontrolstate.rightAirbrake = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.leftAirbrake2) InputHandler.inputhandler.playercontrolstate.leftAirbrake2 = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
				else if(currentBindingParameter==InputHandler.PlayerControlParameter.rightAirbrake2) InputHandler.inputhandler.playercontrolstate.rightAirbrake2 = EventManager.UIPulse * (InputHandler.inputhandler.controlIdle-2f);
			}

			// CHECK FOR NEW-PUSHED CONTROLS
			else if(InputHandler.inputhandler.controlIdle==0 && !EventManager.isDragging) {
				// Axes must exceed 0.5, and buttons count when true. The first match in this fixed
				// order wins. If nothing is pushed, the current parameter is kept.
				InputHandler.PlayerControlParameter pushedControl =
					// decide pushed (or default as currentBindingParameter)
					(InputHandler.inputhandler.playercontrolstate.pitch>0.5f) ? InputHandler.PlayerControlParameter.pitch
					: (InputHandler.inputhandler.playercontrolstate.pitch_>0.5f) ? InputHandler.PlayerControlParameter.pitch_
					: (InputHandler.inputhandler.playercontrolstate.yaw>0.5f) ? InputHandler.PlayerControlParameter.yaw
					: (InputHandler.inputhandler.playercontrolstate.yaw_>0.5f) ? InputHandler.PlayerControlParameter.yaw_
					: (InputHandler.inputhandler.playercontrolstate.roll>0.5f) ? InputHandler.PlayerControlParameter.roll
					: (InputHandler.inputhandler.playercontrolstate.roll_>0.5f) ? InputHandler.PlayerControlParameter.roll_
					: (InputHandler.inputhandler.playercontrolstate.brake>0.5f) ? InputHandler.PlayerControlParameter.brake
					: (InputHandler.inputhandler.playercontrolstate.tuckLeft>0.5f) ? InputHandler.PlayerControlParameter.tuckLeft
					: (InputHandler.inputhandler.playercontrolstate.tuckRight>0.5f) ? InputHandler.PlayerControlParameter.tuckRight
					: (InputHandler.inputhandler.playercontrolstate.leftAileron>0.5f) ? InputHandler.PlayerControlParameter.leftAileron
					: (InputHandler.inputhandler.playercontrolstate.leftAileron_>0.5f) ? InputHandler.PlayerControlParameter.leftAileron_
					: (InputHandler.inputhandler.playercontrolstate.leftAirbrake>0.5f) ? InputHandler.PlayerControlParameter.leftAirbrake
					: (InputHandler.inputhandler.playercontrolstate.leftAirbrake2>0.5f) ? InputHandler.PlayerControlParameter.leftAirbrake2
					: (InputHandler.inputhandler.playercontrolstate.rightAileron>0.5f) ? InputHandler.PlayerControlParameter.rightAileron
					: (InputHandler.inputhandler.playercontrolstate.rightAileron_>0.5f) ? InputHandler.PlayerControlParameter.rightAileron_
					: (InputHandler.inputhandler.playercontrolstate.rightAirbrake>0.5f) ? InputHandler.PlayerControlParameter.rightAirbrake
					: (InputHandler.inputhandler.playercontrolstate.rightAirbrake2>0.5f) ? InputHandler.PlayerControlParameter.rightAirbrake2
					: (InputHandler.inputhandler.playercontrolstate.back) ? InputHandler.PlayerControlParameter.back
					: (InputHandler.inputhandler.playercontrolstate.start) ? InputHandler.PlayerControlParameter.start
					: (InputHandler.inputhandler.playercontrolstate.cancel) ? InputHandler.PlayerControlParameter.cancel
					: (InputHandler.inputhandler.playercontrolstate.confirm) ? InputHandler.PlayerControlParameter.confirm
					: (InputHandler.inputhandler.playercontrolstate.east) ? InputHandler.PlayerControlParameter.east
					: (InputHandler.inputhandler.playercontrolstate.west) ? InputHandler.PlayerControlParameter.west
					: (InputHandler.inputhandler.playercontrolstate.north) ? InputHandler.PlayerControlParameter.north
					: (InputHandler.inputhandler.playercontrolstate.south) ? InputHandler.PlayerControlParameter.south
					: currentBindingParameter;
				
				// arbitrated behavior
				if(_testMode && currentBindingParameter != pushedControl) {
					// Only in test mode does a pushed control take over the preview. Each switch
					// also restarts the three-second test-mode timer.
					currentBindingParameter = pushedControl;
					_testModeTimer = 3f;
				}
			}

			// Tell InputHandlers to check for new
			HIDInputHandler.hidinputhandler.scanControls = HIDInputHandler.hidinputhandler.controllerEnabled;
			KeyInputHandler.keyinputhandler.scanControls = KeyInputHandler.keyinputhandler.controllerEnabled;
			XboxInputHandler.xboxinputhandler.scanControls = XboxInputHandler.xboxinputhandler.controllerEnabled;

			// The camera is re-aimed only on a change, not every frame.
			if(currentBindingParameter!=_currentBindingParameter_) {
				SetBindingCamera();
				_currentBindingParameter_=currentBindingParameter;
			}
			yield return null;
		}
	}
}
