using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh world with its own PlayerPrefs file.
public abstract class EngineTest : IDisposable
{
	/// <summary>
	/// The GUID gives every test its own prefs file, so no saved values carry over between tests.
	/// </summary>
	protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "strato-prefs-" + Guid.NewGuid().ToString("N") + ".txt");

	protected EngineTest()
	{
		// This is set before Host.Reset so that the new world reads this test's file.
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile);
		Host.Reset();
	}

	public void Dispose()
	{
		// The file may not exist if nothing was saved.
		if (File.Exists(prefsFile)) File.Delete(prefsFile);
	}

	// The player's way into a level: the game starts at the Menu (which starts the run), then loads the level.
	protected static void Play(string level)
	{
		Scenes.Register();
		Host.LoadLevel("Menu"); Host.Frame();
		Host.LoadLevel(level);
	}

	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}
}
