/*
 * Drives the game's input stack through a simulated host and checks what each input reaches. Each
 * test builds a rig or loads a scene, feeds keys, mouse, pad, axis or touch input through Host,
 * advances frames or seconds, then asserts what reached Player, the handlers or PlayerPrefs. Small
 * builders (Add, Rig, Plane, PadState) assemble components, and Menu, Hold, Drag and OpenMenu
 * script the menu's controls tile so later steps start from a known UI state. Several tests call
 * Application.Quit and then Host.Reset and reload the scene, to check that a saved preference
 * survives a restart.
 */
using UnityEngine;
using XInputDotNetPure;
using Xunit;
using P = InputHandler.PlayerControlParameter;

public class ControlsTests : EngineTest
{
	/// <summary>
	/// Adds a component and passes f to Host.Set as alternating name/value pairs, so f needs an
	/// even count with a string at each even index. With an odd count, f[i + 1] throws
	/// IndexOutOfRangeException on the last pair.
	/// </summary>
	static T Add<T>(GameObject go, params object[] f) where T : Component
	{
		T c = go.AddComponent<T>();
		for (int i = 0; i < f.Length; i += 2) Host.Set(c, (string)f[i], f[i + 1]);
		return c;
	}
	/// <summary>
	/// Creates a fresh GameObject named after the component type, for example "ParticleSystem" for
	/// Add&lt;ParticleSystem&gt;().
	/// </summary>
	static T Add<T>(params object[] f) where T : Component { return Add<T>(new GameObject(typeof(T).Name), f); }

	// the Menu, its controller pick answered with Return as a keyboard user does
	static OptionControl Menu()
	{
		Scenes.Register();
		Host.LoadLevel("Menu");
		// Half a second passes before the press, and Return is held for exactly one frame.
		Host.Seconds(0.5f);
		Host.Key(KeyCode.Return, true); Host.Frame(); Host.Key(KeyCode.Return, false);
		Host.Seconds(1f);
		return OptionControl.optioncontrol;
	}

	// the mouse over a tile, the button held for some seconds
	internal static void Hold(GUITile t, float seconds)
	{
		// Callers use 0.05 to 0.2 seconds for a click and 3.2 seconds to pass the three-second
		// hold. The two frames after moving and after releasing let the tile see the hover and the
		// release before anything is asserted.
		Host.Mouse(t.guiTexture.GetScreenRect().center);
		Host.Frames(2);
		Host.Button(0, true);
		Host.Seconds(seconds);
		Host.Button(0, false);
		Host.Frames(2);
	}

	/// <summary>
	/// Puts all four device handlers on one object beside InputHandler. The standard flag sets
	/// useStandardControls, which the first test below also switches at run time.
	/// </summary>
	static InputHandler Rig(bool standard = false)
	{
		GameObject go = new GameObject("InputHandler");
		go.AddComponent<KeyInputHandler>(); go.AddComponent<XboxInputHandler>();
		go.AddComponent<HIDInputHandler>(); go.AddComponent<TouchInputHandler>();
		InputHandler ih = go.AddComponent<InputHandler>();
		ih.useStandardControls = standard;
		return ih;
	}

	static Player Plane()
	{
		Player p = Make<Player>();
		Host.Set(p, "NoPhysics", true);
		// Each name must match a Player field, or GetField returns null and FieldType throws.
		foreach (string n in "Wing_Left Wing_Right Aileron_Left Aileron_Right Airbrake_Left Airbrake_Right".Split(' '))
		{
			MeshRenderer r = Make<MeshRenderer>(n);
			r.sharedMaterial = Host.Material();
			r.gameObject.AddComponent<AudioSource>();
			r.transform.parent = p.transform;
			// The declared field type is read by reflection. A Transform field gets the child's
			// transform, and any other type gets a new component of that type added to the child.
			System.Type ft = typeof(Player).GetField(n, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).FieldType;
			Host.Set(p, n, ft == typeof(Transform) ? r.transform : r.gameObject.AddComponent(ft));
		}
		// PlaneController is added only after every part field has been filled.
		p.gameObject.AddComponent<PlaneController>();
		return p;
	}

	/// <summary>
	/// Builds a connected pad state with every button released except the seventh button argument,
	/// which is passed as a. Only the left stick's Y and the right trigger are set; the right stick
	/// and the left trigger stay zero.
	/// </summary>
	static GamePadState PadState(float leftY = 0, float rightTrigger = 0, ButtonState a = ButtonState.Released)
	{
		ButtonState u = ButtonState.Released;
		return new GamePadState(true, new GamePadButtons(u, u, u, u, u, u, a, u, u, u), new GamePadDPad(u, u, u, u),
			new GamePadThumbSticks(new GamePadThumbSticks.StickValue(0, leftY), default(GamePadThumbSticks.StickValue)), new GamePadTriggers(0, rightTrigger));
	}

	[Fact]
	public void HeldKeysTurnThePlanesFlapsInBothSchemes()
	{
		InputHandler ih = Rig();
		Player p = Plane();
		Host.Key(KeyCode.W, true); Host.Key(KeyCode.L, true);
		Host.Frames(3);
		// In the default scheme, W gives leftAileronPitch -1 and L gives rightAirbrakeActuation 1.
		// An aileron at -1 shows as 270 degrees local X, which is -90 wrapped into 0..360.
		Assert.Equal(-1f, p.leftAileronPitch);
		Assert.Equal(1f, p.rightAirbrakeActuation);
		Assert.Equal(270f, p.Aileron_Left.localEulerAngles.x, 1);
		// Both keys are released before the scheme switches, so the standard-scheme asserts see
		// only S and A.
		Host.Key(KeyCode.W, false); Host.Key(KeyCode.L, false);
		ih.useStandardControls = true;
		Host.Key(KeyCode.S, true); Host.Key(KeyCode.A, true);
		Host.Frames(3);
		Assert.Equal(1f, p.leftAileronPitch);
		Assert.Equal(1f, p.rightAileronPitch);
		Assert.Equal(1f, p.leftAirbrakeActuation);
		Assert.Equal(0f, p.rightAirbrakeActuation);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ConnectedPadIsFoundAndItsStickAndTriggerReachThePlane()
	{
		// The pad is registered at index 2, not 0, before Rig runs. -1 on the left stick gives
		// leftAileronPitch 1, and a full right trigger gives rightAirbrakeActuation 1.
		Host.Pad(2, PadState(-1f, 1f));
		Rig();
		Player p = Plane();
		Host.Frames(3);
		Assert.True(XboxInputHandler.xboxinputhandler.controllerEnabled);
		Assert.Equal(1f, p.leftAileronPitch);
		Assert.Equal(1f, p.rightAirbrakeActuation);
	}

	[Fact]
	public void PickedHidDeviceAxesAndButtonsReachThePlane()
	{
		// Both prefs are written before Rig, so the HID handler starts enabled with deviceIndex 1.
		// Its inputs then carry the j2 prefix, one above the index.
		PlayerPrefs.SetInt("HIDInputHandler.hidinputhandler.controllerEnabled", 1);
		PlayerPrefs.SetInt("HIDInputHandler.deviceIndex", 1);
		Rig();
		Player p = Plane();
		Host.Axis("j2x4", -0.5f); Host.Key(KeyCode.Joystick2Button4, true);
		Host.Axis("j1x2", 1f);
		Host.Seconds(1);
		Assert.Equal(-0.5f, p.rightAileronPitch);
		Assert.Equal(0f, p.leftAirbrakeActuation);
		Assert.InRange(p.leftWingTuck, 0.99f, 1f);
		// After deviceIndex changes to 4, SetAxesButtonNames is called and the axis is read under
		// j5, again one above the index.
		HIDInputHandler.hidinputhandler.deviceIndex = 4; HIDInputHandler.hidinputhandler.SetAxesButtonNames();
		Host.Frame(); Host.Axis("j5x4", 0.25f);
		Host.Seconds(1);
		Assert.Equal(0.25f, p.rightAileronPitch);
	}

	[Fact]
	public void AiManoeuvreFliesThePlaneUntilNeutral()
	{
		// The standard scheme is used with the AI manoeuvre turnRight and yaw_ 1. The right
		// airbrake deflects even though A is held, while Return still reaches confirm on the
		// shared state.
		Rig(true);
		Player p = Plane();
		AITutorialPlayer ai = Make<AITutorialPlayer>();
		ai.ai_manoeuvre = AITutorialPlayer.AI_Manoeuvre.turnRight;
		ai.playerControlState.yaw_ = 1f;
		Host.Key(KeyCode.A, true); Host.Key(KeyCode.Return, true);
		Host.Frames(3);
		Assert.Equal(0f, p.leftAirbrakeActuation);
		Assert.Equal(1f, p.rightAirbrakeActuation);
		Assert.True(InputHandler.inputhandler.playercontrolstate.confirm);
		// Once the manoeuvre is neutral, only A acts, which in this scheme gives the left
		// airbrake.
		ai.ai_manoeuvre = AITutorialPlayer.AI_Manoeuvre.neutral;
		Host.Frames(2);
		Assert.Equal(1f, p.leftAirbrakeActuation);
		Assert.Equal(0f, p.rightAirbrakeActuation);
	}

	[Fact]
	public void InputDisplayTogglesOnUnpauseWithBackQuoteAndFollowsInputs()
	{
		Scenes.Register();
		Host.LoadLevel("Endless");
		// The HUD stays off with S and O held. BackQuote is pressed while paused, and the display
		// turns on only when paused returns to false.
		GUITexture[] t = Find<InputDisplayHUD>().GetComponentsInChildren<GUITexture>();
		Host.Key(KeyCode.S, true); Host.Key(KeyCode.O, true);
		Host.Frames(2);
		Assert.False(t[0].enabled);
		EventManager.paused = true;
		Host.Key(KeyCode.BackQuote, true);
		EventManager.paused = false;
		Host.Frames(2);
		Assert.True(t[0].enabled);
		Assert.True(t[7].enabled);
		Assert.False(t[1].enabled);
		// With BackQuote still down, a second pause and unpause turns the display off again.
		EventManager.paused = true; EventManager.paused = false;
		Host.Frames(2);
		Assert.False(t[0].enabled);
	}

	[Fact]
	public void SelectionListenerPicksTheHidOfAPressedButtonAndSavesIt()
	{
		Scenes.Register();
		Host.LoadLevel("Menu");
		Animator anim = GameObject.Find("ControllerPick").GetComponent<Animator>();
		// ControllerType -1 means nothing has been picked yet. A button on joystick 2 sets it to 2
		// and saves deviceIndex 1, one below the joystick number.
		anim.SetInteger("ControllerType", -1);
		Host.Key(KeyCode.Joystick2Button3, true);
		Host.Seconds(1);
		Assert.Equal(2, anim.GetInteger("ControllerType"));
		Assert.Equal(1, PlayerPrefs.GetInt("HIDInputHandler.deviceIndex"));
		Assert.Equal(1, PlayerPrefs.GetInt("HIDInputHandler.hidinputhandler.controllerEnabled"));
		Assert.False(Find<ControlSelectionListener>().activated);
		Host.Key(KeyCode.Joystick2Button3, false);
		Application.Quit();
		// After the restart, the saved HID pick gives ControllerType 1, and axis j2x1 at 1 reaches
		// leftAileron in the HID state.
		Host.Reset();
		Scenes.Register();
		Host.LoadLevel("Menu");
		Host.Seconds(0.6f);
		Host.Key(KeyCode.Return, true); Host.Axis("j2x1", 1f);
		Host.Frames(3);
		Assert.Equal(1, GameObject.Find("ControllerPick").GetComponent<Animator>().GetInteger("ControllerType"));
		Assert.Equal(1f, HIDInputHandler.hidinputhandler.playercontrolstate.leftAileron);
	}

	[Fact]
	public void HoldingTheControlsTileThreeSecondsSwitchesTheScheme()
	{
		OptionControl oc = Menu();
		// A 0.2 second press opens the controls menu. A 2 second hold leaves the scheme as it was,
		// and only the 3.2 second hold switches to standard, saves 1 and leaves the current
		// binding at pitch.
		Hold(oc, 0.2f);
		Host.Seconds(1);
		Assert.True(oc.open);
		Hold(oc, 2f);
		Assert.False(InputHandler.inputhandler.useStandardControls);
		Hold(oc, 3.2f);
		Assert.True(InputHandler.inputhandler.useStandardControls);
		Assert.Equal(1, PlayerPrefs.GetInt("inputhandler.useStandardControls"));
		Assert.Equal(P.pitch, oc.currentBindingParameter);
		Assert.Empty(Host.errors);
	}

	/// <summary>
	/// Presses at the tile's centre and moves the mouse in ten equal steps of three frames each; dy
	/// -50 moves 5 pixels per step.
	/// </summary>
	static void Drag(GUITile t, float dy)
	{
		Vector2 at = t.guiTexture.GetScreenRect().center;
		Host.Mouse(at); Host.Frames(2);
		Host.Button(0, true);
		for (int i = 1; i <= 10; i++) { Host.Mouse(at + new Vector2(0, dy * i / 10)); Host.Frames(3); }
		Host.Button(0, false);
		Host.Frames(2);
	}

	/// <summary>
	/// Loads the menu, clicks the controls tile for 0.1 seconds and waits a second: the state most
	/// of the mapping tests start from.
	/// </summary>
	static OptionControl OpenMenu()
	{
		OptionControl oc = Menu();
		Hold(oc, 0.1f);
		Host.Seconds(1);
		return oc;
	}
	/// <summary>
	/// Returns the first loaded object of type T, or null if there is none.
	/// </summary>
	static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	[Fact]
	public void HoldingADeviceTileThreeSecondsResetsItsMapping()
	{
		// The saved Xbox mapping puts leftAileron on a. A 3.2 second hold on the Xbox tile
		// restores leftThumbSouth, deletes the key and leaves controllerEnabled as it was before.
		PlayerPrefs.SetInt("xboxMapping.leftAileron.index", (int)XboxInputHandler.XInput_Index.a);
		OptionControl oc = OpenMenu();
		XboxInputHandler x = XboxInputHandler.xboxinputhandler;
		bool on = x.controllerEnabled;
		Assert.Equal(XboxInputHandler.XInput_Index.a, x.BindingMap[P.leftAileron]);
		Hold(Find<GUITile_XBox>(), 3.2f);
		Assert.Equal(XboxInputHandler.XInput_Index.leftThumbSouth, x.BindingMap[P.leftAileron]);
		Assert.False(PlayerPrefs.HasKey("xboxMapping.leftAileron.index"));
		Assert.Equal(on, x.controllerEnabled);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void DeviceTileClicksSwitchTheControllerAndItsIndicators()
	{
		OptionControl oc = OpenMenu();
		GUITile_HID hid = Find<GUITile_HID>();
		// HID starts disabled while the keyboard tile shows its override texture. One click
		// enables HID, makes it the active controller and saves the flag; a second click drops
		// back to the keyboard.
		Assert.Equal(GUITile.TileState.disabled, hid.tilestate);
		Assert.True(Find<GUITile_Keyboard>().hacks.useOverrideTexture);
		Hold(hid, 0.1f);
		Assert.True(HIDInputHandler.hidinputhandler.controllerEnabled);
		Assert.Equal(InputHandler.Controller.hid, InputHandler.inputhandler.controller);
		Assert.Equal(1, PlayerPrefs.GetInt("HIDInputHandler.hidinputhandler.controllerEnabled"));
		Assert.Equal(GUITile.TileState.normal, hid.tilestate);
		Assert.False(Find<GUITile_Keyboard>().hacks.useOverrideTexture);
		Hold(hid, 0.1f);
		Assert.False(HIDInputHandler.hidinputhandler.controllerEnabled);
		Assert.Equal(InputHandler.Controller.keyboard, InputHandler.inputhandler.controller);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void MappingTestModeCountsDownAndFollowsThePushedControl()
	{
		OptionControl oc = OpenMenu();
		GUITile_MappingTest test = Find<GUITile_MappingTest>();
		Hold(test, 0.1f);
		Assert.True(oc._testMode);
		Host.Seconds(1);
		Assert.InRange(test.hacks.overrideTextureIndex, 8, 12);
		Host.Key(KeyCode.I, true);
		Host.Frames(3);
		Assert.Equal(P.rightAileron_, oc.currentBindingParameter);
		Host.Key(KeyCode.I, false);
		// Test mode is still on about three seconds after the click and off 1.2 seconds later,
		// with the texture index at 30.
		Host.Seconds(2);
		Assert.True(oc._testMode);
		Host.Seconds(1.2f);
		Assert.False(oc._testMode);
		Assert.Equal(30, test.hacks.overrideTextureIndex);
		Assert.Empty(Host.errors);
	}

	/// <summary>
	/// Reads MappingGauge's private _text field by reflection; GetValue throws if t is not a
	/// MappingGauge.
	/// </summary>
	static GUIText Text(GUITile t) { return (GUIText)typeof(MappingGauge).GetField("_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(t); }

	[Fact]
	public void RemapCalibratesAnHidAxisShowsItAndKeepsItAfterRestart()
	{
		// The HID flag is saved before the menu loads. A -50 pixel drag on the mapping label moves
		// the current binding to leftAileron_.
		PlayerPrefs.SetInt("HIDInputHandler.hidinputhandler.controllerEnabled", 1);
		OptionControl oc = OpenMenu();
		Hold(Find<GUITile_HID>(), 0.1f);
		Assert.Equal(InputHandler.Controller.hid, InputHandler.inputhandler.controller);
		Drag(Find<MappingLabel>(), -50);
		Host.Seconds(0.5f);
		Assert.Equal(P.leftAileron_, oc.currentBindingParameter);
		MappingGauge gauge = Find<MappingGauge>();
		// A short click on the gauge starts remapping. Pushing j1x3 to 0.8 makes the gauge ask for
		// neutral, and only returning the axis to 0 ends the remap, showing joyAxis3 + on both the
		// gauge and the layout label.
		Hold(gauge, 0.05f);
		Assert.True(ControlRemapper.controlremapper.isRemapping);
		Host.Frames(5);
		Host.Axis("j1x3", 0.8f);
		Host.Frames(5);
		Assert.Equal("Move axis to neutral", Text(gauge).text);
		Host.Axis("j1x3", 0f);
		Host.Frames(5);
		Assert.False(ControlRemapper.controlremapper.isRemapping);
		Assert.Equal("joyAxis3 +", Text(gauge).text);
		Assert.Equal("joyAxis3 +", GameObject.Find("leftAileron_").GetComponent<TextMesh>().text);
		Assert.Empty(Host.errors);
		// After the restart, j1x3 at 0.8 gives leftAileron_ 1 and leftAileronPitch -1, so both the
		// binding and its sign were kept.
		Application.Quit();
		Host.Reset();
		Menu();
		Host.Axis("j1x3", 0.8f);
		Host.Frames(3);
		Assert.Equal(1f, InputHandler.inputhandler.playercontrolstate.leftAileron_);
		Assert.Equal(-1f, Player.player.leftAileronPitch);
	}

	[Fact]
	public void TwoThumbDragsSetAirbrakesAndAileronsOnceTouchIsLoaded()
	{
		Menu();
		// Finger 3 starts at x 300, and finger 4 starts 380 pixels from the right edge.
		float right = Screen.width - 380;
		Host.Touches(new Touch { fingerId = 3, position = new Vector2(300, 360), phase = TouchPhase.Began }, new Touch { fingerId = 4, position = new Vector2(right, 360), phase = TouchPhase.Began });
		Host.Frame();
		// 48 pixels of travel gives a value of 1. On the left, dx -24 gives airbrake 0.5 and dy
		// -48 gives pitch 1; on the right, dx +48 gives airbrake 1 and dy +24 gives pitch -0.5.
		Host.Touches(new Touch { fingerId = 3, position = new Vector2(276, 312), phase = TouchPhase.Moved }, new Touch { fingerId = 4, position = new Vector2(right + 48, 384), phase = TouchPhase.Moved });
		Host.Frames(3);
		Player p = Player.player;
		Assert.Equal(0.5f, p.leftAirbrakeActuation, 3);
		Assert.Equal(1f, p.leftAileronPitch, 3);
		Assert.Equal(1f, p.rightAirbrakeActuation, 3);
		Assert.Equal(-0.5f, p.rightAileronPitch, 3);
		// Ending only finger 3 zeroes the left pitch and keeps the right airbrake.
		Host.Touches(new Touch { fingerId = 3, position = new Vector2(276, 312), phase = TouchPhase.Ended });
		Host.Frames(2);
		Assert.Equal(0f, p.leftAileronPitch);
		Assert.Equal(1f, p.rightAirbrakeActuation, 3);
	}

	[Fact]
	public void LayoutDisplayShowsEveryBindingWhenAControlsTextHasNoBackdrop()
	{
		OptionControl oc = Menu();
		// The first entry's spriteRenderer is cleared and the entry written back with SetValue,
		// which is needed if the entries are structs. Opening the menu must still fill the
		// rightAileron text from the keyboard binding.
		System.Array entries = (System.Array)ComponentTests.Field(Find<ControlLayoutDisplay>(), "textmeshcontroldisplays");
		object first = entries.GetValue(0);
		Host.Set(first, "spriteRenderer", null);
		entries.SetValue(first, 0);
		Hold(oc, 0.1f);
		Host.Seconds(1);
		Assert.Equal(KeyInputHandler.keyinputhandler.BindingMap[P.rightAileron].ToString(), GameObject.Find("rightAileron").GetComponent<TextMesh>().text);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void XboxTileClickTogglesThePadAndDragTogglesRumbleThatReachesThePad()
	{
		// The pad at index 0 is the one that the PlayerIndex.One motor reads below.
		Host.Pad(0, PadState());
		OptionControl oc = OpenMenu();
		GUITile_XBox tile = Find<GUITile_XBox>();
		XboxInputHandler x = XboxInputHandler.xboxinputhandler;
		// A disabled ChaseCamera is added, with a particle system as its skyParticles, so that
		// setting its rumble to 0.5 can be checked on the pad's left motor.
		Add<ParticleSystem>().gameObject.AddComponent<ChaseCamera>().enabled = false;
		Host.Set(Find<ChaseCamera>(), "skyParticles", Find<ParticleSystem>());
		Host.Frame();
		ChaseCamera.chasecamera.rumble = 0.5f;
		Host.Frames(2);
		Assert.Equal(0.5f, GamePad.LeftMotor(PlayerIndex.One));
		Hold(tile, 0.1f);
		Assert.Equal(InputHandler.Controller.xbox, InputHandler.inputhandler.controller);
		MultiTexture icon = GameObject.Find("XBoxMappingIcon").GetComponent<MultiTexture>();
		// With Xbox active, both the icon texture and the pad sprite are the frames indexed by the
		// bound XInput_Index, and the plain label for the binding is hidden.
		Assert.Same(icon.frames[(int)x.BindingMap[oc.currentBindingParameter]], icon.guiTexture.texture);
		SpriteRenderer padIcon = GameObject.Find(oc.currentBindingParameter + "PadIcon").GetComponent<SpriteRenderer>();
		Assert.True(padIcon.enabled);
		Assert.False(GameObject.Find(oc.currentBindingParameter.ToString()).renderer.enabled);
		Assert.Same(((Sprite[])typeof(MultiSprite).GetField("sprites", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(padIcon.GetComponent<MultiSprite>()))[(int)x.BindingMap[oc.currentBindingParameter]], padIcon.sprite);
		Camera effigy = Effigy_Camera.effigy_camera.camera; // the mapping preview follows the picked control's view
		Assert.Same(GameObject.Find("MappingPreview").guiTexture.texture, effigy.targetTexture);
		Assert.Equal(0f, (oc.tempGoalPos - effigy.transform.position).magnitude, 2);
		// Two more clicks disable and then re-enable the pad, saving 0 while it is disabled.
		Hold(tile, 0.1f);
		Assert.False(x.controllerEnabled);
		Assert.Equal(0, PlayerPrefs.GetInt("XboxInputHandler.xboxinputhandler.controllerEnabled"));
		Hold(tile, 0.1f);
		Assert.True(x.controllerEnabled);
		// A -40 drag turns vibration off and silences the motor; a +40 drag turns it back on, and
		// the motor shows 0.5 again.
		Drag(tile, -40);
		Assert.False(x.vibration);
		Assert.Equal(0, PlayerPrefs.GetInt("XboxInputHandler.xboxinputhandler.vibration"));
		Assert.Equal(0f, GamePad.LeftMotor(PlayerIndex.One));
		Drag(tile, 40);
		Assert.True(x.vibration);
		Assert.Equal(0.5f, GamePad.LeftMotor(PlayerIndex.One));
		Assert.Empty(Host.errors);
	}
}
