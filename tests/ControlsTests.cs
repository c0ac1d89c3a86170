using UnityEngine;
using XInputDotNetPure;
using Xunit;
using P = InputHandler.PlayerControlParameter;

public class ControlsTests : EngineTest
{
	static T Add<T>(GameObject go, params object[] f) where T : Component
	{
		T c = go.AddComponent<T>();
		for (int i = 0; i < f.Length; i += 2) Host.Set(c, (string)f[i], f[i + 1]);
		return c;
	}
	static T Add<T>(params object[] f) where T : Component { return Add<T>(new GameObject(typeof(T).Name), f); }
	static Texture[] Texs(int n) { Texture[] a = new Texture[n]; for (int i = 0; i < n; i++) a[i] = Host.Texture(8, 8); return a; }
	static GUITexture Pic(Rect r = default(Rect))
	{
		GUITexture g = Add<GUITexture>();
		g.transform.localScale = Vector3.zero;
		g.pixelInset = r;
		g.texture = Host.Texture(8, 8);
		return g;
	}
	static T Tile<T>(Transform parent, float y, params object[] f) where T : GUITile
	{
		GUITexture g = Pic(new Rect(760, 20 + y, 120, 60));
		g.transform.parent = parent;
		T t = Add<T>(g.gameObject, f);
		Host.Set(t, "textures", Texs(3));
		t.hacks.overrideTexture = new Texture[0];
		t.hacks.layoutOffset = new Vector2(0, y);
		return t;
	}

	// the Menu's controls parent: GUIMain, cursor, help popup, OptionControl with its device tiles and mapping HUD
	static OptionControl Menu()
	{
		Host.AddScene("Menu", () =>
		{
			Add<EventManager>(); Rig(); Add<ControlRemapper>(); Plane();
			GUIMain m = Add<GUIMain>("GUISounds", new AudioClip[7], "SoundLevels", new float[7], "quitmessage", Add<GUIText>(),
				"vignette", Pic(), "blackScreen", Pic(), "progressRingTextures", Texs(8));
			m.gameObject.AddComponent<AudioSource>();
			Add<GUICursor>("rectTransform", Add<RectTransform>(), "cursorImage", Add<UnityEngine.UI.Image>());
			Add<HelpPopup>(Pic().gameObject, "guitext", Add<GUIText>(), "languages", new[] { new HelpPopup.Language { popups = new HelpPopup.Popup[0] } });
			OptionControl.BindCameraCoordinates[] bcc = new OptionControl.BindCameraCoordinates[26];
			for (int i = 0; i < 26; i++) bcc[i] = new OptionControl.BindCameraCoordinates { playerControlParameter = (P)i, HighlightRenderers = new Renderer[0] };
			GUITexture icon = Pic();
			OptionControl oc = Tile<OptionControl>(new GameObject("GUITiles").transform, 0, "_XBoxMappingIcon", icon, "_XBoxMappingIconTexture", Add<MultiTexture>(icon.gameObject, "frames", Texs(25)), "_bindCameraCoordinates", bcc);
			Transform t = oc.transform;
			GUITexture frame = Pic();
			frame.gameObject.AddComponent<MultiTexture>().frames = Texs(20);
			MappingLabel label = Tile<MappingLabel>(t, 60, "_text", Add<GUIText>(), "leftGrip", Pic(), "rightGrip", Pic());
			MappingGauge gauge = Tile<MappingGauge>(t, 120, "_text", Add<GUIText>(), "_frame", frame, "_indicator", Pic(), "_timeoutTexture", Pic());
			label.noAutoShow = gauge.noAutoShow = true;
			Host.Set(oc, "_controlhud", Add<ControlHUD>("_mappingLabelTile", label, "_mappingLabel", label, "_mappingGaugeTile", gauge, "_mappingGauge", gauge, "_mappingPreviewRenderTexture", Pic()));
			Host.Set(oc, "_guitile_keyboard", Tile<GUITile_Keyboard>(t, 180));
			Host.Set(oc, "_guitile_xbox", Tile<GUITile_XBox>(t, 240));
			Host.Set(oc, "_guitile_hid", Tile<GUITile_HID>(t, 300));
			Tile<GUITile_MappingTest>(t, 360);
			System.Type ty = typeof(ControlLayoutDisplay).GetNestedType("TextMeshControlDisplay", System.Reflection.BindingFlags.NonPublic);
			object d = System.Activator.CreateInstance(ty);
			TextMesh tm = Add<TextMesh>();
			tm.gameObject.AddComponent<MeshRenderer>();
			ty.GetField("playerControlParameter").SetValue(d, P.leftAileron_);
			ty.GetField("textmesh").SetValue(d, tm);
			ty.GetField("spriteRenderer").SetValue(d, Add<SpriteRenderer>());
			System.Array a = System.Array.CreateInstance(ty, 1);
			a.SetValue(d, 0);
			Add<ControlLayoutDisplay>("textmeshcontroldisplays", a);
		});
		Host.LoadLevel("Menu");
		Host.Seconds(1.5f);
		return OptionControl.optioncontrol;
	}

	// the mouse over a tile, the button held for some seconds
	static void Hold(GUITile t, float seconds)
	{
		Host.Mouse(t.guiTexture.GetScreenRect().center);
		Host.Frames(2);
		Host.Button(0, true);
		Host.Seconds(seconds);
		Host.Button(0, false);
		Host.Frames(2);
	}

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
		foreach (string n in "Wing_Left Wing_Right Aileron_Left Aileron_Right Airbrake_Left Airbrake_Right".Split(' '))
		{
			MeshRenderer r = Make<MeshRenderer>(n);
			r.sharedMaterial = Host.Material();
			r.gameObject.AddComponent<AudioSource>();
			r.transform.parent = p.transform;
			System.Type ft = typeof(Player).GetField(n, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).FieldType;
			Host.Set(p, n, ft == typeof(Transform) ? r.transform : r.gameObject.AddComponent(ft));
		}
		p.gameObject.AddComponent<PlaneController>();
		return p;
	}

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
		Assert.Equal(-1f, p.leftAileronPitch);
		Assert.Equal(1f, p.rightAirbrakeActuation);
		Assert.Equal(270f, p.Aileron_Left.localEulerAngles.x, 1);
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
	}

	[Fact]
	public void AiManoeuvreFliesThePlaneUntilNeutral()
	{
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
		ai.ai_manoeuvre = AITutorialPlayer.AI_Manoeuvre.neutral;
		Host.Frames(2);
		Assert.Equal(1f, p.leftAirbrakeActuation);
		Assert.Equal(0f, p.rightAirbrakeActuation);
	}

	[Fact]
	public void InputDisplayTogglesOnUnpauseWithBackQuoteAndFollowsInputs()
	{
		Rig();
		GUITexture[] t = new GUITexture[8];
		InputDisplayHUD hud = Make<InputDisplayHUD>();
		string[] names = { "leftAileron", "rightAileron", "leftAileron_", "rightAileron_", "leftAirbrake", "rightAirbrake", "leftWingTuck", "rightWingTuck" };
		for (int i = 0; i < 8; i++) Host.Set(hud, "_guitexture_" + names[i], t[i] = Pic());
		hud.enabled = false; hud.enabled = true;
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
		EventManager.paused = true; EventManager.paused = false;
		Host.Frames(2);
		Assert.False(t[0].enabled);
	}

	[Fact]
	public void SelectionListenerPicksTheHidOfAPressedButtonAndSavesIt()
	{
		Rig();
		Animator anim = Make<Animator>();
		ControlSelectionListener csl = Make<ControlSelectionListener>();
		Host.Set(csl, "targetAnimator", anim);
		anim.SetInteger("ControllerType", -1);
		Host.Frames(2);
		csl.activated = true;
		Host.Key(KeyCode.Joystick2Button3, true);
		Host.Seconds(1);
		Assert.Equal(2, anim.GetInteger("ControllerType"));
		Assert.Equal(1, PlayerPrefs.GetInt("HIDInputHandler.deviceIndex"));
		Assert.Equal(1, PlayerPrefs.GetInt("HIDInputHandler.hidinputhandler.controllerEnabled"));
		Assert.False(csl.activated);
	}

	[Fact]
	public void HoldingTheControlsTileThreeSecondsSwitchesTheScheme()
	{
		OptionControl oc = Menu();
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

	static void Drag(GUITile t, float dy)
	{
		Vector2 at = t.guiTexture.GetScreenRect().center;
		Host.Mouse(at); Host.Frames(2);
		Host.Button(0, true);
		for (int i = 1; i <= 10; i++) { Host.Mouse(at + new Vector2(0, dy * i / 10)); Host.Frames(3); }
		Host.Button(0, false);
		Host.Frames(2);
	}

	static OptionControl OpenMenu()
	{
		OptionControl oc = Menu();
		Hold(oc, 0.1f);
		Host.Seconds(1);
		return oc;
	}
	static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	[Fact]
	public void HoldingADeviceTileThreeSecondsResetsItsMapping()
	{
		PlayerPrefs.SetInt("xboxMapping.leftAileron.index", (int)XboxInputHandler.XInput_Index.a);
		OptionControl oc = OpenMenu();
		XboxInputHandler x = XboxInputHandler.xboxinputhandler;
		Assert.Equal(XboxInputHandler.XInput_Index.a, x.BindingMap[P.leftAileron]);
		Hold(Find<GUITile_XBox>(), 3.2f);
		Assert.Equal(XboxInputHandler.XInput_Index.leftThumbSouth, x.BindingMap[P.leftAileron]);
		Assert.False(PlayerPrefs.HasKey("xboxMapping.leftAileron.index"));
		Assert.False(x.controllerEnabled);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void DeviceTileClicksSwitchTheControllerAndItsIndicators()
	{
		OptionControl oc = OpenMenu();
		GUITile_HID hid = Find<GUITile_HID>();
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
		Host.Seconds(2);
		Assert.True(oc._testMode);
		Host.Seconds(1.2f);
		Assert.False(oc._testMode);
		Assert.Equal(30, test.hacks.overrideTextureIndex);
		Assert.Empty(Host.errors);
	}

	static GUIText Text(GUITile t) { return (GUIText)typeof(MappingGauge).GetField("_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(t); }

	[Fact]
	public void RemapCalibratesAnHidAxisShowsItAndKeepsItAfterRestart()
	{
		PlayerPrefs.SetInt("HIDInputHandler.hidinputhandler.controllerEnabled", 1);
		OptionControl oc = OpenMenu();
		Hold(Find<GUITile_HID>(), 0.1f);
		Assert.Equal(InputHandler.Controller.hid, InputHandler.inputhandler.controller);
		Drag(Find<MappingLabel>(), -50);
		Host.Seconds(0.5f);
		Assert.Equal(P.leftAileron_, oc.currentBindingParameter);
		MappingGauge gauge = Find<MappingGauge>();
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
		Assert.Equal("joyAxis3 +", Find<TextMesh>().text);
		Assert.Empty(Host.errors);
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
		Host.Touches(new Touch { fingerId = 3, position = new Vector2(300, 360), phase = TouchPhase.Began }, new Touch { fingerId = 4, position = new Vector2(1350, 360), phase = TouchPhase.Began });
		Host.Frame();
		Host.Touches(new Touch { fingerId = 3, position = new Vector2(276, 312), phase = TouchPhase.Moved }, new Touch { fingerId = 4, position = new Vector2(1398, 384), phase = TouchPhase.Moved });
		Host.Frames(3);
		Player p = Player.player;
		Assert.Equal(0.5f, p.leftAirbrakeActuation, 3);
		Assert.Equal(1f, p.leftAileronPitch, 3);
		Assert.Equal(1f, p.rightAirbrakeActuation, 3);
		Assert.Equal(-0.5f, p.rightAileronPitch, 3);
		Host.Touches(new Touch { fingerId = 3, position = new Vector2(276, 312), phase = TouchPhase.Ended });
		Host.Frames(2);
		Assert.Equal(0f, p.leftAileronPitch);
		Assert.Equal(1f, p.rightAirbrakeActuation, 3);
	}

	[Fact]
	public void XboxTileClickTogglesThePadAndDragTogglesRumbleThatReachesThePad()
	{
		Host.Pad(0, PadState());
		OptionControl oc = OpenMenu();
		GUITile_XBox tile = Find<GUITile_XBox>();
		XboxInputHandler x = XboxInputHandler.xboxinputhandler;
		Add<ParticleSystem>().gameObject.AddComponent<ChaseCamera>().enabled = false;
		Host.Set(Find<ChaseCamera>(), "skyParticles", Find<ParticleSystem>());
		Host.Frame();
		ChaseCamera.chasecamera.rumble = 0.5f;
		Host.Frames(2);
		Assert.Equal(0.5f, GamePad.LeftMotor(PlayerIndex.One));
		Hold(tile, 0.1f);
		Assert.Equal(InputHandler.Controller.xbox, InputHandler.inputhandler.controller);
		Hold(tile, 0.1f);
		Assert.False(x.controllerEnabled);
		Assert.Equal(0, PlayerPrefs.GetInt("XboxInputHandler.xboxinputhandler.controllerEnabled"));
		Hold(tile, 0.1f);
		Assert.True(x.controllerEnabled);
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
