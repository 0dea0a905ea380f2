// The start: does the engine's part of loading the arena and running frames on typed input.
// Each line is "N input...": N frames with those inputs held, each going down on the first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Every Print writes here; it is public and not readonly, so another writer can take the place
	/// of the console.
	/// </summary>
	public static TextWriter Out = Console.Out;
	/// <summary>
	/// Last text seen for each Text component, so Report prints a line only on a change; a Text not
	/// seen before counts as empty, so a new Text holding "" prints nothing.
	/// </summary>
	static readonly Dictionary<Text, string> texts = new Dictionary<Text, string>();
	/// <summary>
	/// Motor values last printed for each pad, compared against in Report.
	/// </summary>
	static readonly Dictionary<InputDevice, (float, float)> rumble = new Dictionary<InputDevice, (float, float)>();
	/// <summary>
	/// Root objects seen at the previous Report; comparing them by reference with the current roots
	/// gives the added and removed lines.
	/// </summary>
	static HashSet<GameObject> roots = new HashSet<GameObject>();
	/// <summary>
	/// Whole seconds of game time already logged; Report logs positions when Time.time reaches the
	/// next one.
	/// </summary>
	static int second;

	/// <summary>
	/// A static constructor runs once per process, so calling Start again never adds a second sound
	/// handler.
	/// </summary>
	static Host() => AudioSource.started += source => Print("sound " + source.clip.name);

	public static void Main()
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null) Play(line);
	}

	// Four pads, the arena as scene 0, and one object outside the scene that reloads it.
	public static void Start()
	{
		// Destroys all objects and clears the pads before new ones are added, so Start can begin a
		// fresh run.
		PlayerLoop.Reset();
		texts.Clear();
		rumble.Clear();
		roots.Clear();
		second = 0;
		// Input lines number pads from 1: pad1 is Devices[0].
		for (int i = 0; i < 4; i++) InputManager.Devices.Add(new InputDevice());
		SceneManager.Register(0, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Arena.txt")));
		SceneManager.LoadScene(0);
		var keeper = new GameObject("Keeper");
		keeper.AddComponent<SceneReloader>();
		keeper.AddComponent<DDOL>();
	}

	public static void Play(string line)
	{
		// Text after "#" is dropped; a blank or comment-only line runs no frames.
		string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		var keys = new List<string>();
		// Holding nothing first, and releasing every pad control below, makes each input of this
		// line go down again in its first frame: after "3 fire", a "2 fire" line presses fire
		// afresh.
		Input.Hold(keys);
		foreach (InputDevice d in InputManager.Devices)
			foreach (InputControl c in d.Controls)
			{
				c.Set(false);
				// A stick not named on this line returns to centre.
				c.Value = 0f;
			}
		foreach (string word in words.Skip(1))
		{
			// "pad2:ls=0.5,1" splits into pad2, ls and 0.5,1.
			string[] parts = word.Split(':', '=');
			if (word == "fire") keys.Add("left ctrl");
			else if (parts[0] == "mouse") Input.mousePosition = Vector(parts[1]);
			else if (word.StartsWith("pad") && parts.Length > 1)
			{
				// "pad2" gives Substring(3) = "2", so Devices[1].
				InputDevice d = InputManager.Devices[int.Parse(parts[0].Substring(3)) - 1];
				switch (parts[1])
				{
					case "left": d.DPadLeft.Set(true); break;
					case "right": d.DPadRight.Set(true); break;
					case "lb": d.LeftBumper.Set(true); break;
					case "rb": d.RightBumper.Set(true); break;
					// A short vector is padded with zeros: "0.5" gives (0.5, 0).
					case "ls": (d.LeftStickX.Value, d.LeftStickY.Value) = (Vector(parts[2]).x, Vector(parts[2]).y); break;
					case "rs": (d.RightStickX.Value, d.RightStickY.Value) = (Vector(parts[2]).x, Vector(parts[2]).y); break;
				}
			}
			else keys.Add(word);
		}
		Input.Hold(keys);
		// A count of 0 sets the inputs but runs no frame.
		for (int i = int.Parse(words[0]); i > 0; i--)
		{
			PlayerLoop.Frame();
			Report();
		}
	}

	static void Report()
	{
		List<GameObject> objects = PlayerLoop.Objects.ToList();
		foreach (Text t in objects.Select(o => o.GetComponent<Text>()).Where(t => t != null))
		{
			// Line breaks become " / " so each text stays on one printed line.
			if (t.text != (texts.TryGetValue(t, out string old) ? old : "")) Print(t.name + ": " + t.text.Replace("\r\n", " / "));
			texts[t] = t.text;
		}
		var now = objects.Where(o => !o.transform.parent).ToHashSet();
		// Grouped by name: three new roots named alike print once with " x3" and the position of
		// the first.
		foreach (var added in now.Where(o => !roots.Contains(o)).GroupBy(o => o.name))
			Print("+ " + added.Key + (added.Count() > 1 ? " x" + added.Count() : "") + " " + Format(added.First().transform.position));
		foreach (var gone in roots.Where(o => !now.Contains(o)).GroupBy(o => o.name))
			Print("- " + gone.Key + (gone.Count() > 1 ? " x" + gone.Count() : ""));
		roots = now;
		for (int i = 0; i < InputManager.Devices.Count; i++)
		{
			InputDevice d = InputManager.Devices[i];
			rumble.TryGetValue(d, out var last);
			// Prints on a change of 0.1 or more, or when both motors stop: from (0.05, 0) to (0,
			// 0) the change is below 0.1, yet the stop still prints.
			if (Math.Abs(d.LeftMotor - last.Item1) >= 0.1f || Math.Abs(d.RightMotor - last.Item2) >= 0.1f || (d.LeftMotor + d.RightMotor == 0f && last.Item1 + last.Item2 != 0f))
			{
				Print(string.Format(CultureInfo.InvariantCulture, "pad{0} rumble {1:0.00} {2:0.00}", i + 1, d.LeftMotor, d.RightMotor));
				rumble[d] = (d.LeftMotor, d.RightMotor);
			}
		}
		// Time is summed in float steps of 0.02, so the frame meant to end a second can land just
		// below it; the tolerance still counts it.
		if (Time.time >= second + 1f - 1e-4f)
		{
			second++;
			foreach (GameObject o in objects.Where(o => o.CompareTag("PlayerObject") || o.CompareTag("Rocket") || o.CompareTag("MainCamera")))
				Print(o.name + " " + Format(o.transform.position) + " facing " + Format(o.transform.forward));
		}
	}

	static Vector3 Vector(string s)
	{
		// Missing parts are padded with zeros, so one or two numbers are enough.
		float[] v = s.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).Concat(new[] { 0f, 0f }).ToArray();
		return new Vector3(v[0], v[1], v[2]);
	}

	static string Format(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z);

	/// <summary>
	/// Each line starts with the game time to two decimals.
	/// </summary>
	static void Print(string text) => Out.WriteLine(Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " " + text);
}
