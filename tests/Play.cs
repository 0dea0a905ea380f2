/*
 * Wraps Host so tests speak in frames and names. Start discards Host's text output, starts it,
 * seeds Unity's random generator and plays one frame; Lines and Until then hand input lines to
 * Host.Play one at a time. Scene lookups call GameObject.Find on every use, so they return
 * whatever object holds the name or tag at that moment, or null. Tests run one at a time, as set
 * below.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game through the start, as a player types it.
static class Play
{
	public static GameController Game => GameObject.FindWithTag("GameManager").GetComponent<GameController>();
	/// <summary>
	/// Null when no object has the Rocket tag; Until checks it as a bool through Unity's object
	/// conversion.
	/// </summary>
	public static GameObject Rocket => GameObject.FindWithTag("Rocket");

	public static void Start(int seed)
	{
		Host.Out = TextWriter.Null;
		Host.Start();
		UnityEngine.Random.InitState(seed);
		Host.Play("1");
	}

	// Keyboard player joins orange, pad 1 blue, and both ready up.
	public static void Match(int seed)
	{
		Start(seed);
		Lines("5 ,", "5 pad1:right", "20", "2 fire", "2 pad1:lb");
	}

	public static void Lines(params string[] lines)
	{
		foreach (string line in lines) Host.Play(line);
	}

	/// <summary>
	/// done is checked before each frame, so a condition that already holds costs no frame; after
	/// the last frame it is checked once more, and the test fails with the frame count.
	/// </summary>
	public static void Until(Func<bool> done, int frames, string inputs = "")
	{
		for (int i = 0; i < frames; i++)
		{
			if (done()) return;
			Host.Play("1 " + inputs);
		}
		Assert.True(done(), "not reached in " + frames + " frames");
	}

	/// <summary>
	/// A player that has left gives null, which the tests use to check leaving and death.
	/// </summary>
	public static GameObject Player(int index) => GameObject.Find("Player [" + index + "]");
	public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
	public static string Text(string name) => Get<Text>(name).text;
}

class ToleranceComparer : System.Collections.Generic.IEqualityComparer<(float, float)>
{
	readonly float tolerance;
	public ToleranceComparer(float tolerance) => this.tolerance = tolerance;
	/// <summary>
	/// Equal when each item differs by at most the tolerance; with 0.02, (0.41, 0.39) equals (0.4,
	/// 0.4).
	/// </summary>
	public bool Equals((float, float) a, (float, float) b) => System.Math.Abs(a.Item1 - b.Item1) <= tolerance && System.Math.Abs(a.Item2 - b.Item2) <= tolerance;
	/// <summary>
	/// A constant hash keeps pairs that Equals treats as equal from ever getting different hashes.
	/// </summary>
	public int GetHashCode((float, float) v) => 0;
}
