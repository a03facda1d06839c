// Drives the game as a player would: the example's scene builders and commands, the stand-in's
// frame loop, and reads what the game itself set.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>Before any test: high scores go to a file of this run's own, never the user's.</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void OwnPlayerPrefs()
	{
		string file = Path.Combine(Path.GetTempPath(), "wild-animal-racing-tests-" + Environment.ProcessId + ".prefs");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(file);
	}

	static Play() { Scenes.Register(); }

	/// <summary>Starts the game afresh in a scene and lets the title's fade-in pass.</summary>
	public static void Start(string scene = "TitleScreen")
	{
		Debug.silent = true;
		Host.quit = false;
		Network.Disconnect();
		MasterServer.UnregisterHost();
		Globals.multiplayer = false;
		Globals.playersOnDevice = 1;
		Globals.playerNumber = 0;
		Globals.playerNumber2 = 1;
		MainGame.isClient = false;
		MainGame.USE_ACCELEROMETER = false;
		SetStatic(typeof(TitleScreen), "selectedButton", 0);
		SetStatic(typeof(TitleScreen), "lastSelected", 0);
		foreach (string axis in new[] { "Horizontal", "Vertical", "Horizontal2", "Vertical2" }) Input.SetAxis(axis, 0);
		UnityEngine.Random.seed = 1;
		Host.Load(scene);
		Run("frames 80");
	}

	/// <summary>A race in MainGame with one human driver on the given animal, over the given maps.</summary>
	public static MainGame Race(int animal, params int[] maps)
	{
		Globals.mapSet = maps;
		Globals.playersOnDevice = Globals.numberOfPlayers = 1;
		MainGame.splitScreen = MainGame.SPLITSCREEN.NONE;
		MainGame.YOUR_CAR = animal;
		for (int i = 0; i < 6; i++) Globals.animalToPlayer[i] = i == animal ? 0 : -1;
		Start("MainGame");
		return MainGame.instance;
	}

	/// <summary>Puts a script's plain static fields back to the values it declares, read from a fresh load of the game.</summary>
	public static void Declared(Type type)
	{
		AssemblyLoadContext context = new AssemblyLoadContext(null, true);
		Type fresh = context.LoadFromAssemblyPath(type.Assembly.Location).GetType(type.FullName);
		foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
		{
			object value = fresh.GetField(field.Name, Any).GetValue(null);
			if (field.FieldType.IsEnum) field.SetValue(null, Enum.ToObject(field.FieldType, value));
			else if (field.FieldType.IsPrimitive) field.SetValue(null, value);
		}
		context.Unload();
	}

	public static string Run(params string[] commands)
	{
		string output = "";
		foreach (string c in commands) output = Commands.Run(c);
		return output;
	}

	public static string Loaded { get { return string.Join(",", Host.LoadedScenes()); } }
	public static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }

	public static object Get(object target, string field) { return target.GetType().GetField(field, Any).GetValue(target); }
	public static void Set(object target, string field, object value) { target.GetType().GetField(field, Any).SetValue(target, value); }
	public static void SetStatic(Type type, string field, object value) { type.GetField(field, Any).SetValue(null, value); }
	public static object Call(object target, string method, params object[] args)
	{
		try { return target.GetType().GetMethod(method, Any).Invoke(target, args); }
		catch (TargetInvocationException e) { throw e.InnerException; }
	}

	public static Car[] Cars(MainGame game) { return (Car[])Get(game, "carsData"); }
}
