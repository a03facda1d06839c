// Job 13: localization, high scores, the helpers and the sign-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class GlobalsTests
{
	static void LoadLanguage(string environment)
	{
		Environment.SetEnvironmentVariable("LC_ALL", environment);
		Play.SetStatic(typeof(Globals), "languageLoaded", false);
		Globals.LoadLanguage();
	}

	[Fact]
	public void Job13_Globals_LocalizationFollowsTheEnvironmentAndFallsBackToTheKey()
	{
		string before = Environment.GetEnvironmentVariable("LC_ALL");
		try
		{
			LoadLanguage("fr_FR.UTF-8");
			Assert.Equal("Commencer", Globals.T("Start"));
			Assert.Equal("Girafe", Globals.T("Giraffe"));
			Assert.Equal("Race 1", Globals.T("Race 1"));
			Play.Start();
			Assert.Equal("Course\ndes\nanimaux\nsauvages", Play.Text("Title"));
			LoadLanguage("C");
			Assert.Equal("Start", Globals.T("Start"));
		}
		finally
		{
			LoadLanguage(before);
		}
	}

	[Fact]
	public void Job13_Globals_HighScoresAreKeptThroughPlayerPrefs()
	{
		Globals.ClearScores();
		Globals.scores = new List<int> { 40, 30, 20, 10, 0 };
		Globals.names = new List<string> { "temp", "temp", "temp", "temp", "temp" };
		Globals.InsertScore(25);
		Globals.scores = new List<int> { 0, 0, 0, 0, 0 };
		Globals.LoadScores();
		Assert.Equal(new[] { 40, 30, 25, 20, 10 }, Globals.scores);
		Globals.ClearScores();
		Globals.scores = new List<int> { 1, 1, 1, 1, 1 };
		Globals.LoadScores();
		Assert.Equal(new[] { 1, 1, 1, 1, 1 }, Globals.scores);
	}

	[Fact]
	public void Globals_InsertScoreKeepsFiveSortedAndDropsTheLowest()
	{
		Globals.scores = new List<int> { 40, 30, 20, 10, 0 };
		Globals.names = new List<string> { "a", "b", "c", "d", "e" };
		Globals.InsertScore(30);
		Assert.Equal(new[] { 40, 30, 30, 20, 10 }, Globals.scores);
		Assert.Equal(new[] { "a", "b", "Me", "c", "d" }, Globals.names);
		Globals.InsertScore(5);
		Assert.Equal(new[] { 40, 30, 30, 20, 10 }, Globals.scores);
		Globals.InsertScore(99);
		Assert.Equal(new[] { 99, 40, 30, 30, 20 }, Globals.scores);
		Assert.Equal(5, Globals.names.Count);
	}

	[Fact]
	public void Job13_Globals_GetChildIntArrayToStringAndGetConnection()
	{
		Play.Start();
		GameObject left = GameObject.Find("LeftGUI");
		Assert.Equal("Help Button", Globals.GetChild(left, "Help Button").name);
		Assert.Null(Globals.GetChild(left, "LeftGUI"));
		Assert.Equal(",1,2", Globals.IntArrayToString(new[] { 1, 2 }));
		Assert.Equal("", Globals.IntArrayToString(new int[0]));
		Globals.initServer();
		Assert.Equal(Network.player, Globals.GetConnection(0));
		Assert.Throws<IndexOutOfRangeException>(() => Globals.GetConnection(1));
	}

	[Fact]
	public void Job13_Globals_SignInReachesTheAndroidStandInAndGoesNoFurther()
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Debug.silent = false;
		try
		{
			Globals.setupAndroidJava();
			Globals.signIn();
			Globals.signOut();
		}
		finally
		{
			Console.SetOut(console);
			Debug.silent = true;
		}
		Assert.Contains("AndroidHelper.SignIn", log.ToString());
		Assert.Contains("AndroidHelper.SignOut", log.ToString());
	}
}
