/*
 * Builds options tiles under a parent tile, opens the parent and drives the tiles the way GUIMain
 * does. Each test then checks the engine setting the option controls: screen size, quality
 * settings, camera effects or audio. Most tests check twice, once right away and once after a
 * restart that quits, resets the world and builds the tiles again, so a choice must reach
 * PlayerPrefs and be applied on load. Some tests instead load the Menu or Endless scene and open a
 * parent by holding it. The field first lets a test put sibling tiles in place before the tile
 * under test, in every Open.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Options tiles under a cockpit parent, driven the way GUIMain hands on press, drag, release and cancel.
public class OptionsTests : EngineTest
{
	/// <summary>
	/// Each Open replaces these with the newest GUIMain, parent tile and main camera.
	/// </summary>
	GUIMain gm;
	GUITile parent;
	Camera cam;
	/// <summary>
	/// Open runs this after the parent exists and before the tested tile is made. Because it is a
	/// field, it runs again in the rebuild after a restart, so the same siblings come back.
	/// </summary>
	Action first;

	/// <summary>
	/// The UI scale is fixed at 1 and the GUI flag turned off, so tile sizes and input behave the
	/// same in every test.
	/// </summary>
	public OptionsTests() { GUIMain._UIScale = GUIMain._DesiredUIScale = 1f; GUIMain._guiEnabled = false; }

	T Tile<T>(GUITile under) where T : GUITile
	{
		T t = Make<T>();
		t.gameObject.AddComponent<GUITexture>().pixelInset = new Rect(0, 0, 64, 64);
		t.gameObject.AddComponent<GUIText>();
		if (under) t.transform.parent = under.transform;
		Host.Set(t, "textures", new[] { Host.Texture(64, 64) });
		t.hacks.overrideTexture = new Texture[0];
		return t;
	}

	// Restart: quit (prefs saved), fresh world and process statics, build again, open the parent.
	T Open<T>(Action<T> setup = null, bool restart = false) where T : GUITile { return Open<T, GUITile>(setup, restart); }
	T Open<T, P>(Action<T> setup, bool restart) where T : GUITile where P : GUITile
	{
		// The order matters: Quit comes before Reset, and the desired UI scale is set back to 1
		// after the reset, as in the constructor.
		if (restart) { Application.Quit(); Host.Reset(); GUIMain._DesiredUIScale = 1f; }
		gm = Make<GUIMain>();
		gm.enabled = false;
		gm.gameObject.AddComponent<AudioSource>();
		// Seven empty sound slots and levels give GUIMain its sound tables without any real clips.
		Host.Set(gm, "GUISounds", new AudioClip[7]);
		Host.Set(gm, "SoundLevels", new float[7]);
		Host.Set(gm, "progressRingTextures", new[] { Host.Texture(1, 1) });
		Host.Set(gm, "vignette", Make<GUITexture>());
		Host.Set(gm, "blackScreen", Make<GUITexture>());
		// The main camera carries every image effect the graphics options switch, so their enabled
		// flags can be checked.
		cam = new GameObject("cam", typeof(Camera), typeof(AmbientObscurance), typeof(SunShafts), typeof(FastBloom), typeof(Bloom)).GetComponent<Camera>();
		cam.gameObject.tag = "MainCamera";
		parent = Tile<P>(null);
		if (first != null) first();
		T t = Tile<T>(parent);
		if (setup != null) setup(t);
		// One frame lets the components wake before the parent is shown. The 30 frames after
		// showing and after the click let the transitions finish.
		Host.Frame();
		parent.ShowGUI();
		Host.Frames(30);
		// The click opens the parent so that its child tiles become active.
		parent.OnClick(Vector2.zero);
		Host.Frames(30);
		return t;
	}

	// GUIMain: press, drags of y pixels each, release over the tile (a click when nothing was dragged).
	static void Press(GUITile t, params float[] ys)
	{
		t.OnPress();
		// Each drag moves y pixels, given as both vectors. A press followed by a release with no
		// drags counts as a click.
		foreach (float y in ys) t.OnDrag(new Vector3(0, y, 0), new Vector3(0, y, 0), 0);
		t.OnReleaseOver(Vector2.zero);
		t.OnRelease();
	}

	static void Hide() { GUITile.CloseOldTopLevelParent(); }

	[Fact]
	public void ResolutionStepsAndClickAppliesWithFpsShownWhileOpenAndTheScreenStaysAfterRestart()
	{
		GUIText fps = null;
		Action<OptionResolution> setup = r =>
		{
			GUITexture frame = Make<GUITexture>();
			Host.Set(frame.gameObject.AddComponent<MultiTexture>(), "frames", new[] { Host.Texture(1, 1), Host.Texture(1, 1) });
			Host.Set(r, "_GUIframe", frame);
			Host.Set(r, "_fpsCounter", fps = Make<GUIText>());
			Host.Set(r, "resolutioncontroller", Make<ResolutionController>());
		};
		OptionResolution t = Open(setup);
		Assert.True(Host.errors.Count == 0, string.Join("\n", Host.errors));
		Assert.True(fps.enabled);
		Assert.EndsWith(" fps", fps.text);
		// A drag of -25 steps the shown resolution to 800 x 600 but leaves the screen alone; the
		// click that follows applies it.
		Press(t, -25f);
		Assert.Equal("800 x 600", t.guiText.text);
		Assert.Equal(1920, Screen.width);
		Press(t);
		Assert.Equal(new[] { 800, 600 }, new[] { Screen.width, Screen.height });
		Hide();
		// Closing the parent and waiting 30 frames hides the fps counter again.
		Host.Frames(30);
		Assert.False(fps.enabled);
		// After the restart both the screen and the label are 800 x 600.
		t = Open(setup, true);
		Assert.Equal(new[] { 800, 600 }, new[] { Screen.width, Screen.height });
		Assert.Equal("800 x 600", t.guiText.text);
	}

	[Fact]
	public void AtTheFirstStartOpeningAndClosingOpticsLeavesTheScreenAndTheUIScaleComesBackAfterRestart()
	{
		Scenes.Register(); Host.LoadLevel("Menu");
		Host.Seconds(1.5f);
		// Clicking this point opens the parent and, after the drags, clicking it again closes it.
		Host.Click(new Vector2(520, 50));
		Host.Seconds(1f);
		// Twenty drags of 25 pixels raise the scale twenty steps of 0.01, from 1 to 1.2; three
		// such drags give 1.03 in the UI-scale test.
		Press(GameObject.Find("UIScale").GetComponent<OptionUIScale>(), Enumerable.Repeat(25f, 20).ToArray());
		Host.Click(new Vector2(520, 50));
		Host.Seconds(1f);
		Assert.Null(GUIMain.guimain.currentOpenedParent);
		// Closing leaves no parent open and the screen still at 1920 x 1080.
		Assert.Equal(new[] { 1920, 1080 }, new[] { Screen.width, Screen.height });
		Application.Quit(); Host.Reset();
		Scenes.Register(); Host.LoadLevel("Menu");
		Host.Seconds(1.5f);
		Assert.Equal(1.2f, GUIMain.UIScale, 3);
	}

	[Fact]
	public void DisplayModeClickAppliesAndSavedModeReturnsAtFirstLoad()
	{
		// The flag is a private static read through reflection. Clearing it before each open sends
		// the option down its first-load path again.
		FieldInfo session = typeof(OptionFullscreen).GetField("_sessionFullscreenModeSet", BindingFlags.NonPublic | BindingFlags.Static);
		session.SetValue(null, false);
		Action<OptionFullscreen> setup = f => Host.Set(f, "_controller", Make<ResolutionController>());
		OptionFullscreen t = Open(setup);
		Assert.Equal(new[] { 1920, 1080 }, new[] { Screen.width, Screen.height });
		// One upward drag selects the mode and the click applies it, which leaves the screen
		// fullscreen.
		Press(t, 25f);
		Press(t);
		Assert.True(Screen.fullScreen);
		session.SetValue(null, false);
		Open(setup, true);
		Assert.True(Screen.fullScreen);
	}

	[Fact]
	public void VSyncHidingAppliesAndSavedModeIsInForceAfterRestart()
	{
		Open<OptionVSync>();
		Assert.Equal(0, QualitySettings.vSyncCount);
		Press(GUIMain.guimain.currentOpenedParent.GetComponentInChildren<OptionVSync>(), 25f, 25f);
		Hide();
		// Two drags up pick the mode, but vSyncCount becomes 2 only once the parent is hidden.
		Assert.Equal(2, QualitySettings.vSyncCount);
		Open<OptionVSync>(null, true);
		Assert.Equal(2, QualitySettings.vSyncCount);
	}

	[Fact]
	public void AntiAliasingClickAppliesAndSavedLevelIsInForceAfterRestart()
	{
		OptionAntiAliasing t = Open<OptionAntiAliasing>();
		// Antialiasing starts at 8; one step down sets 4 at once.
		Assert.Equal(8, QualitySettings.antiAliasing);
		Press(t, -25f);
		Assert.Equal(4, QualitySettings.antiAliasing);
		Open<OptionAntiAliasing>(null, true);
		Assert.Equal(4, QualitySettings.antiAliasing);
	}

	[Fact]
	public void ShadowsSetQualityLevelAndKeepAntiAliasingAndVSync()
	{
		// An antialiasing tile is made beside the shadows tile so the test can see that a new
		// quality level keeps antialiasing at 8 and vSync at 0.
		first = () => Tile<OptionAntiAliasing>(parent);
		OptionShadows t = Open<OptionShadows>();
		// The quality level starts at 3 and one step down gives 2.
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Press(t, -25f);
		Assert.Equal(new[] { 2, 8, 0 }, new[] { QualitySettings.GetQualityLevel(), QualitySettings.antiAliasing, QualitySettings.vSyncCount });
		Open<OptionShadows>(null, true);
		Assert.Equal(new[] { 2, 8, 0 }, new[] { QualitySettings.GetQualityLevel(), QualitySettings.antiAliasing, QualitySettings.vSyncCount });
	}

	[Fact]
	public void SSAOClickTurnsTheCameraEffectOffAndItStaysOff()
	{
		OptionSSAO t = Open<OptionSSAO>();
		Assert.True(cam.GetComponent<AmbientObscurance>().enabled);
		Press(t);
		// A click turns AmbientObscurance off, and it is still off after the restart.
		Assert.False(cam.GetComponent<AmbientObscurance>().enabled);
		Open<OptionSSAO>(null, true);
		Assert.False(cam.GetComponent<AmbientObscurance>().enabled);
	}

	[Fact]
	public void SunShaftsDragDownTurnsThemOffAndTheyStayOff()
	{
		OptionSunShafts t = Open<OptionSunShafts>();
		Press(t, -25f);
		Assert.False(cam.GetComponent<SunShafts>().enabled);
		Open<OptionSunShafts>(null, true);
		Assert.False(cam.GetComponent<SunShafts>().enabled);
	}

	[Fact]
	public void GlowDragPicksFastBloomAndItReturnsAfterRestart()
	{
		OptionGlow t = Open<OptionGlow>();
		Assert.True(cam.GetComponent<Bloom>().enabled && !cam.GetComponent<FastBloom>().enabled);
		Press(t, -25f);
		Open<OptionGlow>(null, true);
		// Bloom is the default; after one step down and a restart, FastBloom is the one enabled.
		Assert.True(cam.GetComponent<FastBloom>().enabled && !cam.GetComponent<Bloom>().enabled);
	}

	// the game's way in: a scene loaded, a parent opened by a click
	static T Scene<T>(string level, string parent) where T : GUITile
	{
		Scenes.Register();
		Host.LoadLevel(level);
		Host.Seconds(1.5f);
		// In Endless, Escape is held for six frames and then time runs on before the parent is
		// held; Menu needs no such step.
		if (level == "Endless") { Host.Key(KeyCode.Escape, true); Host.Frames(6); Host.Key(KeyCode.Escape, false); Host.Seconds(1f); }
		// The parent is found by name and held briefly to open it, and then the first tile of type
		// T is returned.
		ControlsTests.Hold(GameObject.Find(parent).GetComponent<GUITile>(), 0.05f);
		Host.Seconds(1f);
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	[Fact]
	public void ShaderDetailClickSwapsThePillarsToLowQualityAndItStaysAndArrowsAdjustOptions()
	{
		OptionShaderDetail t = Scene<OptionShaderDetail>("Menu", "Optics");
		// This is the first quality group's target material, read from a private field; its shader
		// name shows which quality is in use.
		Material pillars = ((OptionShaderDetail.MaterialShaderQualityGroup[])typeof(OptionShaderDetail).GetField("materialShaderQualityGroups", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t))[0]._targetMaterial;
		Assert.Equal("Pillar", pillars.shader.name);
		ControlsTests.Hold(t, 0.05f);
		Assert.Equal("Pillar Low", pillars.shader.name);
		// With the mouse over the FOV tile, one right-arrow press raises maxFOV by one, to 91.
		Host.Mouse(GameObject.Find("FOV").guiTexture.GetScreenRect().center);
		Host.Frames(2);
		Host.Key(KeyCode.RightArrow, true);
		Host.Frames(2);
		Host.Key(KeyCode.RightArrow, false);
		Assert.Equal(91, OptionFOV.maxFOV);
		Application.Quit();
		Host.Reset();
		Scene<OptionShaderDetail>("Endless", "Optics");
		// After the restart into Endless, the chase camera's private pillar material also uses the
		// low shader.
		Assert.Equal("Pillar Low", ((Material)typeof(ChaseCamera).GetField("pillarMaterial", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ChaseCamera.chasecamera)).shader.name);
	}

	[Fact]
	public void UIScaleDragSetsDesiredScaleRescalesTilesAndClickTogglesAuto()
	{
		OptionUIScale t = Open<OptionUIScale>();
		Press(t, 25f, 25f, 25f);
		Press(t);
		// Three drags of 25 give 1.03, and the click turns auto scale off.
		Assert.Equal(1.03f, GUIMain.DesiredUIScale, 4);
		t = Open<OptionUIScale>(null, true);
		// After the restart, the desired scale, the auto flag and the label "103%" are all loaded
		// back.
		Assert.Equal(new object[] { 1.03f, false, "103%" }, new object[] { GUIMain.DesiredUIScale, OptionUIScale.autoUIScale, t.guiText.text });
		GUIMain.UIScale = GUIMain.DesiredUIScale;
		// With UIScale set to the desired value, a 64-pixel tile is drawn 64 × 1.03 = 65.92 wide.
		Assert.Equal(64f * 1.03f, t.textureRect.width, 3);
		GUIMain.UIScale = 1f;
	}

	[Fact]
	public void FieldOfViewDragAndStaticClickAreSavedAndLoaded()
	{
		OptionFOV t = Open<OptionFOV>();
		Press(t, 25f, 25f, 25f);
		Press(t);
		// Three drags give 93 and the click turns static FOV on. The statics are overwritten here
		// so that 93 and true after the restart can only come from loaded prefs.
		OptionFOV.maxFOV = 60; OptionFOV.staticFOV = false;
		Open<OptionFOV>(null, true);
		Assert.Equal(93, OptionFOV.maxFOV);
		Assert.True(OptionFOV.staticFOV);
	}

	[Fact]
	public void FirstPersonHeldThreeSecondsTogglesAndIsLoadedAfterRestart()
	{
		OptionFirstPerson t = Open<OptionFirstPerson>();
		// The hold counts only while the tile has GUIMain's focus and the GUI is enabled.
		gm.focus = t;
		GUIMain._guiEnabled = true;
		t.OnPress();
		Host.Seconds(2f);
		// Two seconds of holding is not enough; releasing at 3.1 s turns first person on.
		Assert.False(OptionFirstPerson.isFirstPerson);
		Host.Seconds(1.1f);
		t.OnReleaseOver(Vector2.zero);
		t.OnRelease();
		Assert.True(OptionFirstPerson.isFirstPerson);
		Open<OptionFirstPerson>(null, true);
		Assert.True(OptionFirstPerson.isFirstPerson);
	}

	[Fact]
	public void ColorBlindClickSwapsThePlanesTextureOffRestoresItAndOnStaysAfterRestart()
	{
		OptionColorBlind t = Scene<OptionColorBlind>("Endless", "Optics");
		Renderer shell = Player.player.SubShell.renderer;
		Texture normal = shell.material.mainTexture, cb = shell.GetComponent<CBSwapper>().colorBlindTexture;
		// Three clicks: the colour-blind texture goes on, the normal one comes back, then
		// colour-blind goes on again, and that last choice is what the restart loads.
		ControlsTests.Hold(t, 0.05f);
		Assert.Same(cb, shell.material.mainTexture);
		ControlsTests.Hold(t, 0.05f);
		Assert.Same(normal, shell.material.mainTexture);
		ControlsTests.Hold(t, 0.05f);
		Application.Quit();
		Host.Reset();
		Scenes.Register();
		Host.LoadLevel("Endless");
		Host.Frame();
		Assert.Same(Player.player.SubShell.GetComponent<CBSwapper>().colorBlindTexture, Player.player.SubShell.renderer.material.mainTexture);
	}

	[Fact]
	public void TwoRingNotesAreChosenFromTheirOwnKeysOnTheMenusScale()
	{
		Scene<OptionSound>("Menu", "Acoustics");
		foreach (string tile in new[] { "Sound", "Music", "Scale", "Note_4A", "Note_6D" })
		{
			// Each tile is held in turn with a second between holds.
			ControlsTests.Hold(GameObject.Find(tile).GetComponent<GUITile>(), 0.05f);
			Host.Seconds(1f);
		}
		Assert.Equal(new[] { OptionMusic.Note._4A, OptionMusic.Note._6D }, OptionMusic.optionmusic.ringNoteList);
	}

	[Fact]
	public void MusicOnInAFlightRingsTheScoresScaleAndOffAgainTheChosenNotes()
	{
		Scene<OptionSound>("Endless", "Acoustics");
		foreach (string tile in new[] { "Sound", "Music", "Scale", "Note_5C", "Note_4A", "Music" })
		{
			ControlsTests.Hold(GameObject.Find(tile).GetComponent<GUITile>(), 0.05f);
			Host.Seconds(1f);
		}
		// After the loop music is on, and the ring notes are the score's scale (_5C, _5E, _5G),
		// not the notes that were picked.
		Assert.Equal(new[] { OptionMusic.Note._5C, OptionMusic.Note._5E, OptionMusic.Note._5G }, OptionMusic.optionmusic.ringNoteList);
		ControlsTests.Hold(GameObject.Find("Music").GetComponent<GUITile>(), 0.05f);
		Host.Seconds(1f);
		// Turning music off brings back the two picked notes, listed by pitch (_4A before _5C)
		// rather than in the order they were picked.
		Assert.Equal(new[] { OptionMusic.Note._4A, OptionMusic.Note._5C }, OptionMusic.optionmusic.ringNoteList);
	}

	/// <summary>
	/// These fields are filled by Audio's first hook and made again on each restart.
	/// </summary>
	OptionMusic music;
	NoteButton note;
	NoteClearButton clear;
	GUITile_AudioMode mode;
	AudioSource menuMusic;

	// The audio parent: music (with its note scale tile), speaker mode, then the sound tile; MenuMainCamera plays the menu music.
	OptionSound Audio(bool restart = false)
	{
		first = () =>
		{
			(menuMusic = cam.gameObject.AddComponent<AudioSource>()).clip = Host.Clip("menu", 60f);
			MeshRenderer dark = Make<MeshRenderer>();
			dark.material = Host.Material();
			Host.Set(cam.gameObject.AddComponent<MenuMainCamera>(), "DarkSpotBG", dark.gameObject);
			music = Tile<OptionMusic>(parent);
			AudioClip[] clips = new AudioClip[21];
			for (int i = 0; i < clips.Length; i++) clips[i] = Host.Clip("n" + i, 1f);
			// The same 21 clips serve as both ringNotes and ringSing.
			Host.Set(music, "ringNotes", clips);
			Host.Set(music, "ringSing", clips);
			// A plain tile holds the note buttons; the only NoteButton picks _5C.
			GUITile scale = Tile<GUITile>(music);
			Host.Set(music, "_scaleTile", scale);
			note = Tile<NoteButton>(scale);
			Host.Set(note, "note", OptionMusic.Note._5C);
			clear = Tile<NoteClearButton>(scale);
			mode = Tile<GUITile_AudioMode>(parent);
		};
		// The parent is an OptionAudio and the tile under test is the sound tile. The setup gives
		// both the sound and music tiles their indicator parts and links the music tile to the
		// sound tile.
		return Open<OptionSound, OptionAudio>(t =>
		{
			foreach (GUITile i in new GUITile[] { t, music })
			{
				Host.Set(i, "_indicatorTexture", Make<GUITexture>());
				Host.Set(i, "_indicatorBGTexture", Make<GUITexture>());
				Host.Set(i, "_indicatorText", Make<GUIText>());
			}
			Host.Set(music, "_soundTile", t);
		}, restart);
	}

	[Fact]
	public void SoundLevelDraggedAndOffClickReachTheListenerAndLoadAfterRestart()
	{
		OptionSound s = Audio();
		Press(s, -100f);
		// A drag of -100 lowers AudioListener.volume to 0.7. The click mutes it to 0, the restart
		// loads that 0, and another click brings 0.7 back.
		Assert.Equal(0.7f, AudioListener.volume, 3);
		Press(s);
		Assert.Equal(0f, AudioListener.volume);
		s = Audio(true);
		Assert.Equal(0f, AudioListener.volume);
		Press(s);
		Assert.Equal(0.7f, AudioListener.volume, 3);
	}

	[Fact]
	public void MusicLevelAndOffAreReadByTheMenuCameraAndChosenNotesAreRebuilt()
	{
		Audio();
		Press(music, -100f);
		Host.Seconds(1f);
		Assert.True(menuMusic.isPlaying);
		// The menu camera plays at the dragged music level, 0.7.
		Assert.Equal(0.7f, menuMusic.volume, 3);
		// Music goes off and _5C is picked. After the restart music is still off, the menu music
		// is silent and the list holds _5C until the clear button empties it.
		Press(music);
		Press(note);
		Hide();
		Audio(true);
		Host.Seconds(1f);
		Assert.False(OptionMusic.music || menuMusic.isPlaying);
		Assert.Equal(new[] { OptionMusic.Note._5C }, music.ringNoteList);
		Press(clear);
		Assert.Equal(0, music.ringNoteCount);
	}

	[Fact]
	public void SpeakerModeDragIsSavedAndSetAtTheNextLoad()
	{
		Audio();
		Press(mode, -50f);
		// Right after the drag the speaker mode in force is Stereo; after the restart it is
		// Prologic.
		Assert.Equal(AudioSpeakerMode.Stereo, AudioSettings.speakerMode);
		Audio(true);
		Assert.Equal(AudioSpeakerMode.Prologic, AudioSettings.speakerMode);
	}

	[Fact]
	public void LongDragsClampFovAndShadowsAndCycleDisplayModeAndResolution()
	{
		OptionShadows shadows = null; OptionFullscreen full = null; OptionResolution res = null;
		first = () =>
		{
			Tile<OptionAntiAliasing>(parent);
			shadows = Tile<OptionShadows>(parent);
			Host.Set(full = Tile<OptionFullscreen>(parent), "_controller", Make<ResolutionController>());
			res = Tile<OptionResolution>(parent);
			GUITexture frame = Make<GUITexture>();
			Host.Set(frame.gameObject.AddComponent<MultiTexture>(), "frames", new[] { Host.Texture(1, 1) });
			Host.Set(res, "_GUIframe", frame);
			Host.Set(res, "_fpsCounter", Make<GUIText>());
			Host.Set(res, "resolutioncontroller", Make<ResolutionController>());
		};
		OptionFOV fov = Open<OptionFOV>();
		// Forty drags of 25 pixels: the FOV stops at 120 and the shadows quality level at 4.
		float[] up = Enumerable.Repeat(25f, 40).ToArray();
		Press(fov, up);
		Press(shadows, up);
		// Two drags on display mode wrap around to mode 0. Five drags on resolution come back to
		// 800 x 600, the value a single -25 drag gives.
		Press(full, 25f, 25f);
		Press(res, up.Take(5).ToArray());
		Assert.Equal(new[] { 120, 4, 0 }, new[] { OptionFOV.maxFOV, QualitySettings.GetQualityLevel(), (int)full._pendingScreenmode });
		Assert.Equal("800 x 600", res.guiText.text);
	}

	[Fact]
	public void FirstPersonToggleIsCancelledByEarlyReleaseOrADrag()
	{
		OptionFirstPerson t = Open<OptionFirstPerson>();
		gm.focus = t;
		GUIMain._guiEnabled = true;
		// Releasing after one second cancels the hold, and a drag after a new press cancels it
		// even though three seconds then pass. Nothing is written to prefs, so the -1 default
		// comes back.
		t.OnPress();
		Host.Seconds(1f);
		t.OnRelease();
		t.OnPress();
		t.OnDrag(Vector3.zero, new Vector3(0, 25, 0), 0);
		Host.Seconds(3.1f);
		Assert.False(OptionFirstPerson.isFirstPerson);
		Assert.Equal(-1, PlayerPrefs.GetInt("options.firstPerson", -1));
	}

	[Fact]
	public void WithSoundOffLevelAndSpeakerDragsAreIgnored()
	{
		OptionSound s = Audio();
		// The click turns sound off. After that, level and speaker-mode drags change neither the
		// level (still 1), the listener volume (0) nor the saved mode (1).
		Press(s);
		Press(s, -100f);
		Press(mode, 25f);
		Assert.Equal(new[] { 1f, 0f }, new[] { OptionSound.soundLevel, AudioListener.volume });
		Assert.Equal(1, PlayerPrefs.GetInt("options.audiomode", -1));
	}
}
