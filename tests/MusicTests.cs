/*
 * Exercises the music that plays in flight and in the menu: SuperConductor's layered scores on
 * three channels, the change of score once the ring count passes 500, the B-side, slow-motion
 * ducking, the Endless scene's InteractiveMusic stems, the menu camera's music and pooled ring
 * notes. The helpers build only what each piece reads: the ring-note tiles, a disabled plane, and
 * a conductor holding two three-group scores at 120 bpm. Host.Seconds and Host.Frames move time
 * forward between asserts. The constructor resets the static option and event state that every
 * test shares.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MusicTests : EngineTest
{
	public MusicTests()
	{
		// These statics outlive a test, so each run starts with sound and music on at full level,
		// normal time scale, nothing paused, no B-side or accent, and the game stage running.
		OptionMusic.music = OptionSound.sound = true;
		OptionMusic.musicLevel = OptionSound.soundLevel = 1f;
		EventManager.playerTimeScale = 1f;
		EventManager.paused = SuperConductor._bSideActive = InteractiveMusic.playAccent = false;
		EventManager.gamestage = EventManager.GameStage.running;
	}

	static AudioClip[] Clips(string name, int n, float seconds = 1f)
	{
		// Builds n clips named name0 to name(n-1), each of the given length; the trailing index
		// lets an assert read from a clip name which slot played.
		return Enumerable.Range(0, n).Select(i => Host.Clip(name + i, seconds)).ToArray();
	}

	static T Tile<T>() where T : GUITile
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<GUITexture>();
		T tile = go.AddComponent<T>();
		// The tile stays disabled so its own Update does not run; only the fields the tests need
		// are filled in.
		tile.enabled = false;
		Host.Set(tile, "textures", new[] { Host.Texture(1, 1) });
		return tile;
	}

	// The options' ring-note tiles, as the menu holds them (awake, not shown).
	static OptionMusic Notes()
	{
		// A disabled GUIMain and a NoteClearButton are made before the OptionMusic tile is set up.
		Make<GUIMain>().enabled = false;
		Tile<NoteClearButton>();
		OptionMusic om = Tile<OptionMusic>();
		Host.Set(om, "_indicatorText", Make<GUIText>());
		// There are 21 note clips and 21 bull's-eye clips, one for each ring-note slot, but only
		// two cymbals.
		Host.Set(om, "ringNotes", Clips("note", 21));
		Host.Set(om, "ringBullsEyeNotes", Clips("bull", 21));
		Host.Set(om, "ringCymbals", Clips("cymbal", 2));
		return om;
	}

	static Player Plane()
	{
		// The plane exists with a Rigidbody, but its Player component is disabled.
		Player p = Make<Player>();
		p.gameObject.AddComponent<Rigidbody>();
		p.enabled = false;
		return p;
	}

	static MusicalScore.Variation Var(string name, float seconds, bool loop, params OptionMusic.Note[] scale)
	{
		return new MusicalScore.Variation { clip = Host.Clip(name, seconds), loop = loop, scale = scale };
	}

	static MusicalScore Score(string name, params OptionMusic.Note[] scale)
	{
		MusicalScore s = Make<MusicalScore>(name);
		s.timeInfo = new MusicalScore.TimeInfo();
		// Each score has three clip groups. Group 0 holds two looping 64 s main variations that
		// carry the ring scale, group 1 a single 4 s rise, and group 2 a looping 64 s dub layer.
		s.clipGroups = new[] {
			new MusicalScore.ClipGroup { variations = new[] { Var(name + "A", 64f, true, scale), Var(name + "B", 64f, true, scale) } },
			new MusicalScore.ClipGroup { variations = new[] { Var(name + "Rise", 4f, false) } },
			new MusicalScore.ClipGroup { variations = new[] { Var(name + "Dub", 64f, true) } } };
		return s;
	}

	// 120 bpm in 4/4: a beat is 0.5 s, a bar 2 s, a measure 8 s.
	static SuperConductor Conductor(out AudioSource[] channels)
	{
		SuperConductor sc = Make<SuperConductor>();
		// The first score's scale has two notes and the second's has one, so a change of score
		// shows up in OptionMusic.ringNoteList.
		sc.scores = new[] { Score("first", OptionMusic.Note._4G, OptionMusic.Note._5C), Score("second", OptionMusic.Note._5D) };
		// There are three channels, each with its own AudioSource, returned in the same order.
		// Index 0 plays the main loop, 1 the rise and 2 the dub, which is how the asserts read
		// them.
		MusicChannel[] ch = Enumerable.Range(0, 3).Select(i => { MusicChannel c = Make<MusicChannel>("channel" + i); c.gameObject.AddComponent<AudioSource>(); return c; }).ToArray();
		Host.Set(sc, "channels", ch);
		channels = ch.Select(c => c.audio).ToArray();
		return sc;
	}

	/// <summary>
	/// A source that is not playing reads as "-", so the asserts compare what can be heard rather
	/// than which clip is assigned.
	/// </summary>
	static string Name(AudioSource a) { return a.isPlaying ? a.clip.name : "-"; }

	[Fact]
	public void ScoreStartsItsLayersAndCountsTheBeatsTheAfterburnerWaitsFor()
	{
		OptionMusic.musicLevel = 0.8f;
		Notes();
		Plane();
		AudioSource[] ch;
		SuperConductor sc = Conductor(out ch);
		Host.Seconds(2.6f);
		Assert.Equal(new[] { "firstA", "-", "firstDub" }, ch.Select(Name));
		// At normal time scale the main loop plays at the music level and the dub layer is silent.
		Assert.Equal(new[] { 0.8f, 0f }, new[] { ch[0].volume, ch[2].volume });
		SuperConductor.ScoreTime t = sc._scoreTime;
		// At 120 bpm a sixteenth lasts 0.125 s. At 2.6 s that gives sixteenth 20 (20.8 rounded
		// down), bar 1 (started at 2 s) and beat 1 (0.6 s into the bar), all still in measure 0.
		Assert.Equal(new[] { 0, 1, 1, 20 }, new[] { t._measure, t._bar, t._beat, t._timeSixteenth });
		// Counting sixteenths from 20: the next beat (every 4) is at 24, two beats on is 28, and
		// the next bar (every 16) is 32.
		Assert.Equal(new[] { 24, 28, 32 }, new[] { t.GetNextBeat(), t.GetNextBeat(2), t.GetNextBar() });
		Host.Seconds(6f);
		// At 8.6 s the count is sixteenth 68, measure 1 (started at 8 s), bar 0 and beat 1.
		Assert.Equal(new[] { 1, 0, 1, 68 }, new[] { t._measure, t._bar, t._beat, t._timeSixteenth });
	}

	// the conductor kept across a load (DontDestroyOnLoad) starts while the level is still loading
	[Fact]
	public void ConductorStartedWhileALevelLoadsStartsTheScoreOnceItHasLoaded()
	{
		Notes();
		Plane();
		AudioSource[] ch;
		Conductor(out ch);
		// Every object is kept across the load, as the conductor is in the game, so the conductor
		// starts while the level is still loading.
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) UnityEngine.Object.DontDestroyOnLoad(go);
		Host.AddScene("Next", () => { });
		Application.LoadLevel("Next");
		// Two frames after the load, the main and dub layers of the first score are playing.
		Host.Frames(2);
		Assert.Equal(new[] { "firstA", "-", "firstDub" }, ch.Select(Name));
	}

	[Fact]
	public void PastFiveHundredRingsTheNextScoreRisesInAndTakesOverOnABarLine()
	{
		OptionMusic om = Notes();
		Plane().ringScore = 501;
		AudioSource[] ch;
		SuperConductor sc = Conductor(out ch);
		Host.Seconds(5.9f);
		// The conductor's index has moved to the second score by 5.9 s, while the first score's
		// clips are still the ones heard.
		Assert.Equal(1, sc.currentScoreIndex);
		Assert.Equal(new[] { "firstA", "-", "firstDub" }, ch.Select(Name));
		Host.Seconds(2.2f);
		// By 8.1 s the second score's rise plays on channel 1 beside the first score's layers, and
		// the ring notes already follow the second score's scale.
		Assert.Equal(new[] { "firstA", "secondRise", "firstDub" }, ch.Select(Name));
		Assert.Equal(new[] { OptionMusic.Note._5D }, om.ringNoteList);
		Host.Seconds(1.8f);
		Assert.Equal("firstA", Name(ch[0]));
		Host.Seconds(0.2f);
		// At 9.9 s the first main loop still plays; by 10.1 s the second score's main and dub have
		// taken over at the 10 s bar line. A playback time under 0.2 s shows the new loop started
		// from its beginning there.
		Assert.Equal(new[] { "secondA", "secondDub" }, new[] { Name(ch[0]), Name(ch[2]) });
		Assert.InRange(ch[0].time, 0f, 0.2f);
	}

	[Fact]
	public void BSideFollowsGudSkrubOnceTheBurnIsOverAndFallsBackWhenItEmpties()
	{
		Notes();
		Player p = Plane();
		p.engine.burn = true;
		AudioSource[] ch;
		SuperConductor sc = Conductor(out ch);
		Host.Frame();
		p.gudSkrub = 10f;
		p.gudSkrub = 10f;
		Host.Seconds(3f);
		// While the afterburner is still on, _bSide is set, but the main loop stays on variation A
		// and no rise plays.
		Assert.True(sc._bSide);
		Assert.Equal(new[] { "firstA", "-" }, ch.Take(2).Select(Name));
		p.engine.burn = false;
		Host.Seconds(3.1f);
		Assert.True(SuperConductor._bSideActive);
		// Once the burn ends, the B-side becomes active and the first score's rise plays on
		// channel 1; two seconds later the main loop is on variation B.
		Assert.Equal(new[] { "firstA", "firstRise" }, ch.Take(2).Select(Name));
		Host.Seconds(2f);
		Assert.Equal("firstB", Name(ch[0]));
		p.gudSkrub = 0f;
		p.gudSkrub = 0f;
		// With gudSkrub back at zero, eight seconds later the B-side is off and the main loop is
		// back on A.
		Host.Seconds(8f);
		Assert.False(SuperConductor._bSideActive);
		Assert.Equal("firstA", Name(ch[0]));
	}

	[Fact]
	public void SlowMotionDucksTheMainLoopAndBringsInTheThirdLayerOnTheBeat()
	{
		OptionMusic.musicLevel = 0.6f;
		Notes();
		Plane();
		AudioSource[] ch;
		Conductor(out ch);
		Host.Seconds(0.3f);
		EventManager.playerTimeScale = 0.875f;
		// At 0.4 s the volumes have not changed yet; by 0.6 s, past the beat at 0.5 s, they have.
		Host.Seconds(0.1f);
		Assert.Equal(new[] { 0.6f, 0f }, new[] { ch[0].volume, ch[2].volume });
		Host.Seconds(0.2f);
		// With music level 0.6, slow motion lowers the main loop to 0.55 and brings in the third
		// layer at 0.3, half the music level.
		Assert.Equal(0.55f, ch[0].volume, 3);
		Assert.Equal(0.3f, ch[2].volume, 3);
		// Turning music off silences both layers. Turning it back on at normal time scale restores
		// the main level and mutes the third layer again.
		OptionMusic.music = false;
		Host.Seconds(0.5f);
		Assert.Equal(new[] { 0f, 0f }, new[] { ch[0].volume, ch[2].volume });
		OptionMusic.music = true;
		EventManager.playerTimeScale = 1f;
		Host.Seconds(1f);
		Assert.Equal(new[] { 0.6f, 0f }, new[] { ch[0].volume, ch[2].volume });
	}

	// the Endless scene's stems, with the proximity held where the test puts it
	static AudioSource[] Stems(out ProximityManager pm, out Player p)
	{
		// Loads the real Endless scene. The proximity manager is then deactivated so that
		// visibleProximity keeps whatever value the test writes.
		Scenes.Register();
		Host.LoadLevel("Endless");
		Host.Frame();
		p = Player.player;
		pm = ProximityManager.proximitymanager;
		InteractiveMusic im = UnityEngine.Object.FindObjectOfType<InteractiveMusic>();
		// The order matters to the asserts: stages 0 to 3 of set A, then 0b to 3b of set B, then
		// the accent at index 8.
		AudioSource[] s = { im.stage0, im.stage1, im.stage2, im.stage3, im.stage0b, im.stage1b, im.stage2b, im.stage3b, im.accent };
		pm.gameObject.SetActive(false);
		return s;
	}

	/// <summary>
	/// Volumes are rounded to two places so that fading values can be compared exactly.
	/// </summary>
	static float[] Volumes(AudioSource[] s) { return s.Select(a => (float)Math.Round(a.volume, 2)).ToArray(); }

	[Fact]
	public void StemsFollowTheProximityStageAndSetBTakesOverBetween125And150Rings()
	{
		ProximityManager pm;
		Player p;
		AudioSource[] s = Stems(out pm, out p);
		OptionMusic.musicLevel = 0.5f;
		Host.Seconds(1f);
		// At proximity 0 only stage 0 of set A is heard, at the music level, yet all nine sources
		// keep playing, the others at volume 0.
		Assert.Equal(new[] { 0.5f, 0, 0, 0, 0, 0, 0, 0 }, Volumes(s).Take(8));
		Assert.All(s, a => Assert.True(a.isPlaying));
		pm.visibleProximity = 3f;
		Host.Seconds(6f);
		p.ringScore = 140;
		Host.Frame();
		// Proximity 3 moves the music to stage 3. 140 rings is (140-125)/25 = 0.6 of the way to
		// set B, so at music level 0.5 set B gets 0.6 × 0.5 = 0.3 and set A 0.4 × 0.5 = 0.2.
		Assert.Equal(new[] { 0, 0, 0, 0.2f, 0, 0, 0, 0.3f }, Volumes(s).Take(8));
	}

	[Fact]
	public void AccentWaitsForTheNextSixteenthOfItsClipAndPauseStopsEveryStem()
	{
		ProximityManager pm;
		Player p;
		AudioSource[] s = Stems(out pm, out p);
		Host.Seconds(1.1f);
		InteractiveMusic.playAccent = true;
		Host.Seconds(0.3f);
		// 0.3 s after the request the accent is still silent. By 0.5 s it plays at full volume,
		// and half a second later it has faded to somewhere between the ends.
		Assert.Equal(0f, s[8].volume);
		Host.Seconds(0.2f);
		Assert.Equal(1f, s[8].volume);
		Host.Seconds(0.5f);
		Assert.InRange(s[8].volume, 0.01f, 0.99f);
		// Pausing stops every stem, the accent included; two frames after unpausing they all play
		// again.
		EventManager.paused = true;
		Host.Seconds(0.5f);
		Assert.All(s, a => Assert.False(a.isPlaying));
		EventManager.paused = false;
		Host.Frames(2);
		Assert.All(s, a => Assert.True(a.isPlaying));
		// Later in the clip, a new accent request is playing at full volume 0.4 s after it is
		// made.
		Host.Seconds(7.2f);
		InteractiveMusic.playAccent = true;
		Host.Seconds(0.4f);
		Assert.Equal(1f, s[8].volume); // the clip's last sixteenth
	}

	[Fact]
	public void MenuCameraFliesOnPlaysMusicAtItsLevelAndDimsTheBackdrop()
	{
		OptionMusic.musicLevel = 0.5f;
		MenuMainCamera cam = Make<MenuMainCamera>("Main Camera");
		cam.tag = "MainCamera";
		cam.gameObject.AddComponent<Camera>();
		AudioSource music = cam.gameObject.AddComponent<AudioSource>();
		music.clip = Host.Clip("menu", 30f);
		GameObject dark = new GameObject("DarkSpotBG");
		dark.AddComponent<MeshRenderer>().sharedMaterial = Host.Material();
		dark.transform.parent = cam.transform;
		Host.Set(cam, "DarkSpotBG", dark);
		// After one second the camera has reached z 25, the menu music plays at the music level
		// and the dark backdrop is hidden.
		Host.Seconds(1f);
		Assert.True(music.isPlaying);
		Assert.Equal(0.5f, music.volume);
		Assert.Equal(25f, cam.transform.position.z, 2);
		Assert.False(dark.renderer.enabled);
		// Half a second of dimBackground turns the backdrop on, black at alpha 0.5 and at local z
		// 0.35, and it stays that way after the flag is cleared.
		GUIMain.dimBackground = true;
		Host.Seconds(0.5f);
		GUIMain.dimBackground = false;
		Assert.True(dark.renderer.enabled);
		Assert.Equal(new Color(0, 0, 0, 0.5f), dark.renderer.material.color);
		Assert.Equal(0.35f, dark.transform.localPosition.z, 3);
		// Setting the sound level to zero stops the menu music within a frame, even though music
		// is still on.
		OptionSound.soundLevel = 0f;
		Host.Frame();
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void RingNotePlaysTheNoteOrCymbalOnAPooledSourceThatGoesBackWhenItEnds()
	{
		OptionMusic om = Notes();
		// Two-second cymbals outlast the one-second note clips, so the pool can be seen taking
		// back its sources at different times.
		Host.Set(om, "ringCymbals", Clips("cymbal", 2, 2f));
		GameObject prefab = new GameObject("RingNote");
		prefab.AddComponent<AudioSource>();
		prefab.AddComponent<RingNote>();
		prefab.SetActive(false);
		ObjectPool pool = Make<ObjectPool>();
		Host.Set(pool, "poolObject", prefab);
		// The pool starts with 2 objects, but three notes are played below and three pooled
		// objects are expected.
		Host.Set(pool, "Length", 2);
		pool.gameObject.AddComponent<RingNoteManager>();
		Host.Frame();
		// No note has been chosen yet, so this call plays a cymbal.
		RingNoteManager.ringnotemanager.PlayRingNote(Vector3.one, OptionMusic.Note._5C);
		// Slot 5 is marked active and the list rebuilt. After that, _5C plays clip note5 and the
		// bull's-eye _4A plays bull2.
		om.activeRingNotes[5] = true;
		om.RebuildRingNoteList();
		RingNoteManager.ringnotemanager.PlayRingNote(Vector3.one, OptionMusic.Note._5C);
		RingNoteManager.ringnotemanager.PlayRingNote(Vector3.one, OptionMusic.Note._4A, true);
		Host.Frames(2);
		// TrimEnd removes the index from cymbal0 or cymbal1, whichever one played, while note5 and
		// bull2 keep theirs.
		Assert.Equal(new[] { "cymbal", "note5", "bull2" }, pool.pool.Select(g => Name(g.audio).TrimEnd('0', '1')));
		Host.Seconds(1f);
		// After one second the note sources have ended and gone back inactive while the cymbal
		// still plays; after two seconds all of them are inactive.
		Assert.Equal(new[] { true, false, false }, pool.pool.Select(g => g.activeSelf));
		Host.Seconds(1f);
		Assert.All(pool.pool, g => Assert.False(g.activeSelf));
	}
}
