/*
 * Builds game-mode scenes piece by piece: a plane with laser pointer and camera, targets as pool
 * prefabs or placed objects, a salvo manager over an object pool, and missile drones. Salvo and
 * Escape are also loaded whole through Play. Frames or seconds are then run, and the tests check
 * target spawning and dropping, obstacle clearance, laser marking, drone station keeping and
 * damage booking, the tunnel print, and Escape's bar-driven segments. Private fields are set
 * through Host.Set. Prefab objects share one inactive Prefabs root, made on first use in each test
 * instance.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModesTests : EngineTest
{
	/// <summary>
	/// The inactive root for prefab objects, made lazily by Prefab. xUnit builds a new test-class
	/// instance per test, so each test gets its own root.
	/// </summary>
	GameObject prefabs;

	// A prefab asset: held under an inactive root so it never wakes; Instantiate clones it active.
	GameObject Prefab(string name, params Type[] types)
	{
		if (prefabs == null) { prefabs = new GameObject("Prefabs"); prefabs.SetActive(false); }
		GameObject go = new GameObject(name, types);
		go.transform.parent = prefabs.transform;
		return go;
	}

	/// <summary>
	/// Makes a child at the parent's origin carrying component T. When T brings a renderer (mesh,
	/// sprite or line), it is given a Host material.
	/// </summary>
	static T Part<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name, typeof(T));
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		if (go.GetComponent<Renderer>()) go.renderer.sharedMaterial = Host.Material();
		return go.GetComponent<T>();
	}

	/// <summary>
	/// Sets the named layer and adds a cube collider with edges of length size.
	/// </summary>
	static GameObject Box(GameObject go, string layer, float size = 1f)
	{
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<BoxCollider>().size = Vector3.one * size;
		return go;
	}

	// The world a mode runs in: camera, event manager, the plane (without its flight model) with its laser pointer.
	static Player World(Vector3 velocity)
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		new GameObject("EventManager", typeof(EventManager));
		GameObject plane = new GameObject("Player", typeof(Rigidbody));
		// Gravity is off and NoPhysics is set, so the plane keeps the given velocity.
		plane.rigidbody.useGravity = false;
		plane.rigidbody.velocity = velocity;
		// LookRotation needs a non-zero direction, so a plane at rest keeps its default facing,
		// forward along +z.
		if (velocity != Vector3.zero) plane.transform.rotation = Quaternion.LookRotation(velocity);
		Player player = plane.AddComponent<Player>();
		Host.Set(player, "NoPhysics", true);
		foreach (string f in new[] { "Wing_Left", "Wing_Right", "Aileron_Left", "Aileron_Right", "Airbrake_Left", "Airbrake_Right", "TrajectoryRing" })
			Host.Set(player, f, Part<MeshRenderer>(plane.transform, f).transform);
		LaserPointer laser = plane.AddComponent<LaserPointer>();
		Host.Set(laser, "LaserDot", Part<Light>(plane.transform, "LaserDot").transform);
		Host.Set(laser, "LaserGateDot", Part<SpriteRenderer>(plane.transform, "LaserGateDot").transform);
		Host.Set(laser, "Laser", Part<LineRenderer>(plane.transform, "Laser"));
		Host.Set(laser, "LaserShell", Part<MeshRenderer>(plane.transform, "LaserShell"));
		// The camera rides with the plane, 1 up and 5 behind.
		cam.transform.parent = plane.transform;
		cam.transform.localPosition = new Vector3(0, 1, -5);
		return player;
	}

	// A target as a prefab for the pool, or placed in the scene (sceneSpawn) at a position.
	SalvoTarget Target(float maxHealth, Vector3? scenePos = null)
	{
		Type[] parts = { typeof(Rigidbody), typeof(MeshRenderer), typeof(ParticleSystem), typeof(AudioSource) };
		// Without a position the target becomes a pool prefab under the inactive root. With one,
		// it becomes a live scene object. Either way it is a unit box on the Enemy layer.
		GameObject t = Box(scenePos == null ? Prefab("Target", parts) : new GameObject("Target", parts), "Enemy");
		t.transform.position = scenePos ?? Vector3.zero;
		t.renderer.sharedMaterial = Host.Material();
		t.audio.clip = Host.Clip("explode", 3f);
		t.rigidbody.useGravity = false;
		SalvoTarget st = t.AddComponent<SalvoTarget>();
		Host.Set(st, "maxHealth", maxHealth);
		// sceneSpawn is true only for targets placed in the scene.
		Host.Set(st, "sceneSpawn", scenePos != null);
		return st;
	}

	SalvoManager Salvo(int length = 16)
	{
		// The pool clones a 10-health target prefab, holding length copies.
		GameObject go = new GameObject("SalvoManager");
		ObjectPool pool = go.AddComponent<ObjectPool>();
		Host.Set(pool, "poolObject", Target(10f).gameObject);
		Host.Set(pool, "Length", length);
		return go.AddComponent<SalvoManager>();
	}

	MissileDrone Drone(Vector3 pos, float fireDelay, float damage)
	{
		GameObject d = new GameObject("Drone", typeof(Rigidbody), typeof(AudioSource));
		d.transform.position = pos;
		MissileDrone drone = d.AddComponent<MissileDrone>();
		// Each of the six thruster fields gets its own mesh child. The weapon child carries the
		// fire delay and damage per shot.
		foreach (string t in new[] { "forward", "back", "up", "down", "left", "right" })
			Host.Set(drone, "thruster_" + t, Part<MeshRenderer>(d.transform, t).gameObject);
		DroneWeapon weapon = Part<DroneWeapon>(d.transform, "Weapon");
		weapon.gameObject.AddComponent<AudioSource>();
		Host.Set(weapon, "fireDelay", fireDelay);
		Host.Set(weapon, "damagePerShot", damage);
		Host.Set(drone, "weapon", weapon);
		return drone;
	}

	// The Salvo scene: the plane flying on, SalvoManager with its target pool, the run started.
	SalvoManager SalvoRun(Vector3 velocity, Vector3? obstacle = null, int frames = 120)
	{
		Player player = World(velocity);
		SalvoManager salvo = Salvo();
		// The obstacle is only a tagged empty object at the given point.
		if (obstacle != null) new GameObject("Pillar") { tag = "Obstacle" }.transform.position = obstacle.Value;
		// One frame runs before the stage is set to running, and then the given number of frames
		// runs.
		Host.Frame();
		EventManager.eventmanager.SetGameStage(EventManager.GameStage.running, true);
		Host.Frames(frames);
		return salvo;
	}

	/// <summary>
	/// Pooled objects whose own active flag is set.
	/// </summary>
	static GameObject[] Active(ObjectPool pool) { return pool.pool.Where(g => g.activeSelf).ToArray(); }

	[Fact]
	public void SalvoSpawnsSizedTargetsAheadKeepsAltitudeAndDropsTargetsLeftBehind()
	{
		SalvoManager salvo = SalvoRun(new Vector3(0, 5, 20));
		Transform plane = Player.player.transform;
		GameObject[] batch = Active(salvo.objectpool);
		// After 120 frames the first batch of 5 is out. Each target is 60 to 140 ahead, and scale
		// divided by 5 gives k: health is 10k and mass is k cubed. For example, scale 7.5 gives k
		// 1.5, health 15 and mass 3.375.
		Assert.Equal(5, batch.Length);
		foreach (GameObject g in batch)
		{
			float k = g.transform.localScale.x / 5f;
			Assert.InRange(g.transform.position.z - plane.position.z, 60f, 140f);
			Assert.Equal(10f * k, g.GetComponent<SalvoTarget>().health, 3);
			Assert.Equal(k * k * k, g.rigidbody.mass, 3);
		}
		// The manager's altitude sits 75 below the plane, to within 0.1.
		Assert.InRange(plane.position.y - 75f - salvo.worldAltitude, 0f, 0.1f);
		// Turned round and flown back, the plane leaves the batch behind. Some targets remain at 2
		// s, and all are pooled by 5 s.
		plane.rotation = Quaternion.LookRotation(-Vector3.forward);
		plane.rigidbody.velocity = Vector3.forward * -20f;
		EventManager.eventmanager.SetGameStage(EventManager.GameStage.intro);
		Host.Seconds(2);
		Assert.True(batch.Count(g => g.activeSelf) > 0);
		Host.Seconds(3);
		Assert.Empty(Active(salvo.objectpool));
	}
	[Fact]
	public void SalvoLeavesOutATargetWithinFiveUnitsOfAnObstacle()
	{
		ObjectPool pool = SalvoRun(new Vector3(0, 0, 20), null, 0).objectpool;
		int frames = 0;
		// Frames are counted until the first 5 targets are out, so the blocked run below can stop
		// at the same point.
		for (; Active(pool).Length < 5; frames++) Host.Frame();
		Vector3[] free = Active(pool).Select(g => g.transform.position).ToArray();
		Host.Reset();
		// The pillar is 4 above the third target, inside the 5 unit clearance. With everything
		// else the same, the same first two targets appear, the third is left out, and 4 remain.
		Vector3 pillar = free[2] + Vector3.up * 4f;
		Vector3[] blocked = Active(SalvoRun(new Vector3(0, 0, 20), pillar, frames).objectpool).Select(g => g.transform.position).ToArray();
		Assert.Equal(4, blocked.Length);
		Assert.Equal(free.Take(2), blocked.Take(2));
		Assert.DoesNotContain(blocked, p => (p - pillar).magnitude < 5f);
	}

	[Fact]
	public void LaserMarksTargetsRingsGatesNearTheirCentreAndLightsObstacles()
	{
		// The plane is at rest facing +z. There is a target at z 30, a gate laid flat across the
		// beam (6 by 6 at z 20, its script off), and a 10 unit wall cube at z 50 whose near face
		// is at z 45.
		Player player = World(Vector3.zero);
		SalvoTarget target = Target(10f, new Vector3(0, 0, 30));
		GameObject gate = Box(new GameObject("Gate"), "Gate");
		gate.GetComponent<BoxCollider>().size = new Vector3(6, 0.1f, 6);
		gate.transform.rotation = Quaternion.Euler(90, 0, 0);
		gate.AddComponent<Gate>().enabled = false;
		gate.SetActive(false);
		GameObject wall = Box(new GameObject("Wall"), "Obstacle", 10f);
		wall.transform.position = new Vector3(0, 0, 50);
		Transform dot = player.transform.Find("LaserDot"), ring = player.transform.Find("LaserGateDot");
		Host.Frames(2);
		Assert.True(target.targeted);
		// The target is marked, and the lit dot rests 0.1 short of the wall's face.
		Assert.Equal(44.9f, dot.position.z, 3);
		Assert.True(dot.light.enabled);
		target.gameObject.SetActive(false);
		gate.SetActive(true);
		// The beam crosses the gate at (0, 0, 20). A gate centre 2.5 off the beam is a miss and 1
		// off is a hit. The ring stays where the beam crosses, drawn at 2.54 scale on a hit and
		// 1.27 otherwise.
		foreach (float x in new[] { 2.5f, 1f })
		{
			gate.transform.position = new Vector3(x, 0, 20);
			Host.Frames(2);
			Assert.Equal(x < 2f, gate.GetComponent<Gate>().LaserHit);
			Assert.Equal(new Vector3(0, 0, 20), ring.position);
			Assert.Equal(x < 2f ? 2.54f : 1.27f, ring.localScale.x, 2);
		}
		gate.SetActive(false);
		wall.SetActive(false);
		Host.Frames(2);
		// With nothing in the beam, the ring sprite, the dot light and the laser shell all go off.
		Assert.False(ring.GetComponent<SpriteRenderer>().enabled);
		Assert.False(dot.light.enabled);
		Assert.False(player.transform.Find("LaserShell").renderer.enabled);
	}

	[Fact]
	public void DroneHoldsStationTurnsWithThePlaneAndBooksAShotEveryFireDelay()
	{
		Player player = World(Vector3.zero);
		// The drone starts at (3, 0, -3), shooting every 0.5 s for 5 damage, at a 10-health target
		// 40 ahead.
		MissileDrone drone = Drone(new Vector3(3, 0, -3), 0.5f, 5f);
		SalvoTarget target = Target(10f, new Vector3(0, 0, 40));
		Host.Seconds(1.1f);
		// 15 booked by 1.1 s and 25 by 2.1 s, which is 5 per 0.5 s shot.
		Assert.Equal(15f, target.incomingDamageAmount);
		Host.Seconds(1f);
		Assert.Equal(25f, target.incomingDamageAmount);
		Host.Seconds(2f);
		// By 4.1 s, the booked damage equals the remaining health rounded up to whole 5-point
		// shots, and the drone has dropped its target.
		Assert.Equal((float)Math.Ceiling(target.health / 5f) * 5f, target.incomingDamageAmount);
		Assert.Null(drone.target);
		// The station is 3 right and 10 ahead of the plane. After a 90 degree yaw, forward is +x
		// and right is -z, so the station becomes (10, 0, -3) and the drone faces +x.
		Assert.InRange((drone.transform.position - new Vector3(3, 0, 10)).magnitude, 0f, 0.2f);
		player.transform.rotation = Quaternion.Euler(0, 90, 0);
		Host.Seconds(2f);
		Assert.InRange((drone.transform.position - new Vector3(10, 0, -3)).magnitude, 0f, 0.2f);
		Assert.InRange(Vector3.Dot(drone.transform.forward, Vector3.right), 0.999f, 1.001f);
	}

	// the Salvo scene after the Menu, as its slideshow starts it; the plane turned to the nearest target of the first batch
	[Fact]
	public void SalvoTargetsSpawnAheadTheAimedOneIsPaintedAndTheDronesMissilesKillItAndComeBackRefuelled()
	{
		Play("Salvo");
		Transform plane = Player.player.transform;
		ObjectPool targets = UnityEngine.Object.FindObjectOfType<SalvoManager>().objectpool;
		// Up to 300 frames are allowed for the first 5 targets, which must all be 60 to 140 ahead
		// in the plane's own frame.
		for (int f = 0; f < 300 && Active(targets).Length < 5; f++) Host.Frame();
		Assert.All(Active(targets), g => Assert.InRange(plane.InverseTransformPoint(g.transform.position).z, 60f, 140f));
		SalvoTarget target = Active(targets).OrderBy(g => (g.transform.position - plane.position).magnitude).First().GetComponent<SalvoTarget>();
		// Aimed at the nearest target, the plane flies at 10 with no spin.
		plane.rotation = Quaternion.LookRotation(target.transform.position - plane.position);
		plane.rigidbody.velocity = plane.forward * 10f;
		plane.rigidbody.angularVelocity = Vector3.zero;
		ObjectPool missiles = UnityEngine.Object.FindObjectOfType<DroneWeapon>().GetComponent<ObjectPool>();
		var launchMasses = new System.Collections.Generic.List<float>();
		var flying = new System.Collections.Generic.HashSet<GameObject>();
		bool painted = false, died = false, pooled = false;
		for (int f = 0; f < 60 * 20; f++)
		{
			Host.Frame();
			painted |= target.targeted;
			// A missile is recorded, with its mass, when it first turns active. It leaves the set
			// when pooled, so a reused missile counts as a new launch.
			foreach (GameObject m in missiles.pool)
				if (!m.activeSelf) flying.Remove(m);
				else if (flying.Add(m)) launchMasses.Add(m.rigidbody.mass);
			// Death shows as the explosion particles and sound playing together. Pooled means the
			// target went inactive after that.
			died |= target.particleSystem.isPlaying && target.audio.isPlaying;
			pooled |= died && !target.gameObject.activeSelf;
		}
		Assert.True(painted);
		Assert.True(pooled);
		Assert.Empty(Active(missiles));
		Assert.NotEmpty(launchMasses);
		// Every launch must carry mass 3, so reused missiles come back with the same mass.
		Assert.All(launchMasses, m => Assert.Equal(3f, m));
		Assert.Empty(Host.errors);
	}

	// the Escape scene, loaded from the Menu
	static ObjectPool Escape(float seconds)
	{
		// Loads Escape, runs the given seconds, and returns the segment pool on
		// EscapeLevelManager.
		Play("Escape");
		Host.Seconds(seconds);
		return GameObject.Find("EscapeLevelManager").GetComponent<ObjectPool>();
	}

	[Fact]
	public void TunnelPrintsOnRebuildEachNodeWalledFromNoiseAndTiledToTheNext()
	{
		Escape(0.1f);
		TunnelPrinter printer = UnityEngine.Object.FindObjectOfType<TunnelPrinter>();
		// Only entries that carry a TunnelNode count, and 5 must be printed with the rebuild flag
		// cleared.
		TunnelNode[] nodes = printer.nodes.Select(g => g.GetComponent<TunnelNode>()).Where(n => n).ToArray();
		Assert.Equal(5, nodes.Length);
		Assert.False(printer.rebuild);
		for (int i = 0; i < 5; i++)
		{
			TunnelNode n = nodes[i];
			// Floor width is wallsMax.x + wallsMin.x + 2, so walls at 3 and 4 give 9. The left
			// wall's scale is wallsMax.y + wallsMin.y.
			Assert.Equal(n.wallsMax.x + n.wallsMin.x + 2f, n.floor.transform.localScale.x, 3);
			Assert.Equal(n.wallsMax.y + n.wallsMin.y, n.leftWall.transform.localScale.x, 3);
			// Nodes chain to the next, and the last chains to null. Each floor stretches to the
			// next node's floor, and the last keeps length 1.
			Assert.Same(i < 4 ? nodes[i + 1] : null, n.nextNode);
			float length = i < 4 ? (n.floor.transform.position - nodes[i + 1].floor.transform.position).magnitude : 1f;
			Assert.Equal(length, n.floor.transform.localScale.z, 3);
		}
		// At least one node has unequal side walls.
		Assert.Contains(nodes, n => n.wallsMin.x != n.wallsMax.x);
	}

	[Fact]
	public void EscapeCountsBarsFromItsTempoPlacesASegmentAheadOnEachAndRunsAgainOnceTheOutroIsClear()
	{
		ObjectPool pool = Escape(5.1f);
		// By 5.1 s, two bars have been counted and two segments placed, each scaled (1, 1, 5) and
		// facing the plane's z direction.
		Assert.Equal(2, Tempo.timing.measure);
		GameObject[] placed = Active(pool);
		Assert.Equal(2, placed.Length);
		foreach (GameObject g in placed)
		{
			Assert.Equal(new Vector3(1, 1, 5), g.transform.localScale);
			Assert.Equal(Player.player.transform.forward.z, g.transform.forward.z, 1);
		}
		// The outro holds while segments are still active. One frame after they are pooled, the
		// stage returns to running.
		EventManager.eventmanager.SetGameStage(EventManager.GameStage.outro);
		Host.Frames(5);
		Assert.Equal(EventManager.GameStage.outro, EventManager.gamestage);
		foreach (GameObject g in placed) g.SetActive(false);
		Host.Frame();
		Assert.Equal(EventManager.GameStage.running, EventManager.gamestage);
		Assert.Empty(Host.errors);
	}
}
