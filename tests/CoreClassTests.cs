using System.IO;
using UnityEngine;
using Xunit;

public class CoreClassTests : EngineTest
{
	[Fact]
	public void PauseRaisesItsEventsOnceAndStopsTimeUntilResumed()
	{
		int pauses = 0, resumes = 0;
		EventManager.OnGameStateChanged onPause = () => pauses++, onResume = () => resumes++;
		EventManager.onPause += onPause; EventManager.onUnPause += onResume;
		Make<EventManager>();
		EventManager.playerTimeScale = 0.5f;
		Host.Frames(2);
		Assert.Equal(0.5f, Time.timeScale);
		EventManager.paused = true;
		EventManager.paused = true;
		Host.Frames(2);
		Assert.Equal(1, pauses);
		Assert.Equal(0f, Time.deltaTime);
		EventManager.paused = false;
		Host.Frames(2);
		Assert.Equal(1, resumes);
		Assert.Equal(0.5f / 60f, Time.deltaTime, 5);
		EventManager.onPause -= onPause; EventManager.onUnPause -= onResume;
		EventManager.playerTimeScale = 1f;
	}

	[Fact]
	public void RemapClampsByDefaultAndShapesWithItsExponent()
	{
		Assert.Equal(7.5f, VMath.Remap(0f, 1f, 5f, 25f, 0.5f, 3f), 4);
		Assert.Equal(25f, VMath.Remap(0f, 1f, 5f, 25f, 2f, 3f), 4);
		Assert.Equal(2.5f, VMath.Remap(100f, 1f, 2.5f, 1f, 500f), 4);
		Assert.Equal(1f / 3f, VMath.Remap(0.25f, 1f, 0.5f, 1f, 0f, 1f, false), 4);
	}

	[Fact]
	public void GhostPrefsValueSurvivesSaveAndARestartAndIsNotPlainText()
	{
		PlayerPrefs.SetInt("ringHiScore", 7);
		GhostPrefs.SetInt("ringHiScore", 4242);
		GhostPrefs.Save();
		Host.Reset();
		Assert.Equal(4242, GhostPrefs.GetInt("ringHiScore", 0));
		Assert.Equal(7, PlayerPrefs.GetInt("ringHiScore"));
		string file = File.ReadAllText(prefsFile);
		Assert.DoesNotContain("4242", file);
		Assert.Equal(2, file.Split("ringHiScore").Length);
	}

	[Fact]
	public void ResolutionControllerResizesTheScreenAndTheLayoutFollows()
	{
		int layouts = 0;
		EventManager.OnLayoutChange onLayout = () => layouts++;
		EventManager.onLayoutChange += onLayout;
		Make<EventManager>();
		ResolutionController resolution = Make<ResolutionController>();
		Host.Frame();
		Assert.Equal("1280 x 720", resolution.CurrentResolutionString);
		resolution.TryChangeResolution(5);
		Host.Frame();
		Assert.Equal(new Vector2(1920, 1080), new Vector2(Screen.width, Screen.height));
		Assert.Equal(5, resolution.CurrentResolutionIndex);
		Assert.Equal(2, layouts);
		resolution.TryChangeResolution(0);
		resolution.TryChangeDisplayMode(ResolutionController.DisplayModes.Fullscreen);
		Assert.True(Screen.fullScreen);
		Assert.Equal(800, Screen.width);
		resolution.TryChangeDisplayMode(ResolutionController.DisplayModes.Borderless);
		Assert.False(Screen.fullScreen);
		Assert.Equal(1920, Screen.width);
		EventManager.onLayoutChange -= onLayout;
	}

	[Fact]
	public void MusicChannelCountsBeatsFromTheClipTimeAndQuantizesChangesToTheBar()
	{
		MusicChannel channel = new GameObject("music").AddComponent<AudioSource>().gameObject.AddComponent<MusicChannel>();
		MusicalScore.TimeInfo info = new MusicalScore.TimeInfo { tempo = 120 };
		MusicalScore.Variation main = new MusicalScore.Variation { clip = Host.Clip("main", 16f), loop = true };
		MusicalScore.Variation drop = new MusicalScore.Variation { clip = Host.Clip("drop", 16f), loop = true };
		Host.Frame();
		channel.StartPlaying(main, info, false);
		Host.Seconds(2.3f);
		Assert.Equal(1, (int)channel.bar);
		Assert.Equal(0.6f, channel.beat, 2);
		Assert.Equal(2, (int)channel.sixteenth);
		channel.StartPlaying(drop, info, true);
		Host.Seconds(1.5f);
		Assert.Same(main.clip, channel.audio.clip);
		Host.Seconds(0.5f);
		Assert.Same(drop.clip, channel.audio.clip);
		Assert.InRange(channel.beat, 0.5f, 0.6f);
	}

	[Fact]
	public void StepCompleteFromAGameStageChangerActivatesTheNextStep()
	{
		int changes = 0;
		EventManager.OnGameStateChanged onStage = () => changes++;
		EventManager.onGameStageChanged += onStage;
		EventManager.gamestage = EventManager.GameStage.intro;
		Make<EventManager>();
		GameObject[] steps = { new GameObject("fly"), new GameObject("turn"), new GameObject("land") };
		GameStageChanger changer = steps[0].AddComponent<GameStageChanger>();
		Host.Set(changer, "gamestage", EventManager.GameStage.running);
		Host.Set(Make<TutorialSequence>(), "steps", steps);
		Host.Frame();
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(steps, s => s.activeSelf));
		changer.TriggerStage();
		Host.Frames(3);
		Assert.Equal(EventManager.GameStage.running, EventManager.gamestage);
		Assert.Equal(1, changes);
		Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(steps, s => s.activeSelf));
		EventManager.onGameStageChanged -= onStage;
	}
}
