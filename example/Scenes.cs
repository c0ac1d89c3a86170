// The game's scenes ("Menu", "Endless", "Salvo", "Tutorial", "Escape" and the older menu), built in code as Unity would load them from their scene files:
// the game's own components, serialized fields set through Host.Set, blank placeholder art.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds each game scene in code by creating GameObjects, adding the game's components and setting
/// their serialized fields through Host.Set, with blank textures, clips, materials, fonts and
/// sprites from Host for the assets. Register makes the shared pillar material and gives Host one
/// builder per scene name. BuildMenu and Flight call Managers and then Cockpit, and the flying
/// scenes go through Flight, which hands the new Player to a level callback. Add and Fill give each
/// new component the defaults a scene file would hold, while Parts, Part and Hand make child
/// objects for named fields and wire them in through reflection. Later steps rely on earlier ones:
/// Help and Find look up the HelpPopup and GUIMain that Cockpit creates, and callers index
/// Cockpit's top array by its fixed order.
/// </summary>
public static class Scenes
{
	// The pillars' material asset: the pillar prefab, the chase camera and the shader detail option share it.
	static Material pillarMaterial;

	/// <summary>
	/// pillarMaterial is assigned before any builder is registered, because Pillars, Optics and
	/// Flight read it each time a scene is built.
	/// </summary>
	public static void Register()
	{
		pillarMaterial = Host.Material();
		Host.AddScene("Menu", BuildMenu);
		Host.AddScene("Endless", BuildEndless);
		Host.AddScene("Salvo", BuildSalvo);
		Host.AddScene("Tutorial", BuildTutorial);
		Host.AddScene("Escape", BuildEscape);
	}

	// ---- helpers: what a scene file holds ----
	static GameObject Obj(string name, Transform parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		// The Unity truth test on parent leaves the object at the root when no parent is given.
		// Passing false for worldPositionStays keeps the new object's default local position,
		// rotation and scale under the parent.
		if (parent) go.transform.SetParent(parent, false);
		// A null tag keeps Unity's default tag; any other string must already be defined in the
		// project's tag list.
		if (tag != null) go.tag = tag;
		return go;
	}
	/// <summary>
	/// Fill runs before the pairs are applied, so an explicit value always replaces the placeholder
	/// Fill wrote. The fields come as name/value pairs: an odd count throws
	/// IndexOutOfRangeException on the last name, and a name that is not a string throws
	/// InvalidCastException.
	/// </summary>
	static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.AddComponent<T>();
		if (c is AudioSource a) a.playOnAwake = false; // the game starts the scenes' sources itself
		Fill(c);
		// For example, Add<Rigidbody>(plane, "mass", 1f, "drag", 0.1f) runs Host.Set twice, at i =
		// 0 and i = 2.
		for (int i = 0; i < fields.Length; i += 2) Host.Set(c, (string)fields[i], fields[i + 1]);
		return c;
	}
	/// <summary>
	/// Makes a new object named name, at the root or under parent, and forwards the pairs to the
	/// GameObject overload.
	/// </summary>
	static T Add<T>(string name, Transform parent = null, params object[] fields) where T : Component
	{
		return Add<T>(Obj(name, parent), fields);
	}
	/// <summary>
	/// The non-generic form serves Parts, where the type is known only at run time. Unlike
	/// Add&lt;T&gt;, it does not clear an AudioSource's playOnAwake and takes no field values.
	/// </summary>
	static Component Add(GameObject go, Type type)
	{
		Component c = go.AddComponent(type);
		Fill(c);
		return c;
	}
	// Child objects for the named fields of c, each holding the field's component (a Transform part gets a mesh).
	static void Parts(Component c, params string[] fields)
	{
		// Each child is named after its field, and the field's declared type decides what the
		// child holds. A Transform field gets a MeshRenderer with a blank material, a GameObject
		// field gets a bare object, and any other type gets that component. For example, if
		// SubShell is a Transform, Parts(player, "SubShell") makes a child "SubShell" with a
		// renderer and sets player.SubShell to its transform.
		foreach (string name in fields)
		{
			Type ft = FieldType(c, name);
			GameObject go = Obj(name, c.transform);
			if (ft == typeof(Transform)) Mesh(go);
			else if (ft != typeof(GameObject)) Add(go, ft);
			// With a zero scale, a legacy GUITexture takes its size only from pixelInset, as Pic
			// does.
			if (ft == typeof(GUITexture)) { go.transform.localScale = Vector3.zero; go.guiTexture.texture = Tex(); }
			// Hand runs last, so the field receives the object with its components already in
			// place.
			Hand(c, name, go, ft);
		}
	}
	// A child object for c's field holding a T (a renderer gets a blank material).
	static T Part<T>(Component c, string field) where T : Component
	{
		// Here the caller chooses T, not the field's type. Hand still converts by the declared
		// field type, so a Transform field gets the child's transform.
		GameObject go = Obj(field, c.transform);
		T part = Add<T>(go);
		if (part is Renderer r) r.sharedMaterial = Host.Material();
		Hand(c, field, go, FieldType(c, field));
		return part;
	}
	/// <summary>
	/// Fields are searched as in Hand, and FieldType returns null when no class in the chain
	/// declares the name.
	/// </summary>
	static Type FieldType(Component c, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		Type ft = null;
		// DeclaredOnly, together with the walk up BaseType, finds private fields declared on base
		// classes, which GetField on the derived type does not return. The most derived
		// declaration wins.
		for (Type t = c.GetType(); ft == null && t != null; t = t.BaseType) ft = t.GetField(name, flags)?.FieldType;
		return ft;
	}
	// c's field of type ft takes go as that type: the object, its Transform or its component.
	static void Hand(Component c, string name, GameObject go, Type ft)
	{
		// The cast to object gives the conditional's branches one type. GetComponent(ft) yields
		// null when the child has no component of that type.
		Host.Set(c, name, ft == typeof(GameObject) ? go : ft == typeof(Transform) ? go.transform : (object)go.GetComponent(ft));
	}
	/// <summary>
	/// Only a MeshRenderer is added, with its own blank material. Callers that need the shared
	/// pillar material replace sharedMaterial afterwards.
	/// </summary>
	static MeshRenderer Mesh(GameObject go)
	{
		MeshRenderer r = Add<MeshRenderer>(go);
		r.sharedMaterial = Host.Material();
		return r;
	}
	// A prefab asset: kept under an inactive holder, so it never runs itself; Instantiate makes live roots of it.
	static GameObject Prefab(string name, string tag = null)
	{
		// The holder is made inactive, so every prefab under it is inactive in the hierarchy and
		// its components' Awake and Start do not run. Instantiate copies take the template's own
		// active flag, so templates stay active themselves unless set otherwise, as the missile
		// is.
		GameObject holder = GameObject.Find("Prefabs") ?? Obj("Prefabs");
		holder.SetActive(false);
		return Obj(name, holder.transform, tag);
	}
	// A scene file holds every serialized field: arrays empty, strings "", serializable classes and structs filled.
	static void Fill(object o, int depth = 0)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		// The walk stops at MonoBehaviour and object, so only fields declared by the game's
		// classes, and by any class in between, are touched.
		for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(flags))
			{
				// A field is handled only if it is public or marked [SerializeField], is not
				// readonly, and is not marked [NonSerialized], following Unity's serialization
				// rules for fields.
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(o);
				// At most one branch runs per field, in this order. A null string becomes "". A
				// null asset-typed field gets a placeholder, but only at depth 0, so classes
				// nested inside keep null assets. A null array becomes an empty one, and a null
				// List<T> becomes a new empty list. Finally, a [Serializable] type from the global
				// namespace is filled in place. Unity's own structs, such as Vector3, have a
				// namespace and are left as they are.
				if (ft == typeof(string) && v == null) f.SetValue(o, "");
				else if (v == null && depth == 0 && Asset(ft) != null) f.SetValue(o, Asset(ft));
				else if (ft.IsArray && v == null) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>) && v == null) f.SetValue(o, Activator.CreateInstance(ft));
				else if (depth < 4 && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsEnum && !ft.IsPrimitive && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.Namespace == null)
				{
					// A null field whose class has no parameterless constructor stays null. A
					// struct always has a value, so it goes straight to Fill as a boxed copy.
					if (v == null) { if (ft.IsArray || ft.GetConstructor(Type.EmptyTypes) == null) continue; v = Activator.CreateInstance(ft); }
					Fill(v, depth + 1);
					// The value is written back because a struct was filled as a boxed copy. The
					// depth cap of 4 ends recursion through a type that contains itself. For
					// example, a depth-0 field of [Serializable] class A holding a string and a
					// Texture becomes a new A whose string is "" and whose Texture stays null.
					f.SetValue(o, v);
				}
			}
	}
	// Blank placeholder art for an asset field.
	static object Asset(Type t)
	{
		// Each call makes a new asset, so no two fields share a placeholder. Types not listed give
		// null, which Fill reads as "no placeholder".
		if (t == typeof(Texture) || t == typeof(Texture2D)) return Host.Texture(64, 64);
		if (t == typeof(AudioClip)) return Host.Clip("clip", 1f);
		if (t == typeof(Material)) return Host.Material();
		if (t == typeof(Font)) return Host.Font();
		if (t == typeof(Sprite)) return Host.Sprite();
		if (t == typeof(Gradient)) return new Gradient();
		return null;
	}
	static Texture Tex() { return Host.Texture(64, 64); }
	/// <summary>
	/// Each slot gets its own 64×64 texture, so Texs(3) yields three distinct textures.
	/// </summary>
	static Texture[] Texs(int n) { Texture[] a = new Texture[n]; for (int i = 0; i < n; i++) a[i] = Tex(); return a; }
	static GUIText Text(string name, Transform parent = null, string text = "", int size = 16)
	{
		// The text and font size are set after Add, so they replace the "" that Fill wrote.
		GUIText t = Add<GUIText>(name, parent);
		t.text = text; t.fontSize = size;
		return t;
	}
	static GUITexture Pic(string name, Transform parent = null, Rect inset = default(Rect))
	{
		GUITexture g = Add<GUITexture>(name, parent);
		// With a zero scale, the inset is a pixel rect placed relative to the transform's viewport
		// position. The default inset is an empty rect at (0,0).
		g.transform.localScale = Vector3.zero;
		g.texture = Tex(); g.pixelInset = inset;
		return g;
	}
	// A cockpit tile: a GUITexture with its rect in pixels, the tile script and its state textures.
	static T Tile<T>(string name, Transform parent, float x, float y, params object[] fields) where T : GUITile
	{
		// Every tile is 120×60 pixels. The top tiles at x 320, 460 and 600 are therefore 140
		// apart, leaving 20-pixel gaps.
		GameObject go = Pic(name, parent, new Rect(x, y, 120, 60)).gameObject;
		T tile = Add<T>(go, fields);
		// textures is set after the pairs, so a "textures" pair passed in is replaced by three
		// blank state textures. Every tile opens north, and callers change this afterwards where
		// needed, as the note buttons do.
		Host.Set(tile, "textures", Texs(3));
		tile.opendirection = GUITile.OpenDirection.north;
		return tile;
	}
	// Option tiles take the d-pad's left and right as adjustments.
	static void DPad(params GUITile[] tiles)
	{
		// The chained assignment sets both flags to true on each tile.
		foreach (GUITile t in tiles) t.hacks.easyDPadAdjustments = t.hacks.horizontalDPadAdjustments = true;
	}
	static void Row(params GUITile[] tiles)
	{
		// Neighbours are linked both ways. Row(a, b, c) sets a.east = b, b.west = a, b.east = c
		// and c.west = b. One tile or none links nothing.
		for (int i = 0; i + 1 < tiles.Length; i++) { tiles[i].eastGUI = tiles[i + 1]; tiles[i + 1].westGUI = tiles[i]; }
	}
	static void Column(params GUITile[] tiles)
	{
		// Each tile after the first gets tile i+1's north neighbour and a layoutOffset of 60·i.
		// Column(a, b, c) places b at (0,0) and c at (0,60), and a's offset is left untouched.
		for (int i = 0; i + 1 < tiles.Length; i++)
		{
			tiles[i].northGUI = tiles[i + 1]; tiles[i + 1].southGUI = tiles[i];
			tiles[i + 1].hacks.layoutOffset = new Vector2(0, 60 * i);
		}
	}

	// ---- what both scenes hold: managers and input ----
	static void Managers()
	{
		// The four device handlers are added before InputHandler on the same object, and
		// ControlRemapper gets its own root.
		Add<EventManager>("EventManager");
		GameObject input = Obj("InputHandler");
		Add<KeyInputHandler>(input); Add<XboxInputHandler>(input); Add<HIDInputHandler>(input); Add<TouchInputHandler>(input);
		Add<InputHandler>(input);
		Add<ControlRemapper>("ControlRemapper");
		// A LocalData is created only while LocalData.localData is unset by Unity's test.
		// DontDestroyOnLoad keeps the one made here alive across scene loads.
		if (!LocalData.localData) UnityEngine.Object.DontDestroyOnLoad(Add<LocalData>("LocalData").gameObject);
	}

	// GUIMain with its fade, quit message, cursor, help popup and the controls tile; returns the tiles' root.
	static Transform Cockpit(out GUITile[] top)
	{
		// GUIMain carries its own AudioSource. The cursor's RectTransform and Image sit on
		// separate root objects and are passed in as field values.
		GUIMain main = Add<GUIMain>(Obj("GUIMain"));
		Add<AudioSource>(main.gameObject);
		Add<GUICursor>("Cursor", null, "rectTransform", Add<RectTransform>(Obj("CursorRect")), "cursorImage", Add<UnityEngine.UI.Image>(Obj("CursorImage")));
		// Legacy GUI elements draw in order of their z, so the black screen at 10 sits in front of
		// layers left at 0.
		GUITexture black = Pic("BlackScreen"); black.transform.position = new Vector3(0, 0, 10);
		Host.Set(main, "blankButton", Tex());
		Host.Set(main, "progressRingTextures", Texs(8));
		AudioClip[] sounds = new AudioClip[7];
		// The array is indexed by each GUISound's integer value. It has room for values 0 to 6,
		// and any value of 7 or more would throw IndexOutOfRangeException.
		foreach (GUIMain.GUISound s in Enum.GetValues(typeof(GUIMain.GUISound))) sounds[(int)s] = Host.Clip(s.ToString(), 0.2f);
		Host.Set(main, "GUISounds", sounds);
		// Seven sound levels, from 0.4 up to 1 in steps of 0.1.
		Host.Set(main, "SoundLevels", new float[] { 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f });
		Host.Set(main, "mainFont", Host.Font());
		Host.Set(main, "quitmessage", Text("QuitMessage", null, "", 32));
		Host.Set(main, "vignette", Pic("Vignette"));
		Host.Set(main, "blackScreen", black);

		GUITexture popupBack = Pic("HelpPopup");
		HelpPopup help = Add<HelpPopup>(popupBack.gameObject, "guitext", Text("HelpPopupText", null, "", 24));
		HelpPopup.Balloon[] balloons = new HelpPopup.Balloon[12];
		// Each of the 12 balloons gets its own blank texture and a horizontal offset of 0.5.
		for (int i = 0; i < balloons.Length; i++) balloons[i] = new HelpPopup.Balloon { popupBGTexture = Tex(), offset = new Vector2(0.5f, 0f) };
		Host.Set(help, "balloons", balloons);

		Transform tiles = Obj("GUITiles").transform;
		GUIPauseHandler pause = Tile<GUIPauseHandler>("Pause", tiles, 1120, 20, "QuitNotifier", Text("PauseQuitNotifier", null, "", 20));
		pause.hacks.permanentTile = true;
		// Callers rely on this order: top[2] becomes graphicsTile here, and BuildMenu casts top[3]
		// to OptionControl.
		top = new GUITile[] { pause, Acoustics(tiles, 320), Optics(tiles, 460), OptionControls(tiles, 600) };
		Host.Set(main, "graphicsTile", top[2]);
		return tiles;
	}

	// The acoustics parent: sound, which opens music and the audio mode; music's scale of note buttons.
	static GUITile Acoustics(Transform tiles, float x)
	{
		// With the two Column calls, sound hangs below Acoustics, music sits at offset 0 above
		// sound, and the audio mode tile sits at 60.
		OptionAudio audio = Tile<OptionAudio>("Acoustics", tiles, x, 20);
		OptionSound sound = Tile<OptionSound>("Sound", audio.transform, 0, 0);
		Parts(sound, "_indicatorTexture", "_indicatorText", "_indicatorBGTexture");
		// Each call makes clips named by index, such as note0 to note20.
		AudioClip[] notes = Clips("note", 21), bullseyes = Clips("bullseye", 21), sings = Clips("sing", 21);
		OptionMusic music = Tile<OptionMusic>("Music", sound.transform, 0, 0, "ringNotes", notes, "ringBullsEyeNotes", bullseyes, "ringSing", sings, "ringCymbals", Clips("cymbal", 3), "_soundTile", sound);
		Parts(music, "_indicatorTexture", "_indicatorText", "_indicatorBGTexture");
		GUITile scale = Tile<GUITile>("Scale", music.transform, 0, 0);
		scale.noAutoShow = true;
		Host.Set(music, "_scaleTile", scale);
		GUITile[] keys = new GUITile[22];
		// The 21 note buttons form a grid of 7 per row. For i = 9, the offset is (120·2, 60·1) =
		// (240, 60). Each button's name joins "Note" with the enum member's name.
		for (int i = 0; i < 21; i++)
		{
			keys[i] = Tile<NoteButton>("Note" + (OptionMusic.Note)i, scale.transform, 0, 0, "note", (OptionMusic.Note)i);
			keys[i].opendirection = GUITile.OpenDirection.east;
			keys[i].hacks.layoutOffset = new Vector2(120 * (i % 7), 60 * (i / 7));
		}
		// The clear button fills the 22nd slot and keeps the default layout offset.
		keys[21] = Tile<NoteClearButton>("NoteClear", scale.transform, 0, 0);
		GUITile_AudioMode mode = Tile<GUITile_AudioMode>("AudioMode", sound.transform, 0, 0);
		Column(audio, sound); Column(sound, music, mode);
		DPad(sound, music, mode);
		Help(audio, "Acoustics", "Sound, music and ring notes");
		return audio;
	}
	static AudioClip[] Clips(string name, int n) { AudioClip[] a = new AudioClip[n]; for (int i = 0; i < n; i++) a[i] = Host.Clip(name + i, 1f); return a; }

	// The optics parent: one tile an option.
	static GUITile Optics(Transform tiles, float x)
	{
		// The 14 tiles in column are chained by Column, so the last one, FirstPerson, sits at a
		// layout offset of 60·12 = 720.
		GUITile optics = Tile<GUITile>("Optics", tiles, x, 20);
		// The ResolutionController gets its own root object, and the Resolution and Fullscreen
		// tiles both refer to it.
		ResolutionController screens = Add<ResolutionController>("ResolutionController");
		OptionResolution resolution = Tile<OptionResolution>("Resolution", optics.transform, 0, 0, "resolutioncontroller", screens);
		Add<GUIText>(resolution.gameObject);
		Parts(resolution, "_GUIframe", "_fpsCounter");
		// transform.Find can locate "_GUIframe" because Parts named the child after the field.
		Add<MultiTexture>(resolution.transform.Find("_GUIframe").gameObject, "frames", Texs(4));
		GUITile full = Tile<OptionFullscreen>("Fullscreen", optics.transform, 0, 0, "_controller", screens);
		full.hacks.overrideTexture = Texs(3);
		GUITile ui = Tile<OptionUIScale>("UIScale", optics.transform, 0, 0);
		Add<GUIText>(ui.gameObject);
		GUITile first = Tile<OptionFirstPerson>("FirstPerson", optics.transform, 0, 0);
		first.hacks.overrideTexture = Texs(1);
		// The group refers to the same pillarMaterial as the pillar prefab and the chase camera,
		// so changing its shader affects every one of them.
		OptionShaderDetail.MaterialShaderQualityGroup pillars = new OptionShaderDetail.MaterialShaderQualityGroup { _targetMaterial = pillarMaterial, _lowQualityShader = Host.Shader("Pillar Low"), _highQualityShader = Host.Shader("Pillar") };
		GUITile[] column = { optics, resolution, full, Tile<OptionVSync>("VSync", optics.transform, 0, 0), Tile<OptionAntiAliasing>("AntiAliasing", optics.transform, 0, 0),
			Tile<OptionShadows>("Shadows", optics.transform, 0, 0), Tile<OptionSSAO>("SSAO", optics.transform, 0, 0), Tile<OptionSunShafts>("SunShafts", optics.transform, 0, 0),
			Tile<OptionGlow>("Glow", optics.transform, 0, 0), Tile<OptionShaderDetail>("ShaderDetail", optics.transform, 0, 0, "materialShaderQualityGroups", new[] { pillars }), ui,
			Tile<OptionColorBlind>("ColorBlind", optics.transform, 0, 0), Tile<OptionFOV>("FOV", optics.transform, 0, 0), first };
		Column(column);
		// Every option tile takes d-pad adjustments except the Optics parent.
		DPad(Array.FindAll(column, t => t != optics));
		Help(optics, "Optics", "Screen and effects");
		return optics;
	}

	// a GUITexture showing what a camera renders into its render texture
	static GUITexture Preview(string name) { GUITexture g = Pic(name); g.texture = new RenderTexture(512, 256, 24); return g; }
	/// <summary>
	/// The gauge frame has 20 frame textures for MultiTexture to choose from.
	/// </summary>
	static GUITexture FramePic() { GUITexture f = Pic("GaugeFrame"); Add<MultiTexture>(f.gameObject, "frames", Texs(20)); return f; }
	// OptionControl: the device tiles (keyboard, Xbox, HID) and the mapping HUD.
	static GUITile OptionControls(Transform tiles, float x)
	{
		GUITexture icon = Pic("XBoxMappingIcon");
		// The icon gets as many frame textures as the integer value of XInput_Index.none.
		MultiTexture iconFrames = Add<MultiTexture>(icon.gameObject, "frames", Texs((int)XboxInputHandler.XInput_Index.none));
		GUITile_Keyboard keyboard = null; GUITile_XBox xbox = null; GUITile_HID hid = null;
		OptionControl control = Tile<OptionControl>("OptionControl", tiles, x, 20, "_XBoxMappingIcon", icon, "_XBoxMappingIconTexture", iconFrames);
		keyboard = Tile<GUITile_Keyboard>("Keyboard", control.transform, 0, 0);
		xbox = Tile<GUITile_XBox>("XBox", control.transform, 0, 0);
		hid = Tile<GUITile_HID>("HID", control.transform, 0, 0);
		// This replaces the whole Hacks value that Fill prepared, so only overrideTexture, with 22
		// textures, is set. textures is then assigned again with three.
		Host.Set(hid, "hacks", new GUITile.Hacks { overrideTexture = Texs(22) });
		Host.Set(hid, "textures", Texs(3));
		GUITile_MappingTest test = Tile<GUITile_MappingTest>("MappingTest", control.transform, 0, 0);
		test.hacks.overrideTexture = Texs(31);
		// The device tiles stack above OptionControl at offsets 0, 60, 120 and 180.
		Column(control, keyboard, xbox, hid, test);
		MappingLabel label = Tile<MappingLabel>("MappingLabel", control.transform, 0, 0, "_text", Text("MappingLabelText"), "leftGrip", Pic("LeftGrip"), "rightGrip", Pic("RightGrip"));
		label.noAutoShow = true;
		MappingGauge gauge = Tile<MappingGauge>("MappingGauge", control.transform, 0, 0, "_text", Text("MappingGaugeText"), "_frame", FramePic(), "_indicator", Pic("GaugeIndicator"), "_timeoutTexture", Pic("GaugeTimeout"));
		gauge.noAutoShow = true;
		// The label and gauge are not part of the column. They are shown by other code, sit 240
		// pixels to the left, and are one row apart.
		label.hacks.layoutOffset = new Vector2(-240, 0); gauge.hacks.layoutOffset = new Vector2(-240, 60);
		OptionControl.BindCameraCoordinates[] views = new OptionControl.BindCameraCoordinates[(int)InputHandler.PlayerControlParameter._END];
		// One camera entry is made per PlayerControlParameter below _END, each with an empty
		// highlight list.
		for (int i = 0; i < views.Length; i++) views[i] = new OptionControl.BindCameraCoordinates { playerControlParameter = (InputHandler.PlayerControlParameter)i, goalOffset = new Vector3(0, 1, -2), HighlightRenderers = new Renderer[0] };
		Host.Set(control, "_bindCameraCoordinates", views);
		// The label and gauge are each passed twice, under the tile field and the component field.
		ControlHUD hud = Add<ControlHUD>("ControlHUD", null, "_mappingLabelTile", label, "_mappingLabel", label, "_mappingGaugeTile", gauge, "_mappingGauge", gauge, "_mappingPreviewRenderTexture", Preview("MappingPreview"));
		Host.Set(control, "_controlhud", hud);
		Host.Set(control, "_guitile_keyboard", keyboard);
		Host.Set(control, "_guitile_xbox", xbox);
		Host.Set(control, "_guitile_hid", hid);
		Help(control, "Controls", "");

		// the flying controls' bindings, shown around the plane while one is picked: a text and its backdrop for each, and with the pad its button's icon
		ControlLayoutDisplay layout = Add<ControlLayoutDisplay>(Obj("ControlLayoutDisplay", control.transform), "activeControlColour", Color.white, "inactiveControlColour", new Color(1, 1, 1, 0.5f));
		// The entry type is a private nested class, so it is found by reflection and built with
		// Activator.
		Type entry = typeof(ControlLayoutDisplay).GetNestedType("TextMeshControlDisplay", BindingFlags.NonPublic);
		int n = (int)InputHandler.PlayerControlParameter.tuckRight;
		Array entries = Array.CreateInstance(entry, 2 * n);
		Sprite[] padIcons = new Sprite[(int)XboxInputHandler.XInput_Index.none];
		for (int i = 0; i < padIcons.Length; i++) padIcons[i] = Host.Sprite();
		// The parameter is i + 1, so value 0 is skipped and values 1 through tuckRight are
		// covered. If n were 3, entries 0 to 2 would hold the backdrops for parameters 1 to 3, and
		// entries 3 to 5 their pad icons.
		for (int i = 0; i < n; i++)
		{
			InputHandler.PlayerControlParameter p = (InputHandler.PlayerControlParameter)(i + 1);
			TextMesh text = Add<TextMesh>(Obj(p.ToString(), layout.transform));
			Mesh(text.gameObject);
			SpriteRenderer padIcon = Add<SpriteRenderer>(p + "PadIcon", layout.transform);
			// Every pad icon's MultiSprite shares the one padIcons array.
			Add<MultiSprite>(padIcon.gameObject, "sprites", padIcons);
			// Both entries of a parameter share the same TextMesh and differ only in their sprite
			// and isXboxControl.
			entries.SetValue(Entry(entry, p, text, Add<SpriteRenderer>(p + "Backdrop", layout.transform), false), i);
			entries.SetValue(Entry(entry, p, text, padIcon, true), n + i);
		}
		Host.Set(layout, "textmeshcontroldisplays", entries);
		return control;
	}

	// one entry of the layout display: a control's text with a sprite, the pad's icon if isXboxControl
	static object Entry(Type entry, InputHandler.PlayerControlParameter p, TextMesh text, SpriteRenderer sprite, bool isXboxControl)
	{
		// Activator.CreateInstance needs the entry type to have a parameterless constructor.
		object e = Activator.CreateInstance(entry);
		Host.Set(e, "playerControlParameter", p); Host.Set(e, "textmesh", text); Host.Set(e, "spriteRenderer", sprite); Host.Set(e, "isXboxControl", isXboxControl);
		// isStandardControl follows enum order: it is true for pitch, for brake and for every
		// value declared between them.
		Host.Set(e, "isStandardControl", p >= InputHandler.PlayerControlParameter.pitch && p <= InputHandler.PlayerControlParameter.brake);
		Host.Set(e, "selectedScaleFactor", 1.5f);
		return e;
	}

	public static void BuildMenu()
	{
		Managers();
		GUITile[] top;
		Transform tiles = Cockpit(out top);
		// The cast holds because Cockpit puts the OptionControls tile at index 3.
		OptionControl control = (OptionControl)top[3];
		// The effigy stays at the origin, tagged Player, with NoPhysics set through the field
		// pairs.
		Player effigy = Add<Player>(Obj("Effigy", null, "Player"), "NoPhysics", true);
		Parts(effigy, "Wing_Left", "Wing_Right", "Aileron_Left", "Aileron_Right", "Airbrake_Left", "Airbrake_Right");
		Add<PlaneController>(effigy.gameObject);

		PlayButton play = Tile<PlayButton>("PlayButton", tiles, 40, 20);
		OptionPlay optionPlay = Tile<OptionPlay>("OptionPlay", tiles, 180, 20);
		Host.Set(optionPlay, "hacks", new GUITile.Hacks { overrideTexture = Texs(1) });
		GUITile_SlideShow.Tab.Slide endless = new GUITile_SlideShow.Tab.Slide { name = "ENDLESS", transition = GUIMain.Transition.startEndless, StaggeredLerpObjects = new GUITile_SlideShow.Tab.Slide.StaggeredLerpObject[0], _layouttext = new GUITile_SlideShow.Tab.Slide.LayoutText[0] };
		endless.cameraFollowTarget = Effigy_Camera.FollowTargetIndex.Turntable_Camera;
		// salvo starts from endless's values, then gets its own name, transition and camera
		// target.
		GUITile_SlideShow.Tab.Slide salvo = endless; salvo.name = "SALVO"; salvo.transition = GUIMain.Transition.startSalvo; salvo.cameraFollowTarget = Effigy_Camera.FollowTargetIndex.Left_Aileron;
		// The inactive text object serves the slide show as the template for its text layers.
		GUIText layerText = Text("MultiplaneText"); layerText.gameObject.SetActive(false);
		GUITile_SlideShow slides = Tile<GUITile_SlideShow>("SlideShow", optionPlay.transform, 0, 0,
			"tabs", new[] { new GUITile_SlideShow.Tab { name = "MODES", slides = new[] { endless, salvo } } },
			"_gamePreview", Preview("GamePreview"), "_previewBackground", Pic("PreviewBackground"), "_textLayerPrefab", layerText.gameObject,
			"_textLayerCount", 4, "_staggeredFaderCount", 3);
		slides.hacks.easyDPadAdjustments = slides.hacks.horizontalDPadAdjustments = true;
		// The menu's row leaves out the pause tile: Play, Modes, Acoustics, Optics, Controls.
		Row(play, optionPlay, top[1], top[2], control);
		Column(optionPlay, slides);
		play.hacks.permanentTile = true;
		Host.Set(Find<GUIMain>(), "defaultFocus", play);
		Help(play, "Play", "Start a flight"); Help(optionPlay, "Modes", "Pick a game mode");

		GUIText hiscore = Text("HiScore", null, "", 24), version = Text("Version", null, "", 12), user = Text("UserName", null, "", 12), quit = Text("QuitNotifier", null, "", 20);
		GUIText[] credits = new GUIText[4];
		// The four credit texts start disabled.
		for (int i = 0; i < credits.Length; i++) { credits[i] = Text("Credits" + i); credits[i].enabled = false; }
		TextScroller scroller = Add<TextScroller>("Credits", null, "guiTexts", credits, "textEntries", new[] {
			new TextScroller.TextEntry { text = "stratO", fontSize = 48, entrySpacing = 40, bold = true },
			new TextScroller.TextEntry { text = "Thanks for playing", fontSize = 24, entrySpacing = 30 } });
		Add<GUIMainMenu>("GUIMainMenu", null, "hiscoretext", hiscore, "versiontext", version, "usernameText", user, "creditsScroller", scroller, "quitNotifier", quit);

		TitleTexture.TitleLayout[] layouts = new TitleTexture.TitleLayout[5];
		// The first title layout has no tile. The others follow Acoustics, Controls, Optics and
		// Modes.
		GUITile[] titleTiles = { null, top[1], control, top[2], optionPlay };
		for (int i = 0; i < layouts.Length; i++)
			layouts[i] = new TitleTexture.TitleLayout { tile = titleTiles[i], textures = new[] { new TitleTexture.AnchoredTexture { texture = Tex(), anchor = new Vector2(0.5f, 0.5f) } }, positionScaleAdjustment = new Rect(0, 0, 1, 1) };
		Add<TitleTexture>(Pic("TitleTexture").gameObject, "titleLayouts", layouts);

		GameObject cam = Obj("MenuCamera", null, "MainCamera");
		Add<Camera>(cam); Add<AudioSource>(cam, "clip", Host.Clip("MenuMusic", 60f)); Effects(cam);
		GameObject dark = Obj("DarkSpotBG", cam.transform);
		Add<MeshRenderer>(dark).material = Host.Material();
		Add<MenuMainCamera>(cam, "DarkSpotBG", dark);
		Add<ControlSelectionListener>("ControlSelectionListener", null, "activated", true, "targetAnimator", Add<Animator>(Obj("ControllerPick")));
		Add<GUI_VanishingPoint>("GUI_VanishingPoint");

		// the effigy's camera, rendering the slides' preview and the mapping preview: its follow targets in FollowTargetIndex order
		Transform orbit = Obj("Turntable_Camera", Add<CameraTurntable>("Turntable").transform).transform;
		orbit.localPosition = new Vector3(0, 1, -4);
		orbit.LookAt(effigy.transform);
		// The Parts call above must run first, because it is what sets effigy.Aileron_Left.
		Add<Effigy_Camera>(Add<Camera>("Effigy_Camera").gameObject, "_followTargets", new[] { new Effigy_Camera.FollowTarget(), new Effigy_Camera.FollowTarget { transform = orbit },
			new Effigy_Camera.FollowTarget { transform = effigy.Aileron_Left, fov = 30 } });
	}

	static void Help(GUITile tile, string text, string extended)
	{
		// The HelpPopup is the one Cockpit made, so Cockpit must run before any Help call. Fill
		// left languages empty, so the first call creates language 0.
		HelpPopup help = Find<HelpPopup>();
		if (help.languages.Length == 0) help.languages = new[] { new HelpPopup.Language { popups = new HelpPopup.Popup[0] } };
		HelpPopup.Popup[] popups = help.languages[0].popups;
		// Array.Resize allocates a new array and copies into it, so it has to be stored back into
		// the language. Each call appends one popup, in call order.
		Array.Resize(ref popups, popups.Length + 1);
		popups[popups.Length - 1] = new HelpPopup.Popup { targetTile = tile, text = text, extendedText = extended, textColor = Color.white, backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f), anchor = new Vector2(0.5f, 1f) };
		help.languages[0].popups = popups;
	}

	// The main camera's image effects, which the options switch.
	static void Effects(GameObject cam)
	{
		// The sun is a separate root object at the origin.
		Add<SunShafts>(cam, "sunTransform", Obj("Sun").transform);
		Add<Bloom>(cam); Add<FastBloom>(cam); Add<AmbientObscurance>(cam); Add<NoiseAndGrain>(cam); Add<Vignetting>(cam); Add<AlphaSortedGlobalFog>(cam);
	}

	/// <summary>
	/// Returns the first active loaded object of type T, or null when there is none.
	/// </summary>
	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	// The older menu: MainMenuGUI's Play, Tutorial, About and Exit buttons.
	public static void BuildOldMenu()
	{
		// The older menu also starts with Managers but uses no cockpit tiles.
		Managers();
		Add<VirtualUIReticleHUD>(Pic("Reticle").gameObject);
		GameObject cam = Obj("MenuCamera", null, "MainCamera");
		Add<Camera>(cam);
		MainMenuGUI menu = Add<MainMenuGUI>("MainMenuGUI", null, "musicSource", Add<AudioSource>(cam, "clip", Host.Clip("MenuMusic", 60f)));
		Parts(menu, "hiscoretext", "versiontext", "blackScreen", "titlelogo", "vignette", "button_play", "label_play", "button_tutorial", "label_tutorial",
			"button_about", "label_about", "button_exit", "label_exit");
		// GetComponentsInChildren includes the menu's own object and every child that Parts made.
		foreach (GUITexture g in menu.GetComponentsInChildren<GUITexture>()) g.texture = Tex();
		// The labels exist only after Parts has created and assigned them.
		menu.label_play.text = "PLAY"; menu.label_tutorial.text = "TUTORIAL"; menu.label_about.text = "ABOUT"; menu.label_exit.text = "EXIT";
	}

	// What each flying scene holds: the cockpit, the plane, the chase camera, its level part, the HUDs and the music.
	static void Flight(Action<Player> level)
	{
		Managers();
		GUITile[] top;
		Cockpit(out top);
		// In flight, the pause tile joins the row and takes the default focus.
		Row(top);
		Host.Set(Find<GUIMain>(), "defaultFocus", top[0]);

		// the plane
		GameObject plane = Obj("Player", null, "Player");
		// The plane starts 100 units above the origin; Targets places the drone relative to that
		// position.
		plane.transform.position = new Vector3(0, 100, 0);
		Add<Rigidbody>(plane, "mass", 1f, "drag", 0.1f, "angularDrag", 2f);
		Add<BoxCollider>(plane, "size", new Vector3(1f, 0.2f, 1.5f));
		Add<AudioSource>(plane);
		Player player = Add<Player>(plane);
		Host.Set(player, "aerodynamics", new Player.Aerodynamics { Wing_Drag_Strength = 1, Wing_Accel_Strength = 0.5f, Wing_Lift_Strength = 1, Keel_Drag_Strength = 0.5f, Keel_Deflection_Strength = 0.5f,
			Aileron_Deflection_Strength = 1, Airbrake_Deflection_Strength = 1, Autolevel_Torque_Strength = 0.1f, Overall_Drag_Strength = 0.01f, Overall_Angular_Drag_Strength = 1, Ground_Effect_Strength = 1,
			Ground_Effect_AntiDrag_Strength = 2, Wing_Drag_DragPoint = new Vector3(0, 0, -0.25f), Aileron_Left_DragPoint = new Vector3(-0.5f, 0, -0.5f), Aileron_Right_DragPoint = new Vector3(0.5f, 0, -0.5f) });
		Host.Set(player, "engine", new Player.Engine { maxFuel = 3, fuel = 3 });
		Parts(player, "Wing_Left", "Wing_Right", "Wing_Left_DragPoint", "Wing_Right_DragPoint", "Wing_Left_LiftPoint", "Wing_Right_LiftPoint",
			"Aileron_Left", "Aileron_Right", "Airbrake_Left", "Airbrake_Right", "SubShell", "FuelGauge", "ShockCone", "ThrusterJet", "BoosterCone",
			"PaperStrike", "PaperSpark", "GravelBlaster", "ScrapeTrail", "Contrail_Left", "Contrail_Right", "TrajectoryRing", "PlayerRing", "RollPointer");
		// SubShell holds the blank material that Mesh gave it, and this sets a texture on it.
		player.SubShell.renderer.sharedMaterial.mainTexture = Tex();
		Add<CBSwapper>(player.SubShell.gameObject, "bSideShader", Host.Shader("bSide"));
		// transform.Find works by the child names Parts gave.
		foreach (string jet in new[] { "ThrusterJet", "BoosterCone" }) Add<AudioSource>(plane.transform.Find(jet).gameObject);
		Add<ParticleSystem>(plane.transform.Find("GravelBlaster").gameObject);
		Add<PlaneController>(plane);
		GameObject message = Obj("FlyingMessage", plane.transform);
		Add<SpriteRenderer>(message);
		GameObject shade = Prefab("GUIShade");
		Parts(Add<GUIShade>(shade), "bgTexture", "label", "indicatorRing", "indicatorText");
		// The plane pools six copies of the GUIShade prefab.
		Add<ObjectPool>(plane, "poolObject", shade, "Length", 6);
		Add<StuntTracker>(plane, "_flyingMessage", Add<FlyingMessage>(message, "_sprites", new[] { Host.Sprite(), Host.Sprite(), Host.Sprite() }));
		LaserPointer laser = Add<LaserPointer>(plane);
		Part<Light>(laser, "LaserDot"); Part<SpriteRenderer>(laser, "LaserGateDot"); Part<LineRenderer>(laser, "Laser"); Part<MeshRenderer>(laser, "LaserShell");
		Parts(Add<InputDisplayHUD>("InputDisplayHUD"), "_guitexture_leftAileron", "_guitexture_rightAileron", "_guitexture_leftAileron_", "_guitexture_rightAileron_",
			"_guitexture_leftAirbrake", "_guitexture_rightAirbrake", "_guitexture_leftWingTuck", "_guitexture_rightWingTuck");

		// the chase camera
		GameObject cam = Obj("ChaseCamera", null, "MainCamera");
		Add<Camera>(cam); Add<AudioSource>(cam, "clip", Host.Clip("Wind", 10f)); Add<AudioReverbZone>(cam);
		Effects(cam);
		// Vignetting already exists because Effects ran first, so GetComponent finds it.
		ChaseCamera chase = Add<ChaseCamera>(cam, "electronController", Add<Electron>(cam), "vignetFX", cam.GetComponent<Vignetting>(), "ChaseTarget", plane.transform, "pillarMaterial", pillarMaterial);
		Parts(chase, "skyParticles", "KeyLight", "BounceLight", "DarkSpotBG");
		Mesh(chase.transform.Find("DarkSpotBG").gameObject);
		GameObject grid = Obj("ParticleGrid");
		Add<particle3DGrid>(grid, "particles", Add<ParticleSystem>(grid), "player", plane.transform);

		// The level builder runs once the plane and chase camera exist, and before the proximity,
		// score and music objects are made.
		level(player);

		GameObject warning = Prefab("ProximityWarning");
		// A zero alpha makes clearWhite a fully transparent white.
		Mesh(warning); Add<AudioSource>(warning); Add<ProximityWarning>(warning, "clearWhite", new Color(1, 1, 1, 0));
		GameObject proximity = Obj("ProximityManager");
		Add<ObjectVisPool>(proximity, "poolObject", warning, "Length", 8);
		Add<ProximityManager>(proximity);

		Parts(Add<ScoreHUD>("ScoreHUD", null, "fadeColor", new Color(1, 1, 1, 0.5f), "brightColor", Color.white), "bsideTimerScore", "stuntScore", "ringScore", "ringHighScore", "phrase", "divider");
		Parts(Add<ScoreCard>("ScoreCard"), "card", "countText", "symbolText", "nameText", "valueText");

		MusicalScore[] scores = new MusicalScore[2];
		for (int i = 0; i < scores.Length; i++)
		{
			MusicalScore.ClipGroup[] groups = new MusicalScore.ClipGroup[3];
			for (int g = 0; g < groups.Length; g++)
			{
				// Group 0 has two variations, the second named with "bside", while groups 1 and 2
				// have one. For score 1 this gives "score1group0", "score1group0bside",
				// "score1group1" and "score1group2".
				MusicalScore.Variation[] variations = new MusicalScore.Variation[g == 0 ? 2 : 1];
				for (int v = 0; v < variations.Length; v++)
					variations[v] = new MusicalScore.Variation { clip = Host.Clip("score" + i + "group" + g + (v == 1 ? "bside" : ""), g == 1 ? 4f : 32f), loop = g != 1, scale = new[] { OptionMusic.Note._5C, OptionMusic.Note._5E, OptionMusic.Note._5G } };
				groups[g] = new MusicalScore.ClipGroup { variations = variations };
			}
			scores[i] = Add<MusicalScore>("Score" + i, null, "timeInfo", new MusicalScore.TimeInfo { drops = new MusicalScore.TimeInfo.Drop[0] }, "clipGroups", groups);
		}
		MusicChannel[] channels = new MusicChannel[3];
		// Each music channel gets its own AudioSource.
		for (int i = 0; i < channels.Length; i++) { channels[i] = Add<MusicChannel>("MusicChannel" + i); Add<AudioSource>(channels[i].gameObject); }
		Add<SuperConductor>("SuperConductor", null, "scores", scores, "channels", channels);
		InteractiveMusic stems = Add<InteractiveMusic>("InteractiveMusic", null, "player", plane.transform);
		foreach (string stem in new[] { "stage0", "stage1", "stage2", "stage3", "stage0b", "stage1b", "stage2b", "stage3b", "accent" })
		{
			// Each stem becomes a child named after an InteractiveMusic field that holds its
			// looping source.
			AudioSource source = Part<AudioSource>(stems, stem);
			source.clip = Host.Clip(stem, 8f); source.loop = true;
		}

		GameObject note = Prefab("RingNote");
		Add<AudioSource>(note); Add<RingNote>(note);
		GameObject notes = Obj("RingNoteManager");
		Add<ObjectPool>(notes, "poolObject", note, "Length", 8);
		Add<RingNoteManager>(notes);

		ColourProfile[] profiles = new ColourProfile[8];
		for (int i = 0; i < profiles.Length; i++)
		{
			// The sky colour moves from blue toward magenta by i/7. Profile 0 is pure blue,
			// profile 7 pure magenta, and profile 3 about 43% of the way.
			ColourProfile.Profile look = new ColourProfile.Profile { skyColor = Color.Lerp(Color.blue, Color.magenta, i / 7f), horizonColor = Color.white, groundColor = Color.black, skyFogColor = Color.white, horizonFogColor = Color.white, groundFogColor = Color.white };
			// The same look fills both slots of the profile array.
			profiles[i] = Add<ColourProfile>("ColourProfile" + i, null, "profile", new[] { look, look });
		}
		Add<ColourManager>("ColourManager", null, "colourProfiles", profiles);
	}

	public static void BuildEndless() { Flight(Pillars); }

	// Endless's level: a pool of pillars, each with its gate, rumble speaker, dust and ghost box.
	static void Pillars(Player player)
	{
		GameObject pillar = Prefab("Pillar", "Obstacle");
		pillar.layer = LayerMask.NameToLayer("Obstacle");
		// A kinematic rigidbody and a 16-unit box collider go on each pillar.
		Mesh(pillar).sharedMaterial = pillarMaterial; Add<BoxCollider>(pillar, "size", new Vector3(16, 16, 16)); Add<Rigidbody>(pillar, "isKinematic", true);
		// This gate is tagged "Gate". The tutorial's gate passes null and stays untagged.
		GameObject gate = Ring(pillar.transform, "Gate");
		Pillar pillarScript = Add<Pillar>(pillar, "gateObject", gate, "greebleMaterial", pillarMaterial);
		Parts(pillarScript, "rumbleSpeaker");
		// rumbleSpeaker exists only after Parts creates it, so its AudioSource is added here.
		Add<AudioSource>(pillarScript.rumbleSpeaker);
		GameObject dust = Obj("Dust", pillar.transform); Add<ParticleSystem>(dust);
		Host.Set(pillarScript, "_particleSystem", dust);
		GameObject ghost = Obj("GhostBox", pillar.transform); Mesh(ghost);
		Host.Set(pillarScript, "_ghostBox", Add<GhostBox>(ghost));
		GameObject level = Obj("EndlessLevelManager");
		// The level manager pools 32 pillars.
		Add<ObjectPool>(level, "poolObject", pillar, "Length", 32);
		Add<EndlessLevelManager>(level);
	}

	// A ring gate, named "Gate" as the plane looks for it: a trigger on the Gate layer with its bullseye and ring.
	static GameObject Ring(Transform parent, string tag)
	{
		GameObject gate = Obj("Gate", parent, tag);
		gate.layer = LayerMask.NameToLayer("Gate");
		// The trigger box is 8 by 8 across and 1 deep.
		Add<BoxCollider>(gate, "size", new Vector3(8, 1, 8), "isTrigger", true); Add<AudioSource>(gate);
		Parts(Add<Gate>(gate, "_color", Color.white), "_bullsEye", "_ring");
		return gate;
	}

	// Salvo: targets for the pillars, and a missile drone flying beside the plane.
	public static void BuildSalvo() { Flight(Targets); }
	static void Targets(Player player)
	{
		GameObject target = Prefab("SalvoTarget");
		target.layer = LayerMask.NameToLayer("Enemy");
		// The target ignores gravity and sits on the Enemy layer.
		Mesh(target); Add<BoxCollider>(target); Add<Rigidbody>(target, "useGravity", false); Add<ParticleSystem>(target);
		Add<AudioSource>(target, "clip", Host.Clip("Explosion", 3f));
		Add<SalvoTarget>(target, "maxHealth", 10f);
		GameObject level = Obj("SalvoManager");
		Add<ObjectPool>(level, "poolObject", target, "Length", 16);
		Add<SalvoManager>(level);

		// the missile prefab is laid out inactive: a missile enabled as the pool is made would never fly
		GameObject missile = Prefab("DroneMissile");
		missile.SetActive(false);
		Mesh(missile); Add<BoxCollider>(missile, "size", Vector3.one * 0.2f); Add<Rigidbody>(missile); Add<ParticleSystem>(missile); Add<AudioSource>(missile);
		Parts(Add<DroneMissile>(missile, "maxFuel", 3f, "fuel", 3f, "emptyMass", 1f, "fuelMass", 2f, "_mainEngineThrust", 60f, "damagePerShot", 20f,
			"thruster_aclip", Host.Clip("MissileThruster", 1f), "explode_aclip", Host.Clip("MissileExplosion", 2f)), "exhaust");
		GameObject drone = Obj("MissileDrone");
		// With the plane at (0,100,0), the drone starts at (3,100,-3).
		drone.transform.position = player.transform.position + new Vector3(3, 0, -3);
		Add<Rigidbody>(drone); Add<AudioSource>(drone);
		MissileDrone pilot = Add<MissileDrone>(drone);
		// Six thruster renderers are made, one per direction, each named "thruster_" plus that
		// direction.
		foreach (string side in new[] { "forward", "back", "up", "down", "left", "right" }) Part<MeshRenderer>(pilot, "thruster_" + side);
		DroneWeapon weapon = Part<DroneWeapon>(pilot, "weapon");
		Add<AudioSource>(weapon.gameObject);
		Host.Set(weapon, "fireDelay", 0.5f); Host.Set(weapon, "damagePerShot", 20f);
		// The weapon pools four missiles from the inactive prefab.
		Host.Set(weapon, "oPool", Add<ObjectPool>(weapon.gameObject, "poolObject", missile, "Length", 4));
	}

	// The tutorial: the autopilot and its HUD, the trajectory plot, the lesson sequence, the typewriter with the camera remote, practice gates.
	public static void BuildTutorial() { Flight(Lessons); }
	static void Lessons(Player player)
	{
		Add<AITutorialPlayer>("AITutorialPlayer");
		Add<TrajectoryPlotter>(player.gameObject, "target", player.transform);
		// TutorialAI sits on the player's own object.
		TutorialHUD hud = Add<TutorialHUD>("TutorialHUD", null, "playerCtrl", player, "tutorialAI", Add<TutorialAI>(player.gameObject));
		Parts(hud, "airspeed", "tutorialmessage", "lessonname", "autopilotmessage");
		// Pic leaves the position at (0,0), so the Prev button's rect starts 40 pixels in from the
		// lower left corner.
		hud.prevButton = Pic("PrevButton", hud.transform, new Rect(40, 40, 120, 60));
		// With the position set on the next line to (1, 0.5), the inset runs from 160 to 40 pixels
		// left of the right edge and from 30 below to 30 above mid-height.
		hud.nextButton = Pic("NextButton", hud.transform, new Rect(-160, -30, 120, 60));
		hud.nextButton.transform.position = new Vector3(1, 0.5f, 0); // right edge, clear of the cockpit's Pause tile
		// Each finger spot is a 64-pixel square centred on its transform's position.
		hud.leftFingerSpot = Pic("LeftFingerSpot", hud.transform, new Rect(-32, -32, 64, 64));
		hud.rightFingerSpot = Pic("RightFingerSpot", hud.transform, new Rect(-32, -32, 64, 64));

		// TutorialSequence receives the steps in this order: callout, flying message, animation
		// trigger, stage change, end.
		GameObject[] steps = { Obj("Callout"), Obj("FlyingMessage"), Obj("RemoteAnimationTrigger"), Obj("GameStageChanger"), Obj("SequenceEnd") };
		Add<Callout>(steps[0], "target", player.SubShell);
		Add<SpriteRenderer>(steps[1]); Add<FlyingMessage>(steps[1], "_sprites", new[] { Host.Sprite() });
		// The trigger sets the "Lesson" animator property to 1, and _autoAdvance is 2f.
		Add<RemoteAnimationTrigger>(steps[2], "_animator", Add<Animator>(Obj("LessonAnimator")), "_animationProperty", "Lesson", "_animationPropertyValue", 1, "_autoAdvance", 2f);
		Add<GameStageChanger>(steps[3], "gamestage", EventManager.GameStage.running);
		Add<AnimatedTutorialSequenceEnd>(steps[4]);
		Add<TutorialSequence>("TutorialSequence", null, "steps", steps);

		// Managers has already created the InputHandler, so Find returns it.
		Host.Set(Find<InputHandler>(), "tutorialNavigation", true);
		GameObject typer = Obj("TextChanger");
		Add<AudioSource>(typer);
		TextChanger.messageList[] messages = new TextChanger.messageList[3];
		messages[0].message = "Each thumb flies one wing.";
		messages[0].focusedControls = new[] { InputHandler.PlayerControlParameter.leftAileron, InputHandler.PlayerControlParameter.rightAileron };
		messages[1].message = "Both airbrakes slow you down.";
		messages[1].focusedControls = new[] { InputHandler.PlayerControlParameter.leftAirbrake, InputHandler.PlayerControlParameter.rightAirbrake };
		messages[2].message = "Now fly through the rings.";
		// The last message focuses no controls, shown by an empty array.
		messages[2].focusedControls = new InputHandler.PlayerControlParameter[0];
		Add<TextChanger>(typer, "_messageList", messages, "_textComponent", Add<UnityEngine.UI.Text>(typer), "_chaseCameraRemote", Add<ChaseCameraRemote>("ChaseCameraRemote"),
			"_options", new TextChanger.Options { activated = true, typeOnEffect = true, autoAdvance = true, autoAdvancePause = 3, charactersPerSecond = 20, cursorBlinkRate = 2, typeSound = Host.Clip("Type", 0.1f) });

		// The practice gate is a tagged prefab with a mesh. Its ring child, made by Ring with a
		// null tag, stays untagged.
		GameObject gate = Prefab("PracticeGate", "Gate");
		Mesh(gate);
		Ring(gate.transform, null);
		Add<TutorialGateSpawner>("TutorialGateSpawner", null, "GateObject", gate, "player", player.transform);
	}

	// Escape: segments placed on the bars of a tempo clock in place of the pillars, and a printed tunnel.
	public static void BuildEscape() { Flight(Tunnel); }
	static void Tunnel(Player player)
	{
		GameObject segment = Prefab("Segment", "Obstacle");
		Mesh(segment); Add<BoxCollider>(segment);
		GameObject level = Obj("EscapeLevelManager");
		Add<ObjectPool>(level, "poolObject", segment, "Length", 8);
		Add<EscapeLevelManager>(level, "_player", player.transform);
		GameObject clock = Obj("Tempo");
		// The "playOnAwake" pair replaces the false that Add set, so this loop starts when the
		// scene loads.
		Add<AudioSource>(clock, "clip", Host.Clip("EscapeLoop", 16f), "loop", true, "playOnAwake", true);
		Add<Tempo>(clock, "_timing", new Tempo.Timing { bpm = 120, signature = 4 });
		GameObject node = Prefab("TunnelNode");
		Add<TunnelNode>(node);
		GameObject tile = Prefab("TunnelTile");
		Mesh(tile);
		// The printer gets the node and tile prefabs and two octaves of noise.
		Add<TunnelPrinter>("TunnelPrinter", null, "tunnelNode", node, "tileObject", tile, "rebuild", true,
			"perlinNoiseParameters", new TunnelPrinter.PerlinNoiseParameters { octaves = 2, multiplier = 50, lacunarity = 2f, persistence = 0.5f });
	}
}
