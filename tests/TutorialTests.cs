/*
 * Tests the tutorial: the autopilot in the Tutorial scene, TutorialSequence moving through its
 * step objects, the TextChanger typewriter moving control focus and the chase camera, and practice
 * gates with their trajectory plot. Some tests load the scene through Play; others build only what
 * one component reads, using the internal helpers here. Host.Set fills private fields by name, and
 * Host.Seconds or Host.Frames move time forward between asserts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : EngineTest
{
	internal static InputHandler Inputs()
	{
		GameObject go = new GameObject("Input");
		// All four device handlers go on the same object before InputHandler is added.
		go.AddComponent<KeyInputHandler>(); go.AddComponent<XboxInputHandler>();
		go.AddComponent<HIDInputHandler>(); go.AddComponent<TouchInputHandler>();
		return go.AddComponent<InputHandler>();
	}

	internal static Player Plane()
	{
		GameObject go = new GameObject("Player");
		go.AddComponent<Rigidbody>().useGravity = false;
		Player p = go.AddComponent<Player>();
		Host.Set(p, "NoPhysics", true);
		foreach (string n in new[] { "Wing_Left", "Wing_Right", "Aileron_Left", "Aileron_Right", "Airbrake_Left", "Airbrake_Right", "TrajectoryRing" })
		{
			GameObject part = new GameObject(n);
			part.AddComponent<MeshRenderer>().sharedMaterial = Host.Material();
			part.transform.parent = go.transform;
			// Each named part is a child object with a renderer, stored in the Player field of the
			// same name.
			Host.Set(p, n, part.transform);
		}
		return p;
	}

	// the Tutorial scene, as the older menu's TUTORIAL button loads it
	static Player Tutorial()
	{
		Play("Tutorial");
		Host.Frames(3);
		return Player.player;
	}

	[Fact]
	public void AutopilotFliesTheFlyLessonAndBacksOffForTheHuman()
	{
		Player p = Tutorial();
		TutorialAI ai = p.GetComponent<TutorialAI>();
		TutorialHUD hud = Object.FindObjectOfType<TutorialHUD>();
		Host.Mouse(new Vector2(900, 300));
		Host.Seconds(1); // the Pause tile shows
		// Clicking next unpauses the game and starts the Fly lesson, whose first action is a climb
		// at full aileron pitch.
		Host.Click(hud.nextButton.GetScreenRect().center);
		Host.Frames(6);
		Assert.False(EventManager.paused);
		Assert.Equal(TutorialAI.TutorialAILesson.Fly, ai.tutorialAIlesson);
		Assert.Equal("How fly forwards at a steady speed", hud.lessonname.text);
		Assert.Equal(TutorialAI.TutorialAIAction.Climb, ai.tutorialAIaction);
		Assert.Equal(1f, p.leftAileronPitch, 1);
		Assert.Equal("Slide both thumbs down to climb", hud.tutorialmessage.text);
		// With the nose raised 30°, the AI reports Climbing and switches its action to Dive.
		p.transform.rotation = Quaternion.Euler(-30, 0, 0);
		Host.Frames(3);
		Assert.Equal(TutorialAI.TutorialAIState.Climbing, ai.tutorialAIstate);
		Assert.Equal(TutorialAI.TutorialAIAction.Dive, ai.tutorialAIaction);
		Host.Frames(30);
		// The finger spot follows the aileron by y = 0.5 - pitch/4, for example 0.25 at pitch 1
		// and 0.5 at pitch 0.
		Assert.Equal(0.5f - p.leftAileronPitch / 4, hud.leftFingerSpot.transform.localPosition.y, 2);
		// A key press from the player makes the autopilot back off; 60 frames later the hands-off
		// timer reads 4 and the HUD announces manual control.
		Host.Key(KeyCode.S, true);
		Host.Frames(2);
		Host.Key(KeyCode.S, false);
		Host.Frames(60);
		Assert.Equal(4f, ai.handsOffTime, 1); // the countdown runs a second in a second
		Assert.StartsWith("Manual control enabled.", hud.autopilotmessage.text);
		Assert.StartsWith("Each thumb flies one wing.", GameObject.Find("TextChanger").GetComponent<UnityEngine.UI.Text>().text);
	}

	internal static Camera MainCamera()
	{
		Camera cam = Make<Camera>();
		cam.gameObject.tag = "MainCamera";
		return cam;
	}

	static GameObject Step<T>(GameObject[] steps, int i) where T : Component
	{
		// Fills slot i with a new object carrying T, so the array handed to the sequence is in
		// step order.
		steps[i] = new GameObject("step" + i);
		steps[i].AddComponent<T>();
		return steps[i];
	}

	[Fact]
	public void SequenceStepsEachCompleteAndTheSequenceMovesOn()
	{
		Plane();
		Camera cam = MainCamera();
		Make<EventManager>();
		GameObject[] steps = new GameObject[5];
		Renderer target = Make<MeshRenderer>();
		target.sharedMaterial = Host.Material();
		Callout callout = Step<Callout>(steps, 0).GetComponent<Callout>();
		Host.Set(callout, "visibilityTime", 1f);
		Host.Set(callout, "target", target.transform);
		SpriteRenderer sprite = Step<SpriteRenderer>(steps, 1).GetComponent<SpriteRenderer>();
		Host.Set(steps[1].AddComponent<FlyingMessage>(), "_sprites", new[] { Host.Sprite() });
		Animator animator = Make<Animator>();
		RemoteAnimationTrigger trigger = Step<RemoteAnimationTrigger>(steps, 2).GetComponent<RemoteAnimationTrigger>();
		Host.Set(trigger, "_animator", animator);
		Host.Set(trigger, "_animationProperty", "Lesson");
		Host.Set(trigger, "_animationPropertyValue", 3);
		Host.Set(trigger, "_autoAdvance", 0.5f);
		Host.Set(Step<GameStageChanger>(steps, 3).GetComponent<GameStageChanger>(), "gamestage", EventManager.GameStage.running);
		Step<AnimatedTutorialSequenceEnd>(steps, 4);
		Host.Set(Make<TutorialSequence>(), "steps", steps);
		Host.Frame();
		// After one frame only the first step is active.
		Assert.True(steps[0].activeSelf && !steps[1].activeSelf);
		steps[0].SendMessage("Show");
		Host.Frames(30);
		Assert.True(target.enabled);
		Host.Seconds(2f);
		// Two seconds after Show, the one-second callout is done: its object is destroyed, so
		// Unity's == null holds, and step 1 is active.
		Assert.True(steps[0] == null && steps[1].activeSelf);

		steps[1].SendMessage("Show", 0);
		Host.Frames(10);
		Assert.True(sprite.enabled);
		Assert.Equal(87.31f, steps[1].transform.position.z, 1);
		Assert.Equal(-21.83f, steps[1].transform.position.y, 1);
		// Moving the camera to z 30 and then to z 100 completes the flying-message step.
		cam.transform.position = new Vector3(0, 0, 30);
		Host.Seconds(0.5f);
		cam.transform.position = new Vector3(0, 0, 100);
		Host.Frames(5);
		Assert.True(steps[1] == null && steps[2].activeSelf);

		// The stage is set to intro first so the GameStageChanger's switch to running can be seen.
		EventManager.gamestage = EventManager.GameStage.intro;
		steps[2].SendMessage("Play");
		// Play sets the animator integer at once. With _autoAdvance 0.5 the step is still active
		// at 0.3 s, and by 0.6 s the sequence has moved on.
		Assert.Equal(3, animator.GetInteger("Lesson"));
		Host.Seconds(0.3f);
		Assert.True(steps[2].activeSelf);
		Host.Seconds(0.3f);
		Assert.True(steps[3].activeSelf);
		steps[3].SendMessage("TriggerStage");
		Assert.Equal(EventManager.GameStage.running, EventManager.gamestage);
		Host.Frames(2);
		Assert.True(steps[4].activeSelf);
		// EndSequence deactivates the last step.
		steps[4].SendMessage("EndSequence");
		Assert.False(steps[4].activeSelf);
	}

	[Fact]
	public void CalloutPopsBackToItsTargetsOwnSizeAndCompletesItsStepWhenTheTargetGoes()
	{
		GameObject[] steps = new GameObject[3];
		Transform[] targets = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			Renderer target = Make<MeshRenderer>();
			target.sharedMaterial = Host.Material();
			targets[i] = target.transform;
			targets[i].localScale = new Vector3(2, 2, 2);
			Callout callout = Step<Callout>(steps, i).GetComponent<Callout>();
			Host.Set(callout, "visibilityTime", 1f);
			Host.Set(callout, "target", targets[i]);
			// Both callouts use the additive effect; once the first one completes, its target's
			// scale is back at 2.
			Host.Set(callout, "additiveEffect", true);
		}
		// A plain last step gives the sequence somewhere to go after the second callout.
		steps[2] = new GameObject("step2");
		Host.Set(Make<TutorialSequence>(), "steps", steps);
		Host.Frame();
		steps[0].SendMessage("Show");
		Host.Seconds(3f);
		Assert.True(steps[0] == null && steps[1].activeSelf);
		Assert.Equal(new Vector3(2, 2, 2), targets[0].localScale);
		steps[1].SendMessage("Show");
		Host.Frames(10);
		// Destroying the second target completes its step without any error being logged.
		Object.Destroy(targets[1].gameObject);
		Host.Frames(2);
		Assert.True(steps[1] == null && steps[2].activeSelf);
		Assert.Empty(Host.errors);
	}

	internal static T Off<T>(GameObject go) where T : Behaviour
	{
		// The component is added disabled, so its Update does not run.
		T c = go.AddComponent<T>();
		c.enabled = false;
		return c;
	}

	internal static OptionControl Options()
	{
		// Builds a disabled GUIMain and a disabled OptionControl with one texture and an icon
		// MultiTexture for its Xbox mapping field.
		Off<GUIMain>(new GameObject("GUIMain"));
		GameObject oc = new GameObject("Controls");
		oc.AddComponent<GUITexture>();
		OptionControl options = Off<OptionControl>(oc);
		Host.Set(options, "textures", new[] { Host.Texture(1, 1) });
		GameObject icon = new GameObject("icon");
		icon.AddComponent<GUITexture>();
		MultiTexture frames = icon.AddComponent<MultiTexture>();
		frames.frames = new[] { Host.Texture(1, 1) };
		Host.Set(options, "_XBoxMappingIconTexture", frames);
		return options;
	}

	[Fact]
	public void TypewriterTypesMessagesConfirmAndBackMoveAndTheCameraFollowsTheControl()
	{
		InputHandler input = Inputs();
		input.tutorialNavigation = true;
		Plane();
		OptionControl options = Options();
		// One binding: when rightAileron is focused, the chase camera goal moves to (2, 1, 0).
		var bind = new OptionControl.BindCameraCoordinates { playerControlParameter = InputHandler.PlayerControlParameter.rightAileron, goalOffset = new Vector3(2, 1, 0) };
		Host.Set(options, "_bindCameraCoordinates", new[] { bind });
		ChaseCamera chase = Off<ChaseCamera>(new GameObject("Chase"));
		Host.Set(chase, "skyParticles", Make<ParticleSystem>());
		ChaseCameraRemote remote = Make<ChaseCameraRemote>();
		TextChanger typer = Make<TextChanger>();
		AudioSource audio = typer.gameObject.AddComponent<AudioSource>();
		UnityEngine.UI.Text text = typer.gameObject.AddComponent<UnityEngine.UI.Text>();
		var msgs = new TextChanger.messageList[2];
		msgs[0].message = "Hi. You";
		msgs[0].focusedControls = new[] { InputHandler.PlayerControlParameter.leftAileron };
		msgs[1].message = "Go";
		msgs[1].focusedControls = new[] { InputHandler.PlayerControlParameter.rightAileron };
		var o = new TextChanger.Options { activated = true, typeOnEffect = true, autoAdvance = true, autoAdvancePause = 30, charactersPerSecond = 10, typeSound = Host.Clip("type", 0.1f), cursorBlinkRate = 2 };
		Host.Set(typer, "_messageList", msgs);
		Host.Set(typer, "_options", o);
		Host.Set(typer, "_textComponent", text);
		Host.Set(typer, "_chaseCameraRemote", remote);
		Host.Frames(12);
		// After 12 frames at 10 characters a second, two characters and the cursor _ show. The
		// first message focuses leftAileron and the chase camera is overridden.
		Assert.Equal("Hi_", text.text);
		Assert.Same(o.typeSound, audio.clip);
		Assert.True(chase.chaseOverride);
		Assert.Equal(InputHandler.PlayerControlParameter.leftAileron, options.currentBindingParameter);
		Host.Seconds(2);
		Assert.StartsWith("Hi. You", text.text);
		// Return moves to message 1: "G_" typed so far, index 1 (compared as a float), focus on
		// rightAileron and the camera goal taken from the binding.
		Host.Key(KeyCode.Return, true);
		Host.Frame();
		Host.Key(KeyCode.Return, false);
		Host.Frames(5);
		Assert.Equal("G_", text.text);
		Assert.Equal(1f, typer.pMessageIndex);
		Assert.Equal(InputHandler.PlayerControlParameter.rightAileron, options.currentBindingParameter);
		Assert.Equal(new Vector3(2, 1, 0), chase.tempGoalPos);
		Host.Seconds(1);
		// Holding Backspace for nine frames goes back to message 0, shown as "Hi. _"; a second
		// later focus is back on leftAileron.
		Host.Key(KeyCode.Backspace, true);
		Host.Frames(9);
		Assert.Equal("Hi. _", text.text);
		Assert.Equal(0f, typer.pMessageIndex);
		Host.Key(KeyCode.Backspace, false);
		Host.Seconds(1);
		Assert.Equal(InputHandler.PlayerControlParameter.leftAileron, options.currentBindingParameter);
	}

	[Fact]
	public void TypewriterWithoutACameraRemoteStillTypes()
	{
		Inputs().tutorialNavigation = true;
		Plane();
		TextChanger typer = Make<TextChanger>();
		UnityEngine.UI.Text text = typer.gameObject.AddComponent<UnityEngine.UI.Text>();
		var msgs = new TextChanger.messageList[1];
		msgs[0].message = "Hi";
		msgs[0].focusedControls = new[] { InputHandler.PlayerControlParameter.leftAileron };
		Host.Set(typer, "_messageList", msgs);
		Host.Set(typer, "_options", new TextChanger.Options { activated = true, typeOnEffect = true, charactersPerSecond = 10 });
		Host.Set(typer, "_textComponent", text);
		Host.Frames(30);
		// With no chase camera remote and no type sound, the message still types and nothing is
		// logged as an error.
		Assert.StartsWith("Hi", text.text);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void PracticeGatesSpawnAheadOneASecondTheTrajectoryIsPlottedAndAGateFlownThroughCountsAndPlaysItsNote()
	{
		Player p = Tutorial();
		GameObject[] gates = GameObject.FindGameObjectsWithTag("Gate");
		Assert.Single(gates);
		// At the start there is one gate, 95 to 200 units ahead in the plane's own space.
		Assert.InRange(p.transform.InverseTransformPoint(gates[0].transform.position).z, 95f, 200f);
		Host.Seconds(3.5f);
		// After 3.5 s there are four gates, one more each second.
		Assert.Equal(4, GameObject.FindGameObjectsWithTag("Gate").Length);
		Gate gate = Object.FindObjectsOfType<Gate>()[0];
		// The plane is put 2 units before the gate along its up axis, facing and moving through it
		// at 20 units a second; ten frames later the gate is touched.
		p.transform.rotation = Quaternion.LookRotation(gate.transform.up);
		p.transform.position = gate.transform.position - gate.transform.up * 2;
		p.rigidbody.velocity = gate.transform.up * 20;
		Host.Frames(10);
		Assert.True(gate.touched);
		TrajectoryPlotter plotter = p.GetComponent<TrajectoryPlotter>();
		// The plotter's private length and plot fields are read by name.
		Assert.True((int)ComponentTests.Field(plotter, "_trajectoryLength") > 0);
		Vector3[] plot = (Vector3[])ComponentTests.Field(plotter, "_trajectoryPlot");
		Assert.Equal(p.transform.position, plot[0]); // the plot starts at the plane
		Gate ahead = Object.FindObjectsOfType<Gate>().First(g => !g.touched); // a gate put on the path, turned to the plane: the plot ends in its box
		// The gate is moved 4 units ahead along the velocity and turned off and on, then the plot
		// is drawn again through OnRenderObject.
		ahead.transform.position = p.transform.position + p.rigidbody.velocity.normalized * 4;
		ahead.gameObject.SetActive(false); ahead.gameObject.SetActive(true);
		plotter.SendMessage("OnRenderObject");
		Vector3 half = ahead.GetComponent<BoxCollider>().size * 0.5f;
		// A point counts as inside when, in the gate's local space, each axis is within half the
		// box size. The last plotted point passes and no earlier one does.
		System.Predicate<int> inGate = i => { Vector3 l = ahead.transform.InverseTransformPoint(plot[i]); return Mathf.Abs(l.x) <= half.x && Mathf.Abs(l.y) <= half.y && Mathf.Abs(l.z) <= half.z; };
		int end = (int)ComponentTests.Field(plotter, "_trajectoryLength");
		Assert.True(inGate(end));
		Assert.DoesNotContain(Enumerable.Range(0, end), inGate);
		// Flying through the gate played a ring note on a pooled source.
		Assert.Contains(RingNoteManager.ringnotemanager.GetComponent<ObjectPool>().pool, n => n.activeSelf && n.audio.isPlaying);
		Assert.Empty(Host.errors);
	}
}
