// The game's scenes "Menu" and "Endless", built in code as Unity would load them from their scene files:
// the game's own components, serialized fields set through Host.Set, blank placeholder art.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Host.AddScene("Menu", BuildMenu);
		Host.AddScene("Endless", BuildEndless);
	}

	// ---- helpers: what a scene file holds ----
	static GameObject Obj(string name, Transform parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		if (parent) go.transform.parent = parent;
		if (tag != null) go.tag = tag;
		return go;
	}
	static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.AddComponent<T>();
		Fill(c);
		for (int i = 0; i < fields.Length; i += 2) Host.Set(c, (string)fields[i], fields[i + 1]);
		return c;
	}
	static T Add<T>(string name, Transform parent = null, params object[] fields) where T : Component
	{
		return Add<T>(Obj(name, parent), fields);
	}
	// A scene file holds every serialized field: arrays empty, strings "", serializable classes and structs filled.
	static void Fill(object o, int depth = 0)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(flags))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(o);
				if (ft == typeof(string) && v == null) f.SetValue(o, "");
				else if (ft.IsArray && v == null) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
				else if (depth < 4 && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsEnum && !ft.IsPrimitive && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.Namespace == null)
				{
					if (v == null) { if (ft.IsArray || ft.GetConstructor(Type.EmptyTypes) == null) continue; v = Activator.CreateInstance(ft); }
					Fill(v, depth + 1);
					f.SetValue(o, v);
				}
			}
	}
	static Texture Tex() { return Host.Texture(64, 64); }
	static Texture[] Texs(int n) { Texture[] a = new Texture[n]; for (int i = 0; i < n; i++) a[i] = Tex(); return a; }
	static GUIText Text(string name, Transform parent = null, string text = "", int size = 16)
	{
		GUIText t = Add<GUIText>(name, parent);
		t.text = text; t.fontSize = size;
		return t;
	}
	static GUITexture Pic(string name, Transform parent = null, Rect inset = default(Rect))
	{
		GUITexture g = Add<GUITexture>(name, parent);
		g.transform.localScale = Vector3.zero;
		g.texture = Tex(); g.pixelInset = inset;
		return g;
	}
	// A cockpit tile: a GUITexture with its rect in pixels, the tile script and its state textures.
	static T Tile<T>(string name, Transform parent, float x, float y, params object[] fields) where T : GUITile
	{
		GameObject go = Pic(name, parent, new Rect(x, y, 120, 60)).gameObject;
		T tile = Add<T>(go, fields);
		Host.Set(tile, "textures", Texs(3));
		tile.opendirection = GUITile.OpenDirection.north;
		return tile;
	}
	static void Row(params GUITile[] tiles)
	{
		for (int i = 0; i + 1 < tiles.Length; i++) { tiles[i].eastGUI = tiles[i + 1]; tiles[i + 1].westGUI = tiles[i]; }
	}
	static void Column(params GUITile[] tiles)
	{
		for (int i = 0; i + 1 < tiles.Length; i++)
		{
			tiles[i].northGUI = tiles[i + 1]; tiles[i + 1].southGUI = tiles[i];
			tiles[i + 1].hacks.layoutOffset = new Vector2(0, 60 * i);
		}
	}

	// ---- what both scenes hold: managers and input ----
	static void Managers()
	{
		Add<EventManager>("EventManager");
		GameObject input = Obj("InputHandler");
		Add<KeyInputHandler>(input); Add<XboxInputHandler>(input); Add<HIDInputHandler>(input); Add<TouchInputHandler>(input);
		Add<InputHandler>(input);
		Add<ControlRemapper>("ControlRemapper");
		Add<LocalData>("LocalData");
	}

	// GUIMain with its fade, quit message, cursor, help popup and the controls tile; returns the tiles' root.
	static Transform Cockpit(out GUITile[] top)
	{
		GUIMain main = Add<GUIMain>(Obj("GUIMain"));
		Add<AudioSource>(main.gameObject);
		Add<GUICursor>("Cursor", null, "rectTransform", Add<RectTransform>(Obj("CursorRect")), "cursorImage", Add<UnityEngine.UI.Image>(Obj("CursorImage")));
		GUITexture black = Pic("BlackScreen"); black.transform.position = new Vector3(0, 0, 10);
		Host.Set(main, "blankButton", Tex());
		Host.Set(main, "progressRingTextures", Texs(8));
		AudioClip[] sounds = new AudioClip[7];
		foreach (GUIMain.GUISound s in Enum.GetValues(typeof(GUIMain.GUISound))) sounds[(int)s] = Host.Clip(s.ToString(), 0.2f);
		Host.Set(main, "GUISounds", sounds);
		Host.Set(main, "SoundLevels", new float[] { 1, 1, 1, 1, 1, 1, 1 });
		Host.Set(main, "mainFont", Host.Font());
		Host.Set(main, "quitmessage", Text("QuitMessage", null, "", 32));
		Host.Set(main, "vignette", Pic("Vignette"));
		Host.Set(main, "blackScreen", black);

		GUITexture popupBack = Pic("HelpPopup");
		HelpPopup help = Add<HelpPopup>(popupBack.gameObject, "guitext", Text("HelpPopupText", null, "", 24));
		HelpPopup.Balloon[] balloons = new HelpPopup.Balloon[12];
		for (int i = 0; i < balloons.Length; i++) balloons[i] = new HelpPopup.Balloon { popupBGTexture = Tex(), offset = new Vector2(0.5f, 0f) };
		Host.Set(help, "balloons", balloons);

		Transform tiles = Obj("GUITiles").transform;
		Transform controls = OptionControls(tiles);
		top = new GUITile[] { controls.GetComponent<GUITile>() };
		return tiles;
	}

	// OptionControl: the device tiles (keyboard, Xbox, HID) and the mapping HUD.
	static Transform OptionControls(Transform tiles)
	{
		GUITexture icon = Pic("XBoxMappingIcon");
		MultiTexture iconFrames = Add<MultiTexture>(icon.gameObject, "frames", Texs(20));
		GUITile_Keyboard keyboard = null; GUITile_XBox xbox = null; GUITile_HID hid = null;
		OptionControl control = Tile<OptionControl>("OptionControl", tiles, 760, 20, "_XBoxMappingIcon", icon, "_XBoxMappingIconTexture", iconFrames);
		keyboard = Tile<GUITile_Keyboard>("Keyboard", control.transform, 0, 0);
		xbox = Tile<GUITile_XBox>("XBox", control.transform, 0, 0);
		hid = Tile<GUITile_HID>("HID", control.transform, 0, 0);
		Host.Set(hid, "hacks", new GUITile.Hacks { overrideTexture = Texs(22) });
		Host.Set(hid, "textures", Texs(3));
		Column(control, keyboard, xbox, hid);
		MappingLabel label = Tile<MappingLabel>("MappingLabel", control.transform, 0, 0, "_text", Text("MappingLabelText"), "leftGrip", Pic("LeftGrip"), "rightGrip", Pic("RightGrip"));
		label.noAutoShow = true;
		MappingGauge gauge = Tile<MappingGauge>("MappingGauge", control.transform, 0, 0, "_text", Text("MappingGaugeText"), "_frame", Pic("GaugeFrame"), "_indicator", Pic("GaugeIndicator"), "_timeoutTexture", Pic("GaugeTimeout"));
		gauge.noAutoShow = true;
		ControlHUD hud = Add<ControlHUD>("ControlHUD", null, "_mappingLabelTile", label, "_mappingLabel", label, "_mappingGaugeTile", gauge, "_mappingGauge", gauge, "_mappingPreviewRenderTexture", Pic("MappingPreview"));
		Host.Set(control, "_controlhud", hud);
		Host.Set(control, "_guitile_keyboard", keyboard);
		Host.Set(control, "_guitile_xbox", xbox);
		Host.Set(control, "_guitile_hid", hid);
		return control.transform;
	}

	public static void BuildMenu()
	{
		Managers();
		GUITile[] top;
		Transform tiles = Cockpit(out top);
		OptionControl control = (OptionControl)top[0];

		PlayButton play = Tile<PlayButton>("PlayButton", tiles, 40, 20);
		OptionPlay optionPlay = Tile<OptionPlay>("OptionPlay", tiles, 180, 20);
		Host.Set(optionPlay, "hacks", new GUITile.Hacks { overrideTexture = Texs(1) });
		GUITile_SlideShow.Tab.Slide endless = new GUITile_SlideShow.Tab.Slide { name = "ENDLESS", transition = GUIMain.Transition.startEndless, StaggeredLerpObjects = new GUITile_SlideShow.Tab.Slide.StaggeredLerpObject[0], _layouttext = new GUITile_SlideShow.Tab.Slide.LayoutText[0] };
		GUITile_SlideShow.Tab.Slide salvo = endless; salvo.name = "SALVO"; salvo.transition = GUIMain.Transition.startSalvo;
		GUIText layerText = Text("MultiplaneText"); layerText.gameObject.SetActive(false);
		GUITile_SlideShow slides = Tile<GUITile_SlideShow>("SlideShow", optionPlay.transform, 0, 0,
			"tabs", new[] { new GUITile_SlideShow.Tab { name = "MODES", slides = new[] { endless, salvo } } },
			"_gamePreview", Pic("GamePreview"), "_previewBackground", Pic("PreviewBackground"), "_textLayerPrefab", layerText.gameObject,
			"_textLayerCount", 4, "_staggeredFaderCount", 3);
		Row(play, optionPlay, control);
		Column(optionPlay, slides);
		play.hacks.permanentTile = true;
		Host.Set(Find<GUIMain>(), "defaultFocus", play);
		Help(play, "Play", "Start a flight"); Help(optionPlay, "Modes", "Pick a game mode"); Help(control, "Controls", "");

		GUIText hiscore = Text("HiScore", null, "", 24), version = Text("Version", null, "", 12), user = Text("UserName", null, "", 12), quit = Text("QuitNotifier", null, "", 20);
		GUIText[] credits = new GUIText[4];
		for (int i = 0; i < credits.Length; i++) { credits[i] = Text("Credits" + i); credits[i].enabled = false; }
		TextScroller scroller = Add<TextScroller>("Credits", null, "guiTexts", credits, "textEntries", new[] {
			new TextScroller.TextEntry { text = "stratO", fontSize = 48, entrySpacing = 40, bold = true },
			new TextScroller.TextEntry { text = "Thanks for playing", fontSize = 24, entrySpacing = 30 } });
		Add<GUIMainMenu>("GUIMainMenu", null, "hiscoretext", hiscore, "versiontext", version, "usernameText", user, "creditsScroller", scroller, "quitNotifier", quit);

		TitleTexture.TitleLayout[] layouts = new TitleTexture.TitleLayout[5];
		GUITile[] titleTiles = { null, null, control, null, optionPlay };
		for (int i = 0; i < layouts.Length; i++)
			layouts[i] = new TitleTexture.TitleLayout { tile = titleTiles[i], textures = new[] { new TitleTexture.AnchoredTexture { texture = Tex(), anchor = new Vector2(0.5f, 0.5f) } }, positionScaleAdjustment = new Rect(0, 0, 1, 1) };
		Add<TitleTexture>(Pic("TitleTexture").gameObject, "titleLayouts", layouts);

		GameObject cam = Obj("MenuCamera", null, "MainCamera");
		Add<Camera>(cam); Add<AudioSource>(cam, "clip", Host.Clip("MenuMusic", 60f));
		GameObject dark = Obj("DarkSpotBG", cam.transform);
		Add<MeshRenderer>(dark).material = Host.Material();
		Add<MenuMainCamera>(cam, "DarkSpotBG", dark);
	}

	static void Help(GUITile tile, string text, string extended)
	{
		HelpPopup help = Find<HelpPopup>();
		if (help.languages.Length == 0) help.languages = new[] { new HelpPopup.Language { popups = new HelpPopup.Popup[0] } };
		HelpPopup.Popup[] popups = help.languages[0].popups;
		Array.Resize(ref popups, popups.Length + 1);
		popups[popups.Length - 1] = new HelpPopup.Popup { targetTile = tile, text = text, extendedText = extended, textColor = Color.white, backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f), anchor = new Vector2(0.5f, 1f) };
		help.languages[0].popups = popups;
	}

	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public static void BuildEndless()
	{
		Managers();
		GUITile[] top;
		Cockpit(out top);
	}
}
