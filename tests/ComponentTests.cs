using UnityEngine;
using Xunit;

public class ComponentTests : EngineTest
{
	static T Util<T>(Transform parent, Transform target) where T : MapUtil
	{
		T m = Make<T>();
		m.transform.parent = parent;
		m.enabled = false;
		Host.Set(m, "config", new MapUtil.Config { triggerTarget = target });
		return m;
	}

	[Fact]
	public void MapTriggersFreezeATargetAndEaseTheGameTimeThereAndBack()
	{
		EventManager.paused = false;
		EventManager.playerTimeScale = EventManager.scriptedEventTimeScale = 1f;
		Make<EventManager>();
		Rigidbody body = Make<Rigidbody>();
		body.useGravity = false;
		body.velocity = new Vector3(0, 0, 10);
		MU_RemoteTrigger remote = Util<MU_RemoteTrigger>(null, body.transform);
		remote.enabled = true;
		MU_ObjectFreezer freezer = Util<MU_ObjectFreezer>(remote.transform, body.transform);
		Host.Set(freezer, "_unfreezeBehaviour", MU_ObjectFreezer.UnfreezeBehaviour.RestoreVelocity);
		MU_TimeScaler slow = Util<MU_TimeScaler>(null, body.transform);
		Host.Set(slow, "timeScale", 0.5f);
		Host.Set(remote, "_triggerActivateLink", slow);
		Host.Frame();
		remote.ActivateTargets();
		Assert.True(freezer.enabled && slow.enabled && body.isKinematic);
		Assert.Equal(Vector3.zero, body.velocity);
		Host.Seconds(1);
		Assert.Equal(0.5f, EventManager.scriptedEventTimeScale, 2);
		Assert.Equal(0.5f, Time.timeScale, 2);
		remote.DeactivateTargets();
		Assert.False(body.isKinematic);
		Assert.Equal(10f, body.velocity.z);
		Host.Seconds(1);
		Assert.Equal(1f, Time.timeScale);
		TimeScaler scaler = Make<TimeScaler>();
		Host.Set(scaler, "timeScale", 0.25f);
		Host.Set(scaler, "transitionSpeed", 3f);
		Host.Frame();
		scaler.SetTimeScale();
		Host.Seconds(0.5f);
		Assert.Equal(0.25f, EventManager.scriptedEventTimeScale);
		EventManager.scriptedEventTimeScale = 1f;
	}

	static object Field(object o, string name)
	{
		return o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
	}

	[Fact]
	public void GhostPrefsExampleEncryptsAndDecryptsAndAutoSaveKeepsPrefsOnDestroyAndLevelLoad()
	{
		EncryptionExample example = Make<EncryptionExample>();
		Host.Frame();
		Assert.Equal("savedString", GhostPrefs.GetString("stringKey", null));
		Host.Mouse(new Vector2(200, 720 - 175));
		Host.Type("paper plane");
		Host.Frame();
		Host.Click(new Vector2(150, 720 - 240));
		Host.Frame();
		string cipher = (string)Field(example, "encryptedString");
		Assert.NotEqual("paper plane", cipher);
		Assert.Equal("paper plane", GhostPrefs.DecryptString(cipher));
		Host.Frame();
		Host.Click(new Vector2(300, 720 - 240));
		Host.Frame();
		Assert.Equal("paper plane", Field(example, "guiDecryptedString"));

		Host.AddScene("Next", () => { });
		GhostPrefsAutoSave autosave = Make<GhostPrefsAutoSave>();
		Object.DontDestroyOnLoad(autosave.gameObject);
		GhostPrefs.SetInt("rings", 7);
		Host.Frame();
		Assert.False(System.IO.File.Exists(prefsFile));
		Host.LoadLevel("Next");
		Host.Frame();
		Assert.True(System.IO.File.Exists(prefsFile));
		GhostPrefs.SetInt("stunts", 3);
		Object.Destroy(autosave.gameObject);
		Host.Frame();
		Host.Reset();
		Assert.Equal(7, GhostPrefs.GetInt("rings", 0));
		Assert.Equal(3, GhostPrefs.GetInt("stunts", 0));
	}
}
