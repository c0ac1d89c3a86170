using UnityEngine;
using XInputDotNetPure;
using Xunit;

public class ControlsTests : EngineTest
{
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
		foreach (string n in new[] { "Wing_Left", "Wing_Right", "Aileron_Left", "Aileron_Right", "Airbrake_Left", "Airbrake_Right" })
		{
			MeshRenderer r = Make<MeshRenderer>(n);
			r.sharedMaterial = Host.Material();
			Transform t = r.transform;
			t.parent = p.transform;
			Host.Set(p, n, t);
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
		for (int i = 0; i < 8; i++) Host.Set(hud, "_guitexture_" + names[i], t[i] = Make<GUITexture>());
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
}
