/*
 * Tests four small pieces, each on its own: the Rotator's timed quarter turn, MultiTexture's frame
 * choice, LerpPos sliding and hiding, and the GhostPrefs helpers for strings, JSON and bytes.
 */
using System.Collections.Generic;
using Scarlet.GhostPrefs;
using UnityEngine;
using Xunit;

public class SmallComponentTests : EngineTest
{
	[Fact]
	public void RotatorTurnsNinetyDegreesAboutYOverASecond()
	{
		Rotator rotator = Make<Rotator>();
		Host.Frame();
		// The turn starts only once the private trigger is set, one frame in.
		Host.Set(rotator, "rotateTrigger", true);
		Host.Frames(30);
		float halfway = rotator.transform.eulerAngles.y;
		Host.Frames(40);
		// After 30 of the 70 frames the turn is about halfway (40° to 50°), and it ends at 90°.
		Assert.InRange(halfway, 40f, 50f);
		Assert.Equal(90f, rotator.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void MultiTextureShowsFrameModuloCountAndMinusOneClears()
	{
		GameObject go = new GameObject("frames");
		GUITexture gt = go.AddComponent<GUITexture>();
		MultiTexture multi = go.AddComponent<MultiTexture>();
		Texture[] frames = { Host.Texture(1, 1), Host.Texture(1, 1), Host.Texture(1, 1) };
		Host.Set(multi, "frames", frames);
		Host.Frame();
		Assert.Same(frames[0], gt.texture);
		// Frame numbers wrap by the frame count: 7 % 3 = 1. For -4, C# gives -4 % 3 = -1, which
		// wraps to frames[2]. Only -1 clears the texture.
		multi.UpdateFrames(7);
		Assert.Same(frames[1], gt.texture);
		multi.UpdateFrames(-4);
		Assert.Same(frames[2], gt.texture);
		multi.UpdateFrames(-1);
		Assert.Null(gt.texture);
	}

	[Fact]
	public void LerpPosSlidesAlongItsForwardAxisAndHidesItsRenderers()
	{
		GameObject go = new GameObject("slider");
		go.transform.position = new Vector3(0, 0, 10);
		LerpPos lerp = go.AddComponent<LerpPos>();
		Renderer shown = new GameObject("mesh").AddComponent<MeshRenderer>();
		Host.Set(lerp, "backSlideAmount", 4f);
		Host.Set(lerp, "rendererList", new Renderer[] { shown });
		Host.Frame();
		// With backSlideAmount 4 and a start at z 10, lerp 0 sits 4 back at z 6 and lerp 1 at z
		// 10; the renderers are shown at 1 and hidden at 0.
		Assert.Equal(6f, go.transform.position.z, 3);
		lerp.SetLerpPos(1f);
		Assert.Equal(10f, go.transform.position.z, 3);
		Assert.True(shown.enabled);
		lerp.SetLerpPos(0f);
		Assert.Equal(6f, go.transform.position.z, 3);
		Assert.False(shown.enabled);
	}

	[Fact]
	public void GhostPrefsUtilsRoundTripDictionaryAndBytes()
	{
		var dict = new Dictionary<string, string> { { "a", "1" }, { "key", "value" } };
		string csv = Utils.DictionaryToString(dict);
		// Pairs are written as key:value and joined with commas, in the dictionary's order.
		Assert.Equal("a:1,key:value", csv);
		Assert.Equal(dict, Utils.StringToDictionary(csv));
		var json = new Dictionary<string, string> { { "name", "Robin \"Tempest\" Hale" }, { "path", "C:\\strato\tend" } };
		// Quotes, a backslash and a tab must all survive DictionaryToJSON, which is checked by
		// parsing the result with System.Text.Json.
		Assert.Equal(json, System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(Utils.DictionaryToJSON(json)));
		byte[] bytes = Utils.ByteFromUTF8String("stratO ✈");
		// A non-ASCII character must come back unchanged through UTF-8 and Base64.
		Assert.Equal("stratO ✈", Utils.ByteToUTF8String(Utils.ByteFromBase64String(Utils.ByteToBase64String(bytes))));
	}
}
