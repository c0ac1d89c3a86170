// The start: does what the Unity player does. Registers the scenes, loads "Menu", feeds input
// (the default run, or the input script named by the first argument), runs frames and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Each line is a command: "wait s" runs s seconds of frames; "key K s" and "hold K s" press K,
	/// run s seconds, then release it.
	/// </summary>
	const string DefaultRun = @"wait 2
key DownArrow 0.1
wait 0.2
key Return 0.1
wait 4
hold W 3
key Escape 0.1
wait 1
key Escape 0.1
wait 1
hold Escape 2.5
wait 3
hold Escape 3
wait 1";

	/// <summary>
	/// The value last printed for each snapshot key; Show compares against it.
	/// </summary>
	static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
	/// <summary>
	/// The clock time at which each key was last printed, used to throttle repeated changes.
	/// </summary>
	static readonly Dictionary<string, float> shownAt = new Dictionary<string, float>();
	/// <summary>
	/// Simulated seconds, advanced by 1/60 for each frame run.
	/// </summary>
	static float clock;

	public static int Main(string[] args)
	{
		string script = args.Length > 0 ? File.ReadAllText(args[0]) : DefaultRun;
		Start();
		foreach (string raw in script.Split('\n'))
		{
			// Trim also removes the carriage return left by CRLF files; blank lines and lines
			// starting with # are skipped.
			string[] w = raw.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			if (Host.quitRequested) break;
			Console.WriteLine("> " + raw.Trim());
			// Invariant culture makes "0.1" parse the same under any system locale.
			float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
			switch (w[0])
			{
				case "wait": Run(F(1)); break;
				case "key": case "hold":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
					// After the release one more frame runs so the game sees the key go up.
					Host.Key(key, true); Run(F(2)); Host.Key(key, false); Run(1 / 60f); break;
				case "click": Host.Click(new Vector2(F(1), F(2))); Run(2 / 60f); break;
				case "mouse": Host.Mouse(new Vector2(F(1), F(2))); Run(1 / 60f); break;
				// Sets the axis without running any frames.
				case "axis": Host.Axis(w[1], F(2)); break;
				// Start runs Host.Reset, registers the scenes again and loads Menu.
				case "restart": Application.Quit(); Start(); break;
				case "level": Host.LoadLevel(w[1]); Run(1 / 60f); break;
				default: Console.WriteLine("? unknown command " + w[0]); break;
			}
			// Flush prints every changed value at once, ignoring the throttle, so each command
			// ends with the current screen.
			Show(true);
		}
		if (Host.quitRequested) Console.WriteLine("quit requested by the game");
		Console.WriteLine("errors: " + Host.errors.Count);
		foreach (string e in Host.errors) Console.WriteLine("  " + e.Split('\n')[0]);
		// The exit code is 1 when any error was recorded.
		return Host.errors.Count == 0 ? 0 : 1;
	}

	static void Start()
	{
		Host.Reset();
		Scenes.Register();
		Host.AddScene("OldMenu", Scenes.BuildOldMenu);
		Host.LoadLevel("Menu");
		Show();
	}

	static void Run(float seconds)
	{
		// Frame count is the ceiling of seconds × 60 less a small margin: 0.1f × 60 comes out
		// slightly above 6 in float, which would give 7 frames without the 0.001. Running stops
		// early once the game requests quit.
		for (int n = Mathf.CeilToInt(seconds * 60f - 0.001f); n > 0 && !Host.quitRequested; n--)
		{
			Host.Frame();
			clock += 1 / 60f;
			Show();
		}
	}

	// Prints what changed on the screen: a value that keeps changing at most every quarter second (the flight every second).
	static void Show(bool flush = false)
	{
		Dictionary<string, string> now = new Dictionary<string, string>();
		now["level"] = Application.loadedLevelName;
		if (GUIMain.guimain)
		{
			now["focus"] = GUIMain.guimain.focus ? GUIMain.guimain.focus.name : "-";
			// blackScreen is a private field, so it is read through reflection; the fade printed
			// is its alpha to one decimal.
			GUITexture black = (GUITexture)typeof(GUIMain).GetField("blackScreen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GUIMain.guimain);
			now["fade"] = black.color.a.ToString("0.0", CultureInfo.InvariantCulture);
			now["open"] = GUIMain.guimain.currentOpenedParent ? GUIMain.guimain.currentOpenedParent.name : "-";
		}
		List<string> tiles = new List<string>();
		// A tile counts only when visible and fully faded in.
		foreach (GUITile tile in UnityEngine.Object.FindObjectsOfType<GUITile>()) if (tile.visible && tile.visibility == 1f) tiles.Add(tile.name);
		now["tiles"] = string.Join(" ", tiles);
		now["screen"] = Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : " windowed") + ", UI scale " + GUIMain.UIScale.ToString("0.00", CultureInfo.InvariantCulture);
		now["paused"] = EventManager.paused.ToString();
		if (PlayButton.playbutton) now["play mode"] = PlayButton.playbutton.transition.ToString();
		if (Player.player && Player.player.rigidbody)
		{
			now["score"] = Player.player.ringScore + " rings, " + Player.player.stuntScore + " points";
			now["flight"] = "speed " + Mathf.Round(Player.player.rigidbody.velocity.magnitude) + ", altitude " + Mathf.Round(Player.player.transform.position.y) + ", pillars " + GameObject.FindGameObjectsWithTag("Obstacle").Length;
		}
		// Texts almost fully transparent count as hidden; newlines are escaped so each value
		// prints on one line. Texts sharing a name share one key, and the later loop overwrites
		// the earlier.
		foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>())
			if (t.enabled && !string.IsNullOrEmpty(t.text) && t.color.a > 0.05f) now["text " + t.name] = t.text.Replace("\n", "\\n");
		foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
			if (t.enabled && !string.IsNullOrEmpty(t.text)) now["text " + t.name] = t.text.Replace("\n", "\\n");
		foreach (var pair in now)
		{
			// A new or changed value prints when flushing, on its first appearance, or once 0.25 s
			// (1 s for flight) has passed since that key last printed. Example: score printed at
			// 1.00 and changed at 1.10 stays silent; shown still holds the old value, so if it
			// still differs at 1.25 the newest value prints then.
			if ((!shown.TryGetValue(pair.Key, out string old) || old != pair.Value) && (flush || !shownAt.ContainsKey(pair.Key) || clock - shownAt[pair.Key] >= (pair.Key == "flight" ? 1f : 0.25f)))
			{
				Console.WriteLine(clock.ToString("0.00", CultureInfo.InvariantCulture) + "  " + pair.Key + ": " + pair.Value);
				shown[pair.Key] = pair.Value; shownAt[pair.Key] = clock;
			}
		}
		// Iterates over a copy because keys are removed from shown inside the loop; a removed key
		// prints at once when it reappears.
		foreach (string key in new List<string>(shown.Keys))
			if (!now.ContainsKey(key)) { Console.WriteLine(clock.ToString("0.00", CultureInfo.InvariantCulture) + "  " + key + " gone"); shown.Remove(key); shownAt.Remove(key); }
	}
}
