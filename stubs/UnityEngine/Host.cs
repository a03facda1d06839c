// Stand-in for the game engine (not the engine itself): the part that the engine's player does.
// The host (the example, or a test) registers a builder per scene, loads the first one and runs
// frames of game time; each frame calls the scripts' messages in the engine's order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		const double FixedStep = 0.02;
		/// <summary>Game time that each frame adds.</summary>
		const double FrameTime = 1.0 / 60.0;
		/// <summary>Set by Application.Quit: the host's loop ends.</summary>
		public static bool quit;

		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<GameObject> toDestroy = new List<GameObject>();
		static readonly List<KeyValuePair<string, bool>> pendingLoads = new List<KeyValuePair<string, bool>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Repeat> invokes = new List<Repeat>();
		static string currentScene = "", building;
		static double now, fixedNow;

		class Repeat { public MonoBehaviour target; public string method; public double next, rate; }

		public static void RegisterScene(string name, Action build) { builders[name] = build; }

		/// <summary>Starts the game afresh in a scene, as the engine loads its first scene.</summary>
		public static void Load(string name)
		{
			foreach (GameObject go in objects.ToArray()) go.persistent = false;
			pendingLoads.Clear();
			invokes.Clear();
			Build(name, false);
		}

		/// <summary>The scenes that still hold objects, in the order they were loaded; objects kept over loads are apart.</summary>
		public static List<string> LoadedScenes()
		{
			List<string> names = new List<string>();
			foreach (GameObject go in objects)
				if (InScene(go) && go.transform.parent == null && !go.persistent && !names.Contains(go.scene)) names.Add(go.scene);
			return names;
		}

		/// <summary>Every live object of the loaded scenes (prefabs left out), in creation order.</summary>
		public static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in objects)
				if (InScene(go)) list.Add(go);
			return list;
		}

		/// <summary>Takes an object and its children out of the scene: copies of it are made with Instantiate.</summary>
		public static void MakePrefab(GameObject go) { go.prefab = true; }

		/// <summary>Runs one frame of game time.</summary>
		public static void Frame()
		{
			now += FrameTime;
			while (fixedNow + FixedStep <= now + 1e-9)
			{
				fixedNow += FixedStep;
				Time.time = (float)fixedNow;
				Time.deltaTime = (float)FixedStep;
				StartPending();
				Send("FixedUpdate");
				Physics.Step((float)FixedStep);
			}
			Time.time = (float)now;
			Time.deltaTime = (float)FrameTime;
			StartPending();
			Send("Update");
			RunInvokes();
			foreach (Animation a in Active<Animation>()) a.Advance(Time.deltaTime);
			foreach (Camera cam in Active<Camera>())
				foreach (Component c in cam.gameObject.components.ToArray())
					if (c is MonoBehaviour b) Call(b, "OnPreRender");
			GUI.BeginPass();
			Send("OnGUI");
			GUI.EndPass();
			foreach (GameObject go in toDestroy.ToArray()) DestroyNow(go);
			toDestroy.Clear();
			Input.EndFrame();
			KeyValuePair<string, bool>[] loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (KeyValuePair<string, bool> load in loads) Build(load.Key, load.Value);
		}

		/// <summary>Calls OnDrawGizmos on the active scripts, as the editor does; returns the lines drawn.</summary>
		public static int DrawGizmos()
		{
			Gizmos.lines = 0;
			Send("OnDrawGizmos");
			return Gizmos.lines;
		}

		internal static void LoadLevel(string name, bool additive)
		{
			if (!additive) pendingLoads.Clear();
			pendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
		}

		static void Build(string name, bool additive)
		{
			if (!builders.TryGetValue(name, out Action build))
				throw new ArgumentException("No scene named " + name + " has been registered.");
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.transform.root.gameObject.persistent) DestroyNow(go);
				currentScene = name;
			}
			building = name;
			try { build(); }
			finally { building = null; }
		}

		internal static void Register(GameObject go)
		{
			go.scene = building ?? currentScene;
			objects.Add(go);
		}

		internal static bool InScene(GameObject go) { return !go.destroyed && !go.transform.root.gameObject.prefab; }

		internal static GameObject Find(string name)
		{
			foreach (GameObject go in objects)
				if (go.name == name && InScene(go) && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>Components of that kind on active objects of the loaded scenes.</summary>
		internal static List<T> Active<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!InScene(go) || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is T t) list.Add(t);
			}
			return list;
		}

		static void StartPending()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (Animation a in Active<Animation>()) a.AutoPlay();
				foreach (MonoBehaviour b in Active<MonoBehaviour>())
				{
					if (b.started || b.destroyed || !b.gameObject.activeInHierarchy) continue;
					b.started = true;
					any = true;
					Call(b, "Start");
				}
			}
		}

		/// <summary>Sends a message to every started script on an active object.</summary>
		internal static void Send(string message, params object[] args)
		{
			foreach (MonoBehaviour b in Active<MonoBehaviour>())
				if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, message, args);
		}

		internal static MethodInfo Method(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				methods[(type, name)] = m;
			}
			return m;
		}

		/// <summary>Calls a script's method by name, private or public; an exception is reported and the game goes on.</summary>
		internal static void Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m == null) return;
			try
			{
				m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine("Exception in " + b.GetType().Name + "." + name + ": " + e.InnerException);
			}
		}

		internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate)
		{
			invokes.Add(new Repeat { target = b, method = method, next = now + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour b) { invokes.RemoveAll(r => r.target == b); }

		static void RunInvokes()
		{
			foreach (Repeat r in invokes.ToArray())
			{
				if (r.target == null) { invokes.Remove(r); continue; }
				if (r.next > now + 1e-9 || !r.target.gameObject.activeInHierarchy) continue;
				r.next += r.rate;
				Call(r.target, r.method);
			}
		}

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, map);
			copy.name = original.name + "(Clone)";
			copy.transform.localPosition = original.transform.position;
			copy.transform.localRotation = original.transform.rotation;
			foreach (Object o in map.Values)
				if (o is Component c) c.Remap(map);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.activeSelfValue = source.activeSelfValue;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.Attach(parent);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component copy = c.CloneComponent();
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children.ToArray()) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		internal static void DestroyLater(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null && !toDestroy.Contains(go)) toDestroy.Add(go);
		}

		/// <summary>A game object goes with its children; a mesh only counts as destroyed.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj is Mesh) obj.destroyed = true;
			GameObject go = obj as GameObject;
			if (go == null) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			go.transform.Attach(null);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		internal static Camera MainCamera()
		{
			foreach (Camera c in Active<Camera>())
				if (c.gameObject.tag == "MainCamera") return c;
			return null;
		}
	}

	public static class Time
	{
		/// <summary>Game time in seconds since the start; inside FixedUpdate, the fixed step's time.</summary>
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum SystemLanguage { Chinese, English, French, Japanese, Korean, Unknown }

	public static class Application
	{
		/// <summary>Loads a scene at the end of the frame, destroying the objects of the others.</summary>
		public static void LoadLevel(string name) { Host.LoadLevel(name, false); }
		/// <summary>Adds a scene's objects at the end of the frame.</summary>
		public static void LoadLevelAdditive(string name) { Host.LoadLevel(name, true); }
		public static void Quit() { Host.quit = true; }

		/// <summary>From LC_ALL or LANG, such as fr_FR.UTF-8; unset, C or POSIX gives English.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LC_ALL");
				if (string.IsNullOrEmpty(lang)) lang = Environment.GetEnvironmentVariable("LANG");
				if (string.IsNullOrEmpty(lang) || lang == "C" || lang.StartsWith("C.") || lang == "POSIX") return SystemLanguage.English;
				switch (lang.Substring(0, Math.Min(2, lang.Length)))
				{
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "zh": return SystemLanguage.Chinese;
					case "ja": return SystemLanguage.Japanese;
					case "ko": return SystemLanguage.Korean;
					default: return SystemLanguage.Unknown;
				}
			}
		}
	}
}
