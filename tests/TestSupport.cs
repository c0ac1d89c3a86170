using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh world with its own PlayerPrefs file.
public abstract class EngineTest : IDisposable
{
	protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "strato-prefs-" + Guid.NewGuid().ToString("N") + ".txt");

	protected EngineTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile);
		Host.Reset();
	}

	public void Dispose()
	{
		if (File.Exists(prefsFile)) File.Delete(prefsFile);
	}

	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}
}
