// Localization, high scores and the helpers.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GlobalsTests
{
	/// <summary>
	/// Clears Globals' languageLoaded flag so that LoadLanguage reads the language again from the
	/// newly set LC_ALL.
	/// </summary>
	static void LoadLanguage(string environment)
	{
		Environment.SetEnvironmentVariable("LC_ALL", environment);
		Play.SetStatic(typeof(Globals), "languageLoaded", false);
		Globals.LoadLanguage();
	}

	[Fact]
	public void Globals_LocalizationFollowsTheEnvironmentAndFallsBackToTheKey()
	{
		string before = Environment.GetEnvironmentVariable("LC_ALL");
		try
		{
			LoadLanguage("fr_FR.UTF-8");
			Assert.Equal("Commencer", Globals.T("Start"));
			Assert.Equal("Girafe", Globals.T("Giraffe"));
			// A key with no French entry comes back unchanged.
			Assert.Equal("Race 1", Globals.T("Race 1"));
			Play.Start();
			Assert.Equal("Course\ndes\nanimaux\nsauvages", Play.Text("Title"));
			LoadLanguage("C");
			Assert.Equal("Start", Globals.T("Start"));
		}
		finally
		{
			// Restores the caller's value; when it was unset, before is null, and
			// SetEnvironmentVariable with null removes LC_ALL again.
			LoadLanguage(before);
		}
	}

	[Fact]
	public void Globals_HighScoresAreKeptThroughPlayerPrefs()
	{
		Globals.ClearScores();
		Globals.scores = new List<int> { 40, 30, 20, 10, 0 };
		Globals.names = new List<string> { "temp", "temp", "temp", "temp", "temp" };
		Globals.InsertScore(25);
		// Zeroes the in-memory list so that the next assertion can only pass if LoadScores reads
		// the stored values back.
		Globals.scores = new List<int> { 0, 0, 0, 0, 0 };
		Globals.LoadScores();
		Assert.Equal(new[] { 40, 30, 25, 20, 10 }, Globals.scores);
		Globals.ClearScores();
		Globals.scores = new List<int> { 1, 1, 1, 1, 1 };
		// With nothing stored after ClearScores, LoadScores leaves the list as it was.
		Globals.LoadScores();
		Assert.Equal(new[] { 1, 1, 1, 1, 1 }, Globals.scores);
	}

	[Fact]
	public void Globals_InsertScoreKeepsFiveSortedAndDropsTheLowest()
	{
		Globals.scores = new List<int> { 40, 30, 20, 10, 0 };
		Globals.names = new List<string> { "a", "b", "c", "d", "e" };
		// Tracing 40,30,20,10,0: the new 30 goes after the existing 30 and is named "Me", and the
		// lowest entry (0 with "e") drops off.
		Globals.InsertScore(30);
		Assert.Equal(new[] { 40, 30, 30, 20, 10 }, Globals.scores);
		Assert.Equal(new[] { "a", "b", "Me", "c", "d" }, Globals.names);
		// Five is below the lowest kept score of 10, so nothing changes.
		Globals.InsertScore(5);
		Assert.Equal(new[] { 40, 30, 30, 20, 10 }, Globals.scores);
	}

	[Fact]
	public void Globals_GetChildSkipsItselfAndPlayerZeroIsTheHost()
	{
		Play.Start();
		GameObject left = GameObject.Find("LeftGUI");
		Assert.Equal("Help Button", Globals.GetChild(left, "Help Button").name);
		// GetChild skips the object it is called on, even when its name matches.
		Assert.Null(Globals.GetChild(left, "LeftGUI"));
		Globals.initServer();
		Assert.Equal(Network.player.ToString(), Globals.GetConnection(0).ToString());
	}
}
