// Stand-in for the Unity player: loads scene 0 (the GameObject "GameManager" with the game's GameManager),
// runs frames on simulated time, applies an input script's touches, mouse and keys at their times, and stops after the given seconds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		float seconds = 10f, fps = 30f;
		string input = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--seconds": seconds = Float(args[i + 1]); break;
				case "--fps": fps = Float(args[i + 1]); break;
				case "--input": input = args[i + 1]; break;
				case "--screen":
					string[] size = args[i + 1].Split('x');
					Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
					break;
				default:
					Console.Error.WriteLine("usage: Player [--seconds N] [--fps N] [--input FILE] [--screen WxH]");
					return 2;
			}
		}
		List<string[]> script = new List<string[]>();
		if (input != null)
			foreach (string line in File.ReadAllLines(input))
			{
				string trimmed = line.Trim();
				if (trimmed.Length > 0 && !trimmed.StartsWith("#")) script.Add(trimmed.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			}

		EngineLoop.FrameTime = 1f / fps;
		LoadScene0();
		int next = 0;
		while (Time.realtimeSinceStartup < seconds - EngineLoop.FrameTime * 0.5f && !Application.QuitRequested)
		{
			while (next < script.Count && Float(script[next][0]) <= Time.realtimeSinceStartup + EngineLoop.FrameTime * 0.5f)
				Apply(script[next++]);
			EngineLoop.Step();
		}
		Debug.Log("Player stopped after " + Time.realtimeSinceStartup.ToString("0.##", CultureInfo.InvariantCulture) + " s, " + Time.frameCount + " frames.");
		return 0;
	}

	// Scene 0 holds one object, "GameManager", with the game's GameManager component.
	static void LoadScene0()
	{
		Type gameManager = Type.GetType("GameManager, Assembly-CSharp");
		if (gameManager == null)
		{
			Debug.LogWarning("Scene 0: the GameManager script is not in this build; running the empty scene.");
			return;
		}
		new GameObject("GameManager", gameManager);
	}

	// One line of the input script: TIME touch down|move ID X Y, TIME touch up ID, TIME mouse X Y down|up, TIME key NAME down|up.
	static void Apply(string[] words)
	{
		switch (words[1])
		{
			case "touch":
				int id = int.Parse(words[3]);
				if (words[2] == "up") Input.TouchUp(id);
				else if (words[2] == "down") Input.TouchDown(id, new Vector2(Float(words[4]), Float(words[5])));
				else Input.TouchMove(id, new Vector2(Float(words[4]), Float(words[5])));
				break;
			case "mouse":
				Input.SetMouse(new Vector3(Float(words[2]), Float(words[3]), 0f), words[4] == "down");
				break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(words[2], out key))
					goto default;
				Input.SetKey(key, words[3] == "down");
				break;
			default:
				Debug.LogWarning("Input script: unknown line '" + string.Join(" ", words) + "'");
				break;
		}
	}

	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
