/*
 * Tests game components one scenario per method on the EngineTest base. Each test builds objects
 * with Make, AddComponent or new GameObject and writes private serialized fields through Host.Set.
 * It then drives frames, simulated seconds, mouse, keys, typing and level loads through Host, and
 * asserts on transforms, physics, time scale, prefs and GUI state. Util and Field are the shared
 * helpers: Util prepares a disabled MapUtil-derived component with a trigger target, and Field
 * reads a private field back by reflection. Most expected numbers follow directly from the
 * settings each test makes, so changing a setting means recomputing the asserted values.
 */
using UnityEngine;
using Xunit;

public class ComponentTests : EngineTest
{
	/// <summary>
	/// Builds T on the given object when one is passed (a GameObject tests true through Unity's
	/// bool conversion) or on a fresh one from Make, parents it, and stores a Config whose
	/// triggerTarget is the target. It leaves the component disabled, which is why the trigger test
	/// can assert that activation switches these components on.
	/// </summary>
	static T Util<T>(Transform parent, Transform target, GameObject on = null) where T : MapUtil
	{
		T m = on ? on.AddComponent<T>() : Make<T>();
		m.transform.parent = parent;
		m.enabled = false;
		Host.Set(m, "config", new MapUtil.Config { triggerTarget = target });
		return m;
	}

	[Fact]
	public void MapTriggersFreezeATargetAndEaseTheGameTimeThereAndBack()
	{
		Make<EventManager>();
		Rigidbody body = Make<Rigidbody>();
		body.useGravity = false;
		body.velocity = new Vector3(0, 0, 10);
		// The remote trigger is the only component enabled by hand; freezer sits under its
		// transform, beside shares its GameObject, and slow is reached only through
		// _triggerActivateLink, so the test covers all three ways activation can reach a target.
		MU_RemoteTrigger remote = Util<MU_RemoteTrigger>(null, body.transform);
		remote.enabled = true;
		MU_ObjectFreezer freezer = Util<MU_ObjectFreezer>(remote.transform, body.transform);
		// RestoreVelocity is what lets the body get its z velocity of 10 back after deactivation,
		// instead of staying at the zero it was frozen to.
		Host.Set(freezer, "_unfreezeBehaviour", MU_ObjectFreezer.UnfreezeBehaviour.RestoreVelocity);
		Rigidbody held = Make<Rigidbody>();
		MU_ObjectFreezer beside = Util<MU_ObjectFreezer>(null, held.transform, remote.gameObject); // shares the trigger's object
		MU_TimeScaler slow = Util<MU_TimeScaler>(null, body.transform);
		Host.Set(slow, "timeScale", 0.5f);
		Host.Set(remote, "_triggerActivateLink", slow);
		// One frame runs before ActivateTargets so the components have been through their startup
		// before they are triggered.
		Host.Frame();
		remote.ActivateTargets();
		Assert.True(freezer.enabled && beside.enabled && slow.enabled && body.isKinematic && held.isKinematic);
		Assert.Equal(Vector3.zero, body.velocity);
		Host.Seconds(1);
		// The scaled time is eased, not set: after one simulated second it is expected within two
		// decimals of 0.5, and Time.timeScale follows the scripted value.
		Assert.Equal(0.5f, EventManager.scriptedEventTimeScale, 2);
		Assert.Equal(0.5f, Time.timeScale, 2);
		remote.DeactivateTargets();
		// Deactivation unfreezes both bodies and disables beside, but the trigger itself must stay
		// enabled so it can fire again.
		Assert.False(body.isKinematic || held.isKinematic || beside.enabled);
		Assert.True(remote.enabled);
		Assert.Equal(10f, body.velocity.z);
		Host.Seconds(1);
		// One second after deactivation the time scale is expected back at exactly 1, not just
		// close to it.
		Assert.Equal(1f, Time.timeScale);
		remote.ActivateTargets();
		Host.Seconds(0.25f);
		// Switching slow's GameObject off and on a quarter second into the second activation must
		// not lose the slowdown: a second later the scripted scale still reaches 0.5.
		slow.gameObject.SetActive(false);
		slow.gameObject.SetActive(true);
		Host.Seconds(1);
		Assert.Equal(0.5f, EventManager.scriptedEventTimeScale, 2);
		remote.DeactivateTargets();
		Host.Seconds(1);
		Assert.Equal(1f, EventManager.scriptedEventTimeScale);
		// A standalone TimeScaler is checked separately: with target 0.25 and transitionSpeed 3 it
		// is expected to land exactly on 0.25 within half a second of SetTimeScale.
		TimeScaler scaler = Make<TimeScaler>();
		Host.Set(scaler, "timeScale", 0.25f);
		Host.Set(scaler, "transitionSpeed", 3f);
		Host.Frame();
		scaler.SetTimeScale();
		Host.Seconds(0.5f);
		Assert.Equal(0.25f, EventManager.scriptedEventTimeScale);
	}

	/// <summary>
	/// Finds the field with NonPublic | Instance on the runtime type, so a private field declared
	/// in a base class or a misspelled name makes GetField return null and GetValue throw
	/// NullReferenceException.
	/// </summary>
	internal static object Field(object o, string name)
	{
		return o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
	}

	[Fact]
	public void GhostPrefsExampleEncryptsAndDecryptsAndAutoSaveKeepsPrefsOnDestroyAndLevelLoad()
	{
		EncryptionExample example = Make<EncryptionExample>();
		Host.Frame();
		// One frame after creation the example component is expected to have stored "savedString"
		// under "stringKey".
		Assert.Equal("savedString", GhostPrefs.GetString("stringKey", null));
		// Click and mouse positions are given as 1080 minus a distance from the top, turning a GUI
		// row measured from the top into a mouse y measured from the bottom of a 1080-pixel-tall
		// screen. This point is the button that later fills guiDecryptedString; pressing it before
		// anything is encrypted must log no errors.
		Host.Click(new Vector2(300, 1080 - 240));
		Host.Frame();
		Assert.Empty(Host.errors);
		Host.Mouse(new Vector2(200, 1080 - 175));
		Host.Type("paper plane");
		Host.Frame();
		// The click at x 150 encrypts the typed text; the result must differ from the plain text
		// and decrypt back to it through GhostPrefs.DecryptString.
		Host.Click(new Vector2(150, 1080 - 240));
		Host.Frame();
		string cipher = (string)Field(example, "encryptedString");
		Assert.NotEqual("paper plane", cipher);
		Assert.Equal("paper plane", GhostPrefs.DecryptString(cipher));
		Host.Frame();
		Host.Click(new Vector2(300, 1080 - 240));
		Host.Frame();
		Assert.Equal("paper plane", Field(example, "guiDecryptedString"));

		Host.AddScene("Next", () => { });
		GhostPrefsAutoSave autosave = Make<GhostPrefsAutoSave>();
		Object.DontDestroyOnLoad(autosave.gameObject);
		GhostPrefs.SetInt("rings", 7);
		Host.Frame();
		// Setting a value and running a frame must not write prefsFile yet; the file is expected
		// to appear only once a level load happens with the autosave object kept alive by
		// DontDestroyOnLoad.
		Assert.False(System.IO.File.Exists(prefsFile));
		Host.LoadLevel("Next");
		Host.Frame();
		Assert.True(System.IO.File.Exists(prefsFile));
		// stunts is set only after the level-load save, so the test reads 3 after Host.Reset as
		// evidence that destroying the autosave object saved the prefs again.
		GhostPrefs.SetInt("stunts", 3);
		Object.Destroy(autosave.gameObject);
		Host.Frame();
		Host.Reset();
		Assert.Equal(7, GhostPrefs.GetInt("rings", 0));
		Assert.Equal(3, GhostPrefs.GetInt("stunts", 0));
	}

	[Fact]
	public void TurntableTurnsConstrainedCopiesAndLightKeepsItsOffsetAimedAtTheTarget()
	{
		TutorialTests.MainCamera().transform.position = new Vector3(0, 0, 0);
		CameraTurntable turntable = Make<CameraTurntable>();
		Transform target = new GameObject("target").transform;
		target.position = new Vector3(1, 2, 20);
		target.rotation = Quaternion.Euler(0, 30, 0);
		ConstrainedTransform copy = Make<ConstrainedTransform>();
		copy.constrainedTarget = target;
		lightMover light = Make<lightMover>();
		light.target = target;
		light.distance = 10; light.altitude = 5; light.right = 2;
		Host.Seconds(1);
		// After one simulated second the turntable's yaw is expected at 45 degrees, to one
		// decimal.
		Assert.Equal(45f, turntable.transform.eulerAngles.y, 1);
		Assert.Equal(target.position, copy.transform.position);
		Assert.Equal(30f, copy.transform.eulerAngles.y, 3);
		// The expected (2, 5, 10) is (right, altitude, distance) as set, with the main camera
		// placed at the origin above.
		Assert.Equal(new Vector3(2, 5, 10), light.transform.position);
		// The light must face the target: its forward and the normalized direction to the target
		// differ by a vector of length zero to three decimals.
		Assert.Equal(0f, ((target.position - light.transform.position).normalized - light.transform.forward).magnitude, 3);
	}

	[Fact]
	public void EndlessLaysTheGridParticlesAroundThePointAheadOfThePlane()
	{
		Play("Endless");
		Host.Seconds(3);
		ParticleSystem.Particle[] p = new ParticleSystem.Particle[100];
		// More than 26 particles are required so that p[26] below holds a real particle.
		Assert.True(GameObject.Find("ParticleGrid").particleSystem.GetParticles(p) > 26);
		Transform plane = Player.player.transform;
		Vector3 ahead = plane.position + plane.forward * 4f;
		// The point 4 units ahead of the plane is snapped to the 4-unit grid. For example, ahead =
		// (0, 0, 4) gives (0, 0, 1) after dividing by 4, so centre = (0, 0, 4). Mathf.Round rounds
		// halves to even, so an ahead.x of 10 (10 / 4 = 2.5) snaps to 8, not 12.
		Vector3 centre = new Vector3(Mathf.Round(ahead.x / 4), Mathf.Round(ahead.y / 4), Mathf.Round(ahead.z / 4)) * 4;
		Assert.Equal(centre + new Vector3(-8, -8, -8), p[0].position);
		Assert.Equal(centre + new Vector3(-4, -8, -4), p[26].position);
	}

	[Fact]
	public void MultiSpriteShowsSpriteByIndexAndNegativeHides()
	{
		SpriteRenderer sr = Make<SpriteRenderer>();
		MultiSprite multi = sr.gameObject.AddComponent<MultiSprite>();
		Sprite[] sprites = { Host.Sprite(), Host.Sprite() };
		Host.Set(multi, "sprites", sprites);
		Host.Frame();
		// After the first frame, with no sprite chosen yet, the renderer is expected to be off.
		Assert.False(sr.enabled);
		// Index 3 with only two sprites must still show a sprite, sprites[1]; 3 is both past the
		// end and odd, so clamping and wrapping would both give 1.
		multi.SetSprite(3);
		Assert.True(sr.enabled);
		Assert.Same(sprites[1], sr.sprite);
		// A negative index both disables the renderer and clears its sprite.
		multi.SetSprite(-1);
		Assert.False(sr.enabled);
		Assert.Null(sr.sprite);
	}

	[Fact]
	public void RepliTileSpawnerLaysTheBarsOfARandomTileAroundItsOpening()
	{
		GameObject tile = new GameObject("tile");
		// The template tile sits at x 0 and z -100 while the spawner is at x 5, so the spawned
		// copy can be told apart from the template by its x of 5.
		tile.transform.position = new Vector3(0, 0, -100);
		tile.AddComponent<RepliTile>();
		RepliTile_PassageCap cap = tile.AddComponent<RepliTile_PassageCap>();
		cap.top = Make<MeshRenderer>("top").transform; cap.bottom = Make<MeshRenderer>("bottom").transform;
		cap.left = Make<MeshRenderer>("left").transform; cap.right = Make<MeshRenderer>("right").transform;
		foreach (Transform t in new[] { cap.top, cap.bottom, cap.left, cap.right }) t.parent = tile.transform;
		RepliTile_Spawner spawner = Make<RepliTile_Spawner>();
		spawner.transform.position = new Vector3(5, 0, 0);
		spawner.Tiles = new System.Collections.Generic.List<GameObject> { tile };
		Host.Frames(2);
		RepliTile_PassageCap made = System.Array.Find(Object.FindObjectsOfType<RepliTile_PassageCap>(), c => c.transform.position.x == 5);
		Assert.True(made.GetComponent<RepliTile>().inner);
		Assert.Equal(new Vector3(-1, 1, 0), made.top.localPosition);
		Assert.Equal(new Vector3(1, -1, 0), made.bottom.localPosition);
		// The bar scales are tied to the random outer widths rather than fixed numbers: with
		// outerRight 1.5 and outerTop 3, for example, the top bar must be scaled (3.5, 3, 1) and
		// the left bar's x must be 5.
		Assert.Equal(new Vector3(2 + made.outerRight, made.outerTop, 1), made.top.localScale);
		Assert.Equal(new Vector3(2 + made.outerTop, made.outerLeft, 1), made.left.localScale);
		Assert.InRange(made.outerLeft, 0, 4);
	}

	[Fact]
	public void PillarScaleAndPivotDriveShaderColliderAndTopAndTypePicksTheMaterial()
	{
		MeshRenderer r = Make<MeshRenderer>("Pillar");
		PillarController pillar = r.gameObject.AddComponent<PillarController>();
		BoxCollider box = r.gameObject.AddComponent<BoxCollider>();
		Transform top = new GameObject("top").transform;
		Material[] mats = { Host.Material(), Host.Material(), Host.Material(), Host.Material() };
		// The materials are named Pillar0 to Pillar3 so the chosen one can be recognised by name:
		// Glass is expected to pick index 1 and Shell index 2. StartsWith allows a suffix after
		// the name.
		for (int i = 0; i < mats.Length; i++) mats[i].name = "Pillar" + i;
		r.sharedMaterial = mats[0];
		Host.Set(pillar, "_pillarTop", top);
		Host.Set(pillar, "_boxCollider", box);
		Host.Set(pillar, "_materials", mats);
		Host.Set(pillar, "_modelCenter", new Vector3(0, 0, 5));
		Host.Set(pillar, "_modelSize", new Vector3(2, 2, 10));
		pillar.material = PillarController.MaterialType.Glass;
		Host.Frame();
		Assert.StartsWith("Pillar1", r.sharedMaterial.name);
		pillar.scale = new Vector3(1, 1, 2);
		pillar.pivot = new Vector3(0, 0, 1);
		Assert.Equal(new Vector4(1, 1, 2, 1), r.sharedMaterial.GetVector("_VertexScale"));
		Assert.Equal(new Vector4(0, 0, 1, 1), r.sharedMaterial.GetVector("_PivotPoint"));
		// The collider size is the model size scaled per axis, (2, 2, 10) times (1, 1, 2) = (2, 2,
		// 20). The top's z of 17 equals the box centre z of 7 plus half the box height of 20.
		Assert.Equal(new Vector3(2, 2, 20), box.size);
		Assert.Equal(new Vector3(0, 0, 7), box.center);
		Assert.Equal(new Vector3(0, 0, 17), top.localPosition);
		pillar.material = PillarController.MaterialType.Shell;
		Host.Frame();
		Assert.StartsWith("Pillar2", r.sharedMaterial.name);
		// After switching to Shell, the new material must carry the same _VertexScale and
		// _PivotPoint, with w fixed at 1.
		Assert.Equal(new Vector4(1, 1, 2, 1), r.sharedMaterial.GetVector("_VertexScale"));
		Assert.Equal(new Vector4(0, 0, 1, 1), r.sharedMaterial.GetVector("_PivotPoint"));
	}

	[Fact]
	public void TrajectoryPlotStopsAtTheFirstWallAndFlagMasksBits()
	{
		Rigidbody body = Make<Rigidbody>();
		body.velocity = new Vector3(0, 10, 10);
		BoxCollider wall = Make<BoxCollider>();
		wall.transform.position = new Vector3(0, 0, 5);
		wall.size = new Vector3(10, 100, 1);
		TrajectoryPlotter plot = Make<TrajectoryPlotter>();
		plot.target = body.transform;
		Make<Camera>();
		Host.Frame();
		Assert.Equal(28, Field(plot, "_trajectoryLength"));
		// At t = 1 with vertical speed 10 and gravity 9.81 the plotted height is 10 - 9.81 / 2 =
		// 5.095, checked to three decimals.
		Assert.Equal(10f - 9.81f / 2, plot.PlotTrajectoryAtTime(Vector3.zero, body.velocity, 1f).y, 3);
		// Flag holds its value across calls and takes bit masks, not bit indices. Starting from 5
		// (101): TurnOn(2) gives 7 (111), TurnOff(1) gives 6 (110), Toggle(4) gives 2 (010).
		// Check(3) is false on 010, so every bit of the mask must be set.
		Flag flag = new Flag(5);
		Assert.Equal(7, flag.TurnOn(2));
		Assert.Equal(6, flag.TurnOff(1));
		Assert.Equal(2, flag.Toggle(4));
		Assert.True(flag.Check(2));
		Assert.False(flag.Check(3));
	}

	[Fact]
	public void ShadeTestShowsASampleStuntThenItsRating()
	{
		Make<Player>().enabled = false;
		Host.Set(TutorialTests.Off<GUIMain>(new GameObject("GUIMain")), "progressRingTextures", new[] { Host.Texture(1, 1) });
		GUIShade_Test shade = Make<GUIShade_Test>();
		foreach (string n in new[] { "bgTexture", "indicatorRing" }) Host.Set(shade, n, Make<GUITexture>());
		foreach (string n in new[] { "label", "indicatorText" }) Host.Set(shade, n, Make<GUIText>());
		shade.BackgroundColor = new Gradient();
		var seen = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 600; i++)
		{
			Host.Frame();
			// Only distinct messages are recorded, in order of first appearance, so repeats of the
			// same banner over the 600 frames are ignored.
			if (shade.message != null && !seen.Contains(shade.message)) seen.Add(shade.message);
		}
		string[] banners = { "BARREL ROLL", "BACKFLIP", "FRONTFLIP", "NEAR MISS" }, ratings = { "GOOD! +100", "GREAT! +200", "EXCELLENT! +300", "SUPER! +400" };
		// Banners and ratings are paired by index, e.g. "BACKFLIP" must be followed by "GREAT!
		// +200". A first message that is no banner gives IndexOf -1 and fails the test with an
		// index exception. The third message must be a banner other than the first.
		Assert.Equal(ratings[System.Array.IndexOf(banners, seen[0])], seen[1]);
		Assert.Contains(seen[2], banners);
	}

	[Fact]
	public void EffigyCameraFollowsThePreviewTargetAndTheCursorFollowsTheMouseAndFades()
	{
		TutorialTests.Options();
		Camera cam = Make<Camera>();
		cam.targetTexture = new RenderTexture(64, 64, 16);
		Transform stand = new GameObject("stand").transform;
		stand.position = new Vector3(0, 5, -10);
		Effigy_Camera effigy = cam.gameObject.AddComponent<Effigy_Camera>();
		Host.Set(effigy, "_followTargets", new[] { new Effigy_Camera.FollowTarget(), new Effigy_Camera.FollowTarget { transform = stand, fov = 40 } });
		// Turntable_Camera is expected to select the second entry, so the camera must end at the
		// stand's position with a field of view of 40; the first entry is left empty.
		Effigy_Camera._followTarget = Effigy_Camera.FollowTargetIndex.Turntable_Camera;
		GUICursor cursor = Make<GUICursor>();
		RectTransform rect = cursor.gameObject.AddComponent<RectTransform>();
		UnityEngine.UI.Image image = cursor.gameObject.AddComponent<UnityEngine.UI.Image>();
		Host.Set(cursor, "rectTransform", rect);
		Host.Set(cursor, "cursorImage", image);
		cursor.visible = true;
		Host.Mouse(new Vector2(300, 200));
		Host.Seconds(0.5f);
		Assert.True(image.enabled);
		Assert.Equal(1f, image.color.a);
		// The cursor's rect follows the mouse in screen pixels: mouse (300, 200) gives position
		// (300, 200, 0), with the image fully opaque half a second after being made visible.
		Assert.Equal(new Vector3(300, 200, 0), rect.position);
		cursor.visible = false;
		Host.Seconds(2);
		// Two seconds after hiding, the cursor image is expected to have faded out and been
		// disabled.
		Assert.False(image.enabled);
		Assert.True(cam.enabled);
		Assert.Equal(stand.position, cam.transform.position);
		Assert.Equal(40f, cam.fieldOfView, 2);
	}

	[Fact]
	public void VanishingPointTurnsTheCameraAwayFromTheOpenTiles()
	{
		Camera cam = TutorialTests.MainCamera();
		GUIMain main = TutorialTests.Off<GUIMain>(new GameObject("GUIMain"));
		GameObject go = new GameObject("tile");
		go.AddComponent<GUITexture>().pixelInset = new Rect(0, 0, 100, 100);
		go.transform.position = new Vector3(0.5f, 0.5f, 0);
		// The tile's texture is a 100 by 100 pixel inset at viewport centre with zero scale, so
		// its on-screen rectangle comes from the inset alone.
		go.transform.localScale = Vector3.zero;
		GUITile tile = TutorialTests.Off<GUITile>(go);
		tile.textures = new[] { Host.Texture(1, 1) };
		main.GUIActive = true;
		main.currentOpenedParent = tile;
		Make<EventManager>();
		Make<GUI_VanishingPoint>();
		Host.Frame();
		tile.visible = true;
		Host.Seconds(3);
		// After three seconds the GUI corner is expected at (960, 540), half of a 1920 by 1080
		// screen, and the camera must look to the right (forward.x above 0.15) and slightly down
		// (forward.y below -0.08).
		Assert.Equal(new Vector2(960, 540), GUI_VanishingPoint.gui_vanishingpoint.GUICorner);
		Assert.True(cam.transform.forward.x > 0.15f && cam.transform.forward.y < -0.08f);
	}

	[Fact]
	public void ReticleMovesBetweenGUIInfoNeighboursOnTheMenu()
	{
		VirtualUIReticleHUD reticle = null;
		GUITexture first = null, east = null;
		Host.AddScene("Menu", () =>
		{
			TutorialTests.Inputs();
			first = Make<GUITexture>();
			east = Make<GUITexture>();
			east.transform.position = new Vector3(0.7f, 0.2f, 0);
			first.gameObject.AddComponent<GUIInfo>().eastGUI = east;
			reticle = Make<GUITexture>().gameObject.AddComponent<VirtualUIReticleHUD>();
			reticle.highlightedGUI = first;
			reticle.reticleEnabled = true;
		});
		Host.LoadLevel("Menu");
		Host.Frames(2);
		// Each right-arrow press is held for three frames and released for three. After the first
		// press the reticle is expected to be active but still on first; only the second press
		// moves it to east.
		GUITexture[] expect = { first, east };
		for (int i = 0; i < 2; i++)
		{
			Host.Key(KeyCode.RightArrow, true);
			Host.Frames(3);
			Host.Key(KeyCode.RightArrow, false);
			Host.Frames(3);
			Assert.True(reticle.reticleActive && reticle.highlightedGUI == expect[i]);
		}
		// The reticle ends at east's viewport x of 0.7, so it moves onto the highlighted texture
		// rather than only changing the highlight.
		Assert.Equal(0.7f, reticle.transform.position.x);
	}
}
