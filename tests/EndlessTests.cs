/*
 * Plays the Endless scene and checks flight, scoring and the level's stages. It covers engine
 * ignition timed to the score's sixteenth-note clock, pillar spawning and pooling, ring scoring
 * and refuelling, proximity warnings, stunts, saved high scores, the game-over cycle, the B-side
 * stage and the chase camera. Gates lists the active, untouched gates, and FlyThrough sends the
 * plane through the first of them along the gate's up axis. Tests set fields on the live Player,
 * engine and managers directly to reach a case quickly, then step frames until the watched state
 * changes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessTests : EngineTest
{
	static Player Endless(float seconds = 0)
	{
		Play("Endless"); Host.Frame();
		Host.Seconds(seconds);
		return Player.player;
	}

	static Gate[] Gates() { return Object.FindObjectsOfType<Gate>().Where(g => g.gameObject.activeInHierarchy && !g.touched).ToArray(); }

	// the plane placed just before a gate's face, flying through it along its normal, offset across the face
	static Gate FlyThrough(Player p, Vector3 offset, float speed = 20)
	{
		Gate gate = Gates()[0];
		p.transform.rotation = Quaternion.LookRotation(gate.transform.up);
		// The plane starts 0.6 units before the face, offset in the gate's local space. Ten frames
		// at 20 units per second with a 1/60 s step cover about 3.3 units.
		p.transform.position = gate.transform.position + gate.transform.TransformDirection(offset) - gate.transform.up * 0.6f;
		p.rigidbody.velocity = gate.transform.up * speed;
		p.rigidbody.angularVelocity = Vector3.zero;
		Host.Frames(10);
		return gate;
	}

	[Fact]
	public void FlightAileronsRollThePlaneAndTheAfterburnerIgnitesOnTheNextBarOrBeat()
	{
		Player p = Endless(0.1f);
		SuperConductor.ScoreTime time = SuperConductor._superConductor._scoreTime;
		// Right after the start, ignition is on and the next boost sits on a bar boundary, a
		// multiple of 16 sixteenths, more than 8 sixteenths ahead.
		Assert.True(p.engine.ignition);
		Assert.Equal(0, p.engine.nextBoost % 16);
		Assert.True(p.engine.nextBoost > time._timeSixteenth + 8);
		Host.Key(KeyCode.A, true); Host.Key(KeyCode.L, true);
		Host.Frames(3);
		Assert.True(p.engine.hold);
		Host.Key(KeyCode.A, false); Host.Key(KeyCode.L, false);
		Host.Seconds(1);
		Assert.InRange(p.engine.fuel, 2.3f, 2.5f);
		// Q and O ignite the engine again, this time on the next beat: a multiple of 4 sixteenths,
		// 1 to 4 ahead.
		Host.Key(KeyCode.Q, true); Host.Key(KeyCode.O, true);
		Host.Frames(4);
		Host.Key(KeyCode.Q, false); Host.Key(KeyCode.O, false);
		Assert.True(p.engine.ignition);
		Assert.Equal(0, p.engine.nextBoost % 4);
		Assert.InRange(p.engine.nextBoost - time._timeSixteenth, 1, 4);
		while (!p.engine.burn) Host.Frame();
		// The burn starts exactly on the boost sixteenth and adds more than 5 to the speed in a
		// second. It lasts until fuel is 0, and ignition clears within five frames.
		Assert.Equal(p.engine.nextBoost, time._timeSixteenth);
		float speed = p.rigidbody.velocity.magnitude;
		Host.Seconds(1);
		Assert.True(p.rigidbody.velocity.magnitude > speed + 5);
		while (p.engine.burn) Host.Frame();
		Assert.Equal(0f, p.engine.fuel);
		Host.Frames(5);
		Assert.False(p.engine.ignition);
		Host.Key(KeyCode.S, true); Host.Key(KeyCode.I, true);
		Host.Frames(20);
		Assert.Equal(1f, p.leftAileronPitch);
		Assert.Equal(-1f, p.rightAileronPitch);
		Vector3 turn = p.transform.InverseTransformDirection(p.rigidbody.angularVelocity);
		Assert.True(turn.z > 0.1f && Mathf.Abs(turn.x) < turn.z);
		Host.Key(KeyCode.S, false); Host.Key(KeyCode.I, false);
		float speed0 = p.rigidbody.velocity.magnitude;
		// A and L with no fuel cut the speed by more than half within a second.
		Host.Key(KeyCode.A, true); Host.Key(KeyCode.L, true);
		Host.Seconds(1);
		Assert.True(p.rigidbody.velocity.magnitude < speed0 / 2);
	}

	[Fact]
	public void PillarsSpawnInAnArcAheadOnceThePlaneMovedRiseAndReturnToThePoolFarBehind()
	{
		Player p = Endless(0.1f);
		EndlessLevelManager level = EndlessLevelManager.endlesslevelmanager;
		// No obstacles appear until the plane is more than 20 units from SpawnPos, measured on the
		// horizontal plane.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Obstacle"));
		while ((level.SpawnPos - Vector3.Scale(p.transform.position, new Vector3(1, 0, 1))).magnitude <= 20) Host.Frame();
		Host.Frames(12);
		GameObject[] pillars = GameObject.FindGameObjectsWithTag("Obstacle");
		Assert.InRange(pillars.Length, 6, 12);
		foreach (GameObject g in pillars)
		{
			Vector3 at = g.GetComponent<Pillar>().slamAnchorPosition;
			// Each anchor lies 95 to 125 units across from SpawnPos and either 150 above or 50
			// below worldAltitude: 50 + 100 × sign(y - 50).
			Assert.InRange(Vector3.Scale(at - level.SpawnPos, new Vector3(1, 0, 1)).magnitude, 94.9f, 125.1f);
			Assert.Equal(50 + 100 * Mathf.Sign(at.y - level.worldAltitude - 50), at.y - level.worldAltitude, 1);
		}
		Host.Seconds(3);
		Pillar risen = pillars.First(g => g.activeSelf).GetComponent<Pillar>();
		Assert.True(risen.transform.localScale.z > 1 && risen.gateObject.activeSelf);
		Vector3 old = pillars[0].GetComponent<Pillar>().slamAnchorPosition;
		// Moving the plane 1000 units in z leaves every obstacle more than 500 from the old anchor
		// and returns pillars[0] to the pool.
		p.transform.position += new Vector3(0, 0, 1000);
		Host.Seconds(2);
		Assert.All(GameObject.FindGameObjectsWithTag("Obstacle"), g => Assert.True((g.GetComponent<Pillar>().slamAnchorPosition - old).magnitude > 500));
		Assert.Contains(pillars[0], level.objectpool.pool);
	}

	[Fact]
	public void RingsScoreABullseyeABoostedBullseyeAndAPlainRingRefuelAndPlayTheirNote()
	{
		Player p = Endless(4);
		// With fuel at 0 the ring is unboosted. A centre hit scores 5 and one BullsEye, saves a
		// ring score of 5, and plays the bulls-eye clip for the gate's note.
		p.engine.fuel = 0;
		Host.Frames(3);
		Gate gate = FlyThrough(p, Vector3.zero);
		Assert.True(gate.touched);
		Assert.Equal(5, p.ringScore);
		Assert.Equal(1, StuntTracker.stuntTracker._statistics[(int)StuntTracker.StuntType.BullsEye].displayScore);
		Assert.Equal(5, LocalData.localData.lData[(int)LocalData.DataID.ringScore].score);
		AudioSource note = RingNoteManager.ringnotemanager.GetComponent<ObjectPool>().pool.First(n => n.activeSelf).audio;
		Assert.Equal(OptionMusic.optionmusic.ringBullsEyeNotes[(int)gate._note], note.clip);
		// The touched gate must go inactive within 60 frames.
		int n = 0;
		while (gate.gameObject.activeSelf && n++ < 60) Host.Frame();
		Assert.True(n < 60);
		// A boosted centre hit adds 25, sets burnBonus to 10 and raises fuel from 1 to between 2.6
		// and 3.
		p.engine.burn = true; p.engine.fuel = 1;
		FlyThrough(p, Vector3.zero);
		Assert.Equal(5 + 25, p.ringScore);
		Assert.InRange(p.engine.fuel, 2.6f, 3f);
		Assert.Equal(10, p.burnBonus);
		p.engine.burn = false; p.engine.fuel = 1;
		// Off-centre hits with burn off add 11 each, 10 + 1, and refuel to at least 1.25.
		FlyThrough(p, Vector3.right * 3);
		Assert.Equal(5 + 25 + 10 + 1, p.ringScore);
		Assert.True(p.engine.fuel >= 1.25f);
		Assert.Equal(1, StuntTracker.stuntTracker._statistics[(int)StuntTracker.StuntType.BoostedBullsEye].displayScore);
		p.engine.fuel = 1;
		FlyThrough(p, Vector3.forward * 3);
		Assert.Equal(5 + 25 + 10 + 1 + 10 + 1, p.ringScore);
		Assert.True(p.engine.fuel >= 1.25f);
		p.transform.position = gate.transform.position + new Vector3(20, 30, 0);
		// Reactivating the gate lines its up axis up with the direction to the plane, with either
		// sign.
		gate.gameObject.SetActive(false); gate.gameObject.SetActive(true);
		Assert.Equal(1f, Mathf.Abs(Vector3.Dot(gate.transform.up, (p.transform.position - gate.transform.position).normalized)), 3);
	}

	[Fact]
	public void BesideATurnedPillarProximityPlacesAWarningRumblesANearMissScoresAndTheAfterburnerIgnites()
	{
		Player p = Endless(3);
		GameObject pillar = GameObject.FindGameObjectsWithTag("Obstacle")[0];
		Transform t = pillar.transform;
		// 4 units off its face: inside the world bounds of the turned box, clear of the box
		System.Func<Vector3> beside = () => t.TransformPoint(new Vector3(8 + 4 / t.lossyScale.x, 0, 0));
		p.transform.position = beside();
		p.transform.rotation = Quaternion.LookRotation(-t.right);
		p.rigidbody.velocity = -t.right * 30;
		Host.Frames(2);
		ProximityManager pm = ProximityManager.proximitymanager;
		// The plane is approaching the pillar at 30. Proximity rises, and a single warning is
		// linked to this pillar and plays its audio while the camera rumbles.
		Assert.True(pm.collisionProximity > 0.5f && pm.rawProximity > 0);
		Assert.InRange(ProximityManager.minimumProximity, 0.5f, 4.1f);
		ProximityWarning warning = pm.GetComponent<ObjectVisPool>().pool.Select(w => w.GetComponent<ProximityWarning>()).Single(w => w.renderer.enabled);
		Assert.Same(pillar, warning.linkedObstacle);
		Assert.True(warning.audio.isPlaying);
		Assert.True(ChaseCamera.chasecamera.rumble > 0);
		// Reversing away from the pillar counts one NearMiss.
		p.rigidbody.velocity = t.right * 30;
		Host.Frames(5);
		Assert.Equal(1, StuntTracker.stuntTracker._statistics[(int)StuntTracker.StuntType.NearMiss].displayScore);
		p.rigidbody.useGravity = p.engine.burn = false;
		// The plane is held at rest beside the pillar for up to 180 frames, until burn turns on.
		for (int i = 0; i < 180 && !p.engine.burn; i++) { p.transform.position = beside(); p.rigidbody.velocity = Vector3.zero; Host.Frame(); }
		Assert.True(p.engine.burn);
	}

	[Fact]
	public void PoolsHandBackTheFurthestObjectInUseAndItsDistance()
	{
		Endless();
		foreach (Component c in new Component[] { EndlessLevelManager.endlesslevelmanager.objectpool, ProximityManager.proximitymanager.GetComponent<ObjectVisPool>() })
		{
			System.Collections.Generic.List<GameObject> pool = c is ObjectPool ? ((ObjectPool)c).pool : ((ObjectVisPool)c).pool;
			// Three objects are in use, at x 0, 50 and 2, and the rest are ignored. The furthest
			// from the origin is index 1, at 50, with a count of 3. Each pool needs at least three
			// entries.
			for (int i = 0; i < pool.Count; i++) { if (c is ObjectPool) pool[i].SetActive(i < 3); else pool[i].renderer.enabled = i < 3; pool[i].transform.position = new Vector3(i == 1 ? 50 : i, 0, 0); }
			float distance; int count;
			GameObject far = c is ObjectPool ? ((ObjectPool)c).GetFurthestFromPoint(Vector3.zero, out distance, out count) : ((ObjectVisPool)c).GetFurthestFromPoint(Vector3.zero, out distance, out count);
			Assert.Same(pool[1], far);
			Assert.Equal(50f, distance);
			Assert.Equal(3, count);
		}
	}

	[Fact]
	public void StuntsARollShowsItsBannerAndScoreCardAndAHeadOnEndsTheChain()
	{
		Player p = Endless(3);
		p.engine.fuel = 0;
		// Spinning at 6 rad/s about forward for 150 frames, about 2.5 s at 60 fps, gives about 2.4
		// turns.
		for (int i = 0; i < 150; i++) { p.rigidbody.angularVelocity = p.transform.forward * 6; Host.Frame(); }
		StuntTracker st = StuntTracker.stuntTracker;
		Assert.True(p.stuntScore >= 2);
		Assert.True(StuntTracker.stuntsPulled >= 1);
		GUIShade banner = st.GetComponent<ObjectPool>().pool.Select(g => g.GetComponent<GUIShade>()).First(g => g.message == "LEFT AILERON ROLL");
		Assert.True(banner._isVisible);
		Assert.True(banner.score >= 1);
		Assert.True(ScoreCard.scorecard._visible);
		int before = p.stuntScore;
		// A head-on ends the chain: stuntsPulled returns to 0, the score is kept as the stunt high
		// score, the first statistic is named LENGTH and the score card hides.
		StuntTracker.collision_headOn = true;
		Host.Frames(2);
		Assert.Equal(0, StuntTracker.stuntsPulled);
		Assert.Equal(before, LocalData.localData.lData[(int)LocalData.DataID.stuntHiScore].score);
		Assert.StartsWith("LENGTH", st._statistics[0].name);
		Assert.False(ScoreCard.scorecard._visible);
	}

	[Fact]
	public void StuntsAreChainedAgainWhenThePlaneIsBackAfterAFrameWithoutIt()
	{
		Player p = Endless(3);
		p.engine.fuel = 0;
		// With Player.player null for two frames and then restored, stunts still chain and still
		// end on a head-on.
		Player.player = null;
		Host.Frames(2);
		Player.player = p;
		for (int i = 0; i < 150; i++) { p.rigidbody.angularVelocity = p.transform.forward * 6; Host.Frame(); }
		Assert.True(StuntTracker.stuntsPulled >= 1);
		StuntTracker.collision_headOn = true;
		Host.Frames(2);
		Assert.Equal(0, StuntTracker.stuntsPulled);
	}

	[Fact]
	public void ASpearPillarsSlamForceIsTheSpeedOfItsTop()
	{
		Endless();
		// Waits up to 30 s of game time for a pillar at full scale.
		Pillar pillar = null;
		while (pillar == null && Time.time < 30) { Host.Frame(); pillar = Object.FindObjectsOfType<Pillar>().FirstOrDefault(q => q.transform.localScale == q.maxScale); }
		Host.Seconds(0.2f);
		pillar.behaviour = Pillar.Behaviour.spear;
		// As a spear moved 0.2 per frame, 12 units per second at 60 fps, the slam force comes out
		// between 11 and 13.
		for (int i = 0; i < 30; i++) { pillar.transform.position += pillar.transform.forward * 0.2f; Host.Frame(); }
		Assert.InRange(pillar.slamForce, 11f, 13f);
	}

	static string MenuHiScore()
	{
		// Reads GUIMainMenu's private hiscoretext field by reflection.
		return ((GUIText)typeof(GUIMainMenu).GetField("hiscoretext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GUIMainMenu._guiMainMenu)).text;
	}

	[Fact]
	public void ScoresANewBestShowsOnTheHudIsSavedAndShowsOnTheMenuAfterReturnAndRestart()
	{
		Player p = Endless(4);
		p.engine.fuel = 0;
		Host.Frames(3);
		FlyThrough(p, Vector3.zero);
		Host.Seconds(2);
		Assert.Equal("5", ScoreHUD.scoreHUD.ringScore.text);
		Assert.Equal("5!", ScoreHUD.scoreHUD.ringHighScore.text);
		Assert.Equal(5, PlayerPrefs.GetInt("ringHiScore"));

		Assert.Equal(5, GhostPrefs.GetInt("ringHiScore", 0));
		// The menu shows the stunt and ring bests, for example "12 points\n5 rings".
		string best = p.stuntScore + " points\n5 rings";
		Assert.Equal(p.stuntScore, GhostPrefs.GetInt("stuntHiScore", 0));
		Host.LoadLevel("Menu"); Host.Frame();
		Assert.Equal(best, MenuHiScore());
		Application.Quit(); Host.Reset();
		// The statics are zeroed after Reset, so the menu has to read the saved values.
		Player.ringHiScore = Player.stuntHiScore = 0;
		Scenes.Register(); Host.LoadLevel("Menu"); Host.Frame();
		Assert.Equal(best, MenuHiScore());
	}

	[Fact]
	public void GameOverRestingOnAPillarCollapsesTheLevelResetsTheScoreAndRunsAgain()
	{
		Player p = Endless(3);
		p.engine.fuel = 0;
		p.ringScore = 3;
		Transform pillar = GameObject.FindGameObjectsWithTag("Obstacle")[0].transform;
		// The plane is made immovable and held at rest 8 units along the pillar's local x. Within
		// 1.5 s the game stage becomes outro.
		p.rigidbody.useGravity = p.engine.burn = false; p.rigidbody.mass = 1e6f;
		p.transform.position = pillar.TransformPoint(new Vector3(8, 0, 0));
		p.rigidbody.velocity = p.rigidbody.angularVelocity = Vector3.zero;
		Host.Seconds(1.5f);
		Assert.Equal(EventManager.GameStage.outro, EventManager.gamestage);
		Host.Seconds(1);
		Assert.True(ChaseCamera.chasecamera.lightMult < 0.8f);
		while (EventManager.gamestage == EventManager.GameStage.outro && Time.time < 60) Host.Frame();
		// Cleanup clears every obstacle while ringScore stays 3. Running then resets the score to
		// 0 and lightMult to 1, and each wait is capped at 60 s of game time.
		Assert.Equal(EventManager.GameStage.cleanup, EventManager.gamestage);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Obstacle"));
		Assert.Equal(3, p.ringScore);
		while (EventManager.gamestage == EventManager.GameStage.cleanup && Time.time < 60) Host.Frame();
		Assert.Equal(EventManager.GameStage.running, EventManager.gamestage);
		Assert.Equal(0, p.ringScore);
		Assert.Equal(1f, ChaseCamera.chasecamera.lightMult);
	}

	[Fact]
	public void BSideStuntsFillGudSkrubPastTenTheShadersSwapAndTheSurvivalTimeCountsAndIsSaved()
	{
		Player p = Endless(4);
		p.engine.fuel = 0;
		Host.Frames(3);
		CBSwapper swapper = p.SubShell.GetComponent<CBSwapper>();
		Shader aSide = p.SubShell.renderer.material.shader;
		// A high ringScore and stuntsPulled before one ring push gudSkrub to between 9.9 and 10
		// and set _bSide.
		p.ringScore = 600;
		StuntTracker.stuntsPulled = 70;
		FlyThrough(p, Vector3.zero);
		Assert.InRange(p.gudSkrub, 9.9f, 10f);
		Assert.True(SuperConductor._superConductor._bSide);
		while (!SuperConductor._bSideActive && Time.time < 40) Host.Frame();
		// The frame after _bSideActive, the sub shell uses the B-side shader, and two seconds
		// later music channel 0 plays a group0bside clip.
		Host.Frame();
		Assert.Same(swapper.bSideShader, p.SubShell.renderer.material.shader);
		Host.Seconds(2);
		Assert.EndsWith("group0bside", GameObject.Find("MusicChannel0").audio.clip.name);
		Assert.InRange(p.bSideSurvivalTime, 1.5f, 2.1f);
		Assert.StartsWith("<size=48>00:</size><size=32>0", ScoreHUD.scoreHUD.bsideTimerScore.text);
		p.bSideSurvivalTime = 61f; // into the next minute with fewer seconds than the best so far: the best shown is this run's time
		Host.Frame();
		// 61 s shows as 01:01.0 in the best slot.
		Assert.EndsWith("/<size=40>01:</size><size=24>01.0</size>", ScoreHUD.scoreHUD.bsideTimerScore.text);
		Assert.True(PlayerPrefs.GetInt("bSideSurvivalTimeHiscore") > 1500);
		// Outro resets the survival time to 0, while the saved best stays above 1500.
		EventManager.eventmanager.SetGameStage(EventManager.GameStage.outro);
		Host.Seconds(2);
		Assert.Equal(0f, p.bSideSurvivalTime);
		Assert.True(GhostPrefs.GetInt("bSideSurvivalTimeHiscore", 0) > 1500);
		Assert.NotSame(aSide, swapper.bSideShader);
		SuperConductor._bSideActive = false;
	}

	[Fact]
	public void ChaseCameraFollowsBehindWidensTheFovUpToTheOptionsMaximumAndCrossfadesProfiles()
	{
		int maxFOV = OptionFOV.maxFOV;
		Player p = Endless(1);
		Camera cam = Camera.main;
		Assert.True(Vector3.Dot(cam.transform.position - p.transform.position, p.transform.forward) < 0);
		// maxFOV is stored and restored around a cap of 70. After 120 frames at speed 40, the
		// field of view is between 68 and 70.
		OptionFOV.maxFOV = 70;
		for (int i = 0; i < 120; i++) { p.rigidbody.velocity = p.transform.forward * 40; Host.Frame(); }
		Assert.InRange(cam.fieldOfView, 68f, 70f);
		OptionFOV.maxFOV = maxFOV;
		p.ringScore = 185;
		Host.Frame();
		ColourManager cm = ColourManager.colourManager;
		// A ringScore of 185 picks profiles 2 and 3, with the sky colour at their midpoint.
		Assert.Equal(2, cm.ProfileA);
		Assert.Equal(3, cm.ProfileB);
		Assert.Equal(Color.Lerp(cm.colourProfiles[2].profile[0].skyColor, cm.colourProfiles[3].profile[0].skyColor, 0.5f), cm.targetColour.skyColor);
		// One first-person frame puts the camera at the plane's position.
		OptionFirstPerson.isFirstPerson = true;
		Host.Frame();
		OptionFirstPerson.isFirstPerson = false;
		Assert.Equal(p.transform.position, cam.transform.position);
		ChaseCamera chase = ChaseCamera.chasecamera;
		chase.tempGoalPos = new Vector3(0, 1, -5); chase.tempAimPos = new Vector3(0, 0, 10);
		// With chaseLock off, the temp goal and aim apply; once it is back on, the camera faces
		// along the plane's forward again.
		chase.chaseLock = false;
		Host.Seconds(1);
		chase.chaseLock = true;
		Host.Frame();
		Assert.True(Vector3.Dot(cam.transform.forward, p.transform.forward) > 0.9f);
	}
}
