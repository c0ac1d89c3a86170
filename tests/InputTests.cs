/*
 * Builds a bare controls screen by hand and runs a key remap on it the way a click on the mapping
 * gauge would, with keys and time driven through Host. The screen holds the input handlers, an
 * event manager, GUIMain with its vignette, black screen and quit text, a ControlRemapper, and the
 * OptionControl tile with its HID, Xbox and keyboard tiles and a mapping gauge. After Host.Reset,
 * Handlers() alone rebuilds the input side, so the restart check sees only what the handlers
 * themselves restore. The tests check that a remapped key survives a restart, and that a remap
 * with no input times out without changing or saving anything.
 */
using UnityEngine;
using Xunit;

public class InputTests : EngineTest
{
	internal static void Handlers()
	{
		GameObject go = new GameObject("Input");
		go.AddComponent<InputHandler>(); go.AddComponent<TouchInputHandler>(); go.AddComponent<HIDInputHandler>();
		go.AddComponent<XboxInputHandler>(); go.AddComponent<KeyInputHandler>();
	}

	/// <summary>
	/// Each tile gets its GUITexture before T is added, so the texture is already on the object
	/// when the tile component wakes. Its private textures list is then filled with one 1x1 texture
	/// through Host.Set.
	/// </summary>
	internal static T Tile<T>(string name) where T : GUITile
	{
		GameObject go = new GameObject(name);
		go.AddComponent<GUITexture>();
		T tile = go.AddComponent<T>();
		Host.Set(tile, "textures", new[] { Host.Texture(1, 1) });
		return tile;
	}

	static GUITexture Tex(string name) { return new GameObject(name).AddComponent<GUITexture>(); }

	internal static void ControlsScreen()
	{
		OptionControl.showControlGUI = false; // a static: not shown since the last test's restart
		Handlers();
		new GameObject("Events").AddComponent<EventManager>();
		GUIMain main = new GameObject("GUI").AddComponent<GUIMain>();
		main.gameObject.AddComponent<AudioSource>();
		Host.Set(main, "vignette", Tex("vignette"));
		Host.Set(main, "blackScreen", Tex("black"));
		Host.Set(main, "quitmessage", new GameObject("quit").AddComponent<GUIText>());
		new GameObject("Remapper").AddComponent<ControlRemapper>();
		OptionControl option = Tile<OptionControl>("Controls");
		GUITexture icon = Tex("icon");
		MultiTexture multi = icon.gameObject.AddComponent<MultiTexture>();
		Host.Set(multi, "frames", new[] { Host.Texture(1, 1) });
		Host.Set(option, "_XBoxMappingIconTexture", multi);
		Host.Set(option, "_guitile_hid", Tile<GUITile_HID>("HID"));
		Host.Set(option, "_guitile_xbox", Tile<GUITile_XBox>("XBox"));
		Host.Set(option, "_guitile_keyboard", Tile<GUITile_Keyboard>("Keyboard"));
		MappingGauge gauge = Tile<MappingGauge>("Gauge");
		Host.Set(gauge, "_text", new GameObject("t").AddComponent<GUIText>());
		Host.Set(gauge, "_frame", Tex("frame"));
		Host.Set(gauge, "_indicator", Tex("indicator"));
		Host.Set(gauge, "_timeoutTexture", Tex("timeout"));
	}

	// as MappingGauge does when clicked, with the parameter ControlHUD's label shows
	static ControlRemapper StartRemap(InputHandler.PlayerControlParameter parameter)
	{
		ControlsScreen();
		// One frame runs before the static instances OptionControl.optioncontrol and
		// ControlRemapper.controlremapper are used.
		Host.Frame();
		// The parameter is set before ToggleRemap, so the remap starts with it already chosen.
		OptionControl.optioncontrol.currentBindingParameter = parameter;
		ControlRemapper.controlremapper.ToggleRemap();
		return ControlRemapper.controlremapper;
	}

	[Fact]
	public void KeyboardRemapBindsTheNextKeyAndKeepsItAfterARestart()
	{
		// Return is already held when the remap starts, and the asserts below require that this
		// held key is not taken as the new binding (_remapKeyPressed stays false) until it is
		// released and J is pressed.
		Host.Key(KeyCode.Return, true);
		ControlRemapper remapper = StartRemap(InputHandler.PlayerControlParameter.pitch);
		Host.Frames(3);
		Assert.False(remapper._remapKeyPressed);
		Host.Key(KeyCode.Return, false);
		Host.Frames(3);
		Host.Key(KeyCode.J, true);
		Host.Frames(2);
		Assert.True(remapper._remapKeyPressed);
		Host.Key(KeyCode.J, false);
		Host.Frames(2);
		// Releasing J ends the remap and leaves pitch bound to J.
		Assert.False(remapper.isRemapping);
		Assert.Equal(KeyInputHandler.KInput_Index.J, KeyInputHandler.keyinputhandler.BindingMap[InputHandler.PlayerControlParameter.pitch]);
		Assert.True(Host.errors.Count == 0, string.Join("\n", Host.errors));
		// Quit and reset stand for a restart, and only the handlers are rebuilt. With
		// useStandardControls on, holding J must still drive pitch to 1, so the binding has to
		// survive the reset.
		Application.Quit();
		Host.Reset();
		Handlers();
		Host.Frame();
		InputHandler.inputhandler.useStandardControls = true;
		Host.Key(KeyCode.J, true);
		Host.Frames(2);
		Assert.Equal(1f, InputHandler.inputhandler.playercontrolstate.pitch);
	}

	[Fact]
	public void RemapWithNoInputTimesOutAtThreeSecondsAndKeepsTheBinding()
	{
		ControlRemapper remapper = StartRemap(InputHandler.PlayerControlParameter.brake);
		// After 2.9 s with no input, the remap is still running and its timeout reads between 2.7
		// and 3. Another 0.2 s (3.1 s in all) must end it.
		Host.Seconds(2.9f);
		Assert.True(remapper.isRemapping);
		Assert.InRange(remapper._remapTimeout, 2.7f, 3f);
		Host.Seconds(0.2f);
		Assert.False(remapper.isRemapping);
		// The timed-out remap leaves brake on Space and writes no keyMapping.brake.index
		// preference.
		Assert.Equal(KeyInputHandler.KInput_Index.Space, KeyInputHandler.keyinputhandler.BindingMap[InputHandler.PlayerControlParameter.brake]);
		Assert.False(PlayerPrefs.HasKey("keyMapping.brake.index"));
	}
}
