// Stand-in for the game engine (not the engine itself): log, saved settings, shipped resources and
// the Android calls. Google Play sign-in is not rebuilt: there is no Java here.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Set by the host to silence the log.</summary>
		public static bool silent;
		public static void Log(object message)
		{
			if (!silent) Console.WriteLine(message);
		}
	}

	public class UnityException : Exception { }

	/// <summary>Kept in one file: PLAYERPREFS_FILE, or .playerprefs in the user's folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs") : path;
			}
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
				}
				return values;
			}
		}

		static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static int GetInt(string key) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int n) ? n : 0; }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : ""; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/NAME.txt beside the game assembly; null when it is missing.</summary>
		public static Object Load(string path, Type type)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (type != typeof(TextAsset) || !File.Exists(file)) return null;
			return new TextAsset { name = path, text = File.ReadAllText(file) };
		}
	}

	public class AndroidJavaObject
	{
		protected readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }
	}

	/// <summary>No Java here: calls are logged and go no further.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(className + "." + fieldName); }
		public void CallStatic(string methodName, params object[] args)
		{
			Debug.Log("Android call " + className + "." + methodName + " not made: no Java here");
		}
	}
}
