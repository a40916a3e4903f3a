using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// How each test starts: a fresh player (engine, saved settings and the game's statics as at a new start), then the game as the player sets it up.
public static class Start
{
	static Start()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "drift-tests-" + Environment.ProcessId + ".prefs"));
	}

	public static void Fresh()
	{
		Host.Reset(typeof(GameManager).Assembly, typeof(AdHandler).Assembly);
	}

	/// <summary>A fresh player, the game set up by the start's own method, and frames until the main menu shows.</summary>
	public static void Game()
	{
		Fresh();
		Player.Setup();
		Host.Run(0.5f);
	}
}
