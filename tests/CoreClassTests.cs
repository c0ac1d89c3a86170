/*
 * Checks three core helpers: EventManager's pause events, time scale and layout event;
 * VMath.Remap's clamping and exponent; and GhostPrefs storage, which must stay apart from plain
 * PlayerPrefs across a restart.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class CoreClassTests : EngineTest
{
	[Fact]
	public void PauseRaisesItsEventsOnceAndStopsTimeAndAResizeRaisesTheLayoutEvent()
	{
		EventManager.paused = false;
		int pauses = 0, resumes = 0, layouts = 0;
		EventManager.OnGameStateChanged onPause = () => pauses++, onResume = () => resumes++;
		EventManager.OnLayoutChange onLayout = () => layouts++;
		EventManager.onPause += onPause; EventManager.onUnPause += onResume; EventManager.onLayoutChange += onLayout;
		Make<EventManager>();
		EventManager.playerTimeScale = 0.5f;
		Host.Frames(2);
		Assert.Equal(0.5f, Time.timeScale);
		EventManager.paused = true;
		// Setting paused to true twice still counts one onPause, so the event fires only on a
		// change.
		EventManager.paused = true;
		Host.Frames(2);
		Assert.Equal(1, pauses);
		Assert.Equal(0f, Time.deltaTime);
		EventManager.paused = false;
		Host.Frames(2);
		Assert.Equal(1, resumes);
		// After resuming, the frame step is playerTimeScale times 1/60 s, which is 0.5/60 ≈
		// 0.00833.
		Assert.Equal(0.5f / 60f, Time.deltaTime, 5);
		Make<ResolutionController>().TryChangeResolution(2);
		Host.Frames(2);
		Assert.Equal(2, layouts);
		EventManager.onPause -= onPause; EventManager.onUnPause -= onResume; EventManager.onLayoutChange -= onLayout;
		EventManager.playerTimeScale = 1f;
	}

	[Fact]
	public void RemapClampsByDefaultAndShapesWithItsExponent()
	{
		// For a value of 0.5 with exponent 3: 0.5³ = 0.125, and 5 + 0.125 × 20 = 7.5. A value of 2
		// clamps to 25. Input 500 on the range 100..1 clamps to 2.5, and with clamping off, 0 on
		// 0.25..1 gives t = -1/3 and 0.5 - 1/6 = 1/3.
		Assert.Equal(7.5f, VMath.Remap(0f, 1f, 5f, 25f, 0.5f, 3f), 4);
		Assert.Equal(25f, VMath.Remap(0f, 1f, 5f, 25f, 2f, 3f), 4);
		Assert.Equal(2.5f, VMath.Remap(100f, 1f, 2.5f, 1f, 500f), 4);
		Assert.Equal(1f / 3f, VMath.Remap(0.25f, 1f, 0.5f, 1f, 0f, 1f, false), 4);
	}

	[Fact]
	public void GhostPrefsValueSurvivesSaveAndARestartNotInPlainTextNorUnderThePlainKey()
	{
		PlayerPrefs.SetInt("ringHiScore", 7);
		GhostPrefs.SetInt("ringHiScore", 4242);
		GhostPrefs.Save();
		Host.Reset();
		Assert.Equal(4242, GhostPrefs.GetInt("ringHiScore", 0));
		Assert.Equal(7, PlayerPrefs.GetInt("ringHiScore"));
		string file = File.ReadAllText(prefsFile);
		// The file must not contain 4242, and the key text appears only once (Split gives two
		// pieces).
		Assert.DoesNotContain("4242", file);
		Assert.Equal(2, file.Split("ringHiScore").Length);
	}
}
