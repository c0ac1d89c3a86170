/*
 * Loads the menu scenes by name and drives them through Host with mouse moves, clicks, key holds
 * and simulated seconds, then reads the results back from named GUIText and GUITexture objects and
 * the GUIMain statics. The helpers share one pattern: Load registers the scenes plus an OldMenu
 * scene before loading, and Press holds a key for a given time, releases it and runs one more
 * frame so the release is seen. The tests cover the menu's fade-in and labels, mouse and arrow
 * focus with the help popup, the slideshow's choice of mode and its preview camera, text scaling
 * after a layout change, hold-to-quit, idle credits, pausing Endless, and the old main menu.
 */
using UnityEngine;
using Xunit;

// The start: the example's scenes, driven as a player would.
public class MenuTests : EngineTest
{
	/// <summary>
	/// OldMenu is added on top of Scenes.Register so that both menus can be loaded by name.
	/// </summary>
	static void Load(string level) { Scenes.Register(); Host.AddScene("OldMenu", Scenes.BuildOldMenu); Host.LoadLevel(level); }
	static void Press(KeyCode key, float seconds = 0.1f) { Host.Key(key, true); Host.Seconds(seconds); Host.Key(key, false); Host.Frame(); }
	static string Text(string name) { return GameObject.Find(name).guiText.text; }
	/// <summary>
	/// BlackScreen alpha is the fade: 0 means the menu has fully faded in.
	/// </summary>
	static float Fade() { return GameObject.Find("BlackScreen").guiTexture.color.a; }
	static GUITile Tile(string name) { return GameObject.Find(name).GetComponent<GUITile>(); }

	[Fact]
	public void MenuFadesInWithHiScoresVersionUserAndQuitHint()
	{
		Load("Menu");
		Host.Frames(2);
		// Two frames in, the black screen is still about half opaque (0.45 to 0.5), and it must be
		// clear by 1.5 s later.
		Assert.InRange(Fade(), 0.45f, 0.5f);
		Host.Seconds(1.5f);
		Assert.Equal(0f, Fade());
		// A fresh test shows zero points and zero rings as hi score.
		Assert.Equal("0 points\n0 rings", Text("HiScore"));
		Assert.Equal("com.zallarel.StratoPro v1.0", Text("Version"));
		Assert.Equal("Welcome, " + SteamStrato.userName + "!", Text("UserName"));
		Assert.Equal("Hold ESC to exit.", Text("QuitNotifier"));
	}

	[Fact]
	public void MouseFocusesClickOpensArrowsMoveEscapeClosesPopupAndSoundsFollow()
	{
		Load("Menu");
		Host.Seconds(1.5f);
		// Hovering (100, 50) puts focus on Play, names it in the help popup, and sets GUIMain's
		// audio to 0.9 volume.
		Host.Mouse(new Vector2(100, 50));
		Host.Seconds(0.2f);
		Assert.Same(PlayButton.playbutton, GUIMain.guimain.focus);
		Assert.Equal("Play", Text("HelpPopupText"));
		Assert.Equal(0.9f, GUIMain.guimain.audio.volume, 3);
		// Clicking (380, 50) opens Acoustics as the current parent, and its child Sound becomes
		// fully visible.
		Host.Click(new Vector2(380, 50));
		Host.Seconds(1f);
		GUITile acoustics = Tile("Acoustics"), sound = Tile("Sound");
		Assert.Same(acoustics, GUIMain.guimain.currentOpenedParent);
		Assert.Equal(1f, sound.visibility);
		Assert.Equal("Acoustics", Text("HelpPopupText"));
		Host.Seconds(3.5f);
		// The up arrow moves focus inside the open parent to Sound. Escape then closes the parent
		// and hides Sound again.
		Press(KeyCode.UpArrow);
		Assert.Same(sound, GUIMain.guimain.focus);
		Press(KeyCode.Escape);
		Host.Seconds(0.5f);
		Assert.Null(GUIMain.guimain.currentOpenedParent);
		Assert.Equal(0f, sound.visibility);
	}

	[Fact]
	public void EnterOnPlayLoadsEndlessAndTheSlideShowPicksTheMode()
	{
		Load("Menu");
		Host.Seconds(1.5f);
		// A click at (240, 50) opens Play's tiles. After 4 s, the view has yawed by 10 to 60
		// degrees.
		Host.Click(new Vector2(240, 50));
		Host.Seconds(4f);
		Assert.InRange(Camera.main.transform.eulerAngles.y, 10f, 60f); // the vanishing point turns the view into the space the open tiles leave
		Press(KeyCode.UpArrow);
		Assert.IsType<GUITile_SlideShow>(GUIMain.guimain.focus);
		Camera effigy = Effigy_Camera.effigy_camera.camera;
		Assert.Same(GameObject.Find("GamePreview").guiTexture.texture, effigy.targetTexture);
		// Before any mode is picked, the preview camera renders into GamePreview's texture from
		// Turntable_Camera's spot.
		Assert.Equal(0f, (GameObject.Find("Turntable_Camera").transform.position - effigy.transform.position).magnitude, 2);
		// Moving right in the slideshow switches Play to the Salvo transition, and the preview
		// camera moves to the left aileron with a 30 degree field of view.
		Press(KeyCode.RightArrow);
		Host.Seconds(1f);
		Assert.Equal(GUIMain.Transition.startSalvo, PlayButton.playbutton.transition);
		Assert.Equal(Player.player.Aileron_Left.position, effigy.transform.position);
		Assert.Equal(30f, effigy.fieldOfView, 2);
		// Escape backs out to the Endless transition. Down, then left twice, returns focus to
		// Play, and Return shows LOADING... and loads Endless.
		Press(KeyCode.Escape);
		Host.Seconds(0.5f);
		Assert.Equal(GUIMain.Transition.startEndless, PlayButton.playbutton.transition);
		Press(KeyCode.DownArrow);
		Press(KeyCode.LeftArrow);
		Press(KeyCode.LeftArrow);
		Assert.Same(PlayButton.playbutton, GUIMain.guimain.focus);
		Press(KeyCode.Return);
		Host.Seconds(0.5f);
		Assert.Equal("LOADING...", Text("QuitMessage"));
		Host.Seconds(1f);
		Assert.Equal("Endless", Application.loadedLevelName);
		// This relies on UnityEngine.Object's bool conversion: the player exists and has not been
		// destroyed.
		Assert.True(Player.player);
	}

	[Fact]
	public void SlideTextSizeTagsScaleAndALayoutChangeReleasesTheOldPreview()
	{
		GUIText info = null;
		Scenes.Register();
		// The Menu scene is replaced with one that adds a SlideInfo text with sized tags, the last
		// tag left open. Through reflection, that text is hung on the first slide of the first
		// tab.
		Host.AddScene("Menu", () =>
		{
			Scenes.BuildMenu();
			info = new GameObject("SlideInfo").AddComponent<GUIText>();
			info.text = "<size=48>3</size> <size=36>2</size> <size=24>1";
			GUITile_SlideShow.Tab[] tabs = (GUITile_SlideShow.Tab[])ComponentTests.Field(Object.FindObjectOfType<GUITile_SlideShow>(), "tabs");
			tabs[0].slides[0]._layouttext = new[] { new GUITile_SlideShow.Tab.Slide.LayoutText { guitext = info, staggeredFaderIndex = 1 } };
		});
		Host.LoadLevel("Menu");
		Host.Seconds(1.5f);
		Texture preview = GameObject.Find("GamePreview").guiTexture.texture;
		// A resolution change rebuilds the layout. Unity's == reports the old, destroyed render
		// texture as null.
		Screen.SetResolution(1280, 720, false);
		Host.Frames(3);
		Assert.True(preview == null); // the render texture that a layout change replaces is released
		foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return }) Press(key);
		Host.Seconds(2f);
		Assert.Same(GameObject.Find("GamePreview").guiTexture.texture, Effigy_Camera.effigy_camera.camera.targetTexture);
		float s = GUIMain.UIScale;
		// Each size is multiplied by UIScale and truncated. With a scale of 1.5, this gives 72, 54
		// and 36, and the open last tag is kept as it was.
		Assert.Equal(string.Format("<size={0}>3</size> <size={1}>2</size> <size={2}>1", (int)(48 * s), (int)(36 * s), (int)(24 * s)), info.text);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void HoldingEscapeQuitsAndLettingGoEarlyCancels()
	{
		Load("Menu");
		Host.Seconds(1.5f);
		// Holding Escape 0.5 s and then releasing it must neither quit nor start a transition.
		Press(KeyCode.Escape, 0.5f);
		Host.Seconds(2f);
		Assert.False(Host.quitRequested);
		Assert.Equal(GUIMain.Transition.none, GUIMain.transition);
		// Holding Escape on shows the farewell within 0.6 s and requests quit within another
		// second.
		Host.Key(KeyCode.Escape, true);
		Host.Seconds(0.6f);
		Assert.Equal("THANKS FOR PLAYING!", Text("QuitMessage"));
		Host.Seconds(1f);
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void CreditsRollWhenIdleAndStopWhenAParentOpens()
	{
		Load("Menu");
		// Credits are still hidden at 11 s, showing by 13 s, and start with stratO. A click at
		// (520, 50) opens a parent, which hides them.
		Host.Seconds(11f);
		Assert.False(GUIMainMenu._guiMainMenu.creditsScroller.visible);
		Host.Seconds(2f);
		Assert.True(GUIMainMenu._guiMainMenu.creditsScroller.visible);
		Assert.Equal("stratO", Text("Credits0"));
		Host.Click(new Vector2(520, 50));
		Host.Seconds(1f);
		Assert.False(GUIMainMenu._guiMainMenu.creditsScroller.visible);
	}

	[Fact]
	public void EscapePausesAndResumesEndlessHoldingItOrLevelLoaderReturnsToMenu()
	{
		Load("Endless");
		Host.Seconds(2f);
		// In Endless, one Escape press pauses with timeScale 0 and shows Optics, and a second
		// press resumes at timeScale 1.
		Press(KeyCode.Escape);
		Host.Seconds(0.5f);
		Assert.True(EventManager.paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1f, Tile("Optics").visibility);
		Press(KeyCode.Escape);
		Host.Frame();
		Assert.False(EventManager.paused);
		Assert.Equal(1f, Time.timeScale);
		// Holding Escape during play shows a QUITTING message and returns to Menu within a further
		// second.
		Host.Key(KeyCode.Escape, true);
		Host.Seconds(0.5f);
		Assert.StartsWith("QUITTING: ", Text("QuitMessage"));
		Host.Seconds(1f);
		Assert.Equal("Menu", Application.loadedLevelName);
		// Escape is released before Endless is reloaded, so the loader check below runs without a
		// held key.
		Host.Key(KeyCode.Escape, false);
		Host.LoadLevel("Endless");
		Host.Seconds(1f);
		// LevelLoader.LoadLevel, called from Endless, must bring back the Menu within 1.5 s.
		new GameObject("Loader").AddComponent<LevelLoader>().LoadLevel();
		Host.Seconds(1.5f);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void OldMainMenuPlaysTutorialsAboutAndExitsByMouse()
	{
		// Each case resets Host and repeats the same two clicks, at (1350, 285) and then (960,
		// 540). Only the third click varies, together with the level expected after it.
		foreach (var (x, y, level) in new[] { (750f, 285f, "Tutorial"), (960f, 450f, "Endless"), (960f, 120f, "OldMenu") })
		{
			Host.Reset();
			Load("OldMenu");
			Host.Seconds(1.5f);
			Host.Click(new Vector2(1350, 285));
			Host.Seconds(0.5f);
			Host.Click(new Vector2(960, 540));
			Host.Seconds(0.5f);
			Host.Click(new Vector2(x, y));
			Host.Seconds(1.5f);
			Assert.Equal(level, Application.loadedLevelName);
			Assert.Empty(Host.errors);
		}
		// Checked after the loop: one of the clicks has requested quit, while the last case leaves
		// OldMenu loaded.
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void OldMainMenuAboutScrollsTheCreditsOnceAFrameAndClosesAtTheirEnd()
	{
		Load("OldMenu");
		Host.Seconds(1.5f);
		Host.Click(new Vector2(1350, 285));
		Host.Seconds(70f);
		Assert.True(GameObject.Find("label_play").guiText.color.a < 0.05f); // credits of 1500 + 324 pixels at 25 a second still rolling
		// 1824 pixels at 25 a second is about 73 s, so by 76 s the roll has ended and the labels
		// have faded back in.
		Host.Seconds(6f);
		Assert.True(GameObject.Find("label_play").guiText.color.a > 0.9f);
	}
}
