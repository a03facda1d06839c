// The start: does the engine's part. Loads the title screen, then reads one command a line from
// standard input, runs frames of game time with that input and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Host.Load("TitleScreen");
		Console.WriteLine("Wild animal racing. Commands: frames N, key NAME, button NAME, axis NAME VALUE, click X Y, down X Y, move X Y, up, touch N X Y, lift N, tilt X, gui NAME, type TEXT, show, gizmos, seed N, quiet, verbose.");
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null)
		{
			try
			{
				string output = Commands.Run(line);
				if (output.Length > 0) Console.WriteLine(output);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		if (Host.quit) Console.WriteLine("The game quit.");
	}
}

/// <summary>The typed commands; each returns what it has to say.</summary>
public static class Commands
{
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		string rest = line.Trim().Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "frames": Frames(int.Parse(words[1])); break;
			case "key":
				KeyCode key = Enum.Parse<KeyCode>(words[1]);
				Input.SetKey(key, true);
				Frames(1);
				Input.SetKey(key, false);
				Frames(1);
				break;
			case "button": Press(words[1]); break;
			case "axis": Input.SetAxis(words[1], Number(words[2])); break;
			case "click":
				Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
				Press("Click");
				break;
			case "down":
				Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
				Input.SetButton("Click", true);
				Frames(1);
				break;
			case "move":
				Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
				Frames(1);
				break;
			case "up":
				Input.SetButton("Click", false);
				Frames(1);
				break;
			case "touch":
				int finger = int.Parse(words[1]);
				bool began = !fingers.ContainsKey(finger);
				fingers[finger] = new Vector2(Number(words[2]), Number(words[3]));
				Touches(began ? finger : -1);
				Frames(1);
				Touches(-1);
				break;
			case "lift":
				fingers.Remove(int.Parse(words[1]));
				Touches(-1);
				Frames(1);
				break;
			case "tilt": Input.acceleration = new Vector3(Number(words[1]), 0, 0); break;
			case "gui":
				GUI.Press(rest);
				Frames(2);
				break;
			case "type":
				GUI.Type(rest);
				Frames(2);
				break;
			case "show": return Show();
			case "gizmos": return "gizmos: " + Host.DrawGizmos() + " lines drawn";
			case "seed": UnityEngine.Random.seed = int.Parse(words[1]); break;
			case "quiet": Debug.silent = true; break;
			case "verbose": Debug.silent = false; break;
			default: return "unknown command: " + words[0];
		}
		return "";
	}

	/// <summary>The fingers on the screen, by id, and where each is.</summary>
	static readonly SortedDictionary<int, Vector2> fingers = new SortedDictionary<int, Vector2>();

	/// <summary>Puts the fingers in Input.touches: the one just gone down Began, the rest Moved.</summary>
	static void Touches(int began)
	{
		Input.touches = fingers.Select(f => new Touch { fingerId = f.Key, position = f.Value, phase = f.Key == began ? TouchPhase.Began : TouchPhase.Moved }).ToArray();
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Frames(int n)
	{
		for (int i = 0; i < n && !Host.quit; i++) Host.Frame();
	}

	/// <summary>A press in one frame, the release in the next.</summary>
	static void Press(string button)
	{
		Input.SetButton(button, true);
		Frames(1);
		Input.SetButton(button, false);
		Frames(1);
	}

	/// <summary>
	/// The loaded scenes; the texts that a camera sees, from the top of the screen down; the last GUI
	/// pass; and where to click: each collider that a GUI (orthographic) camera's ray hits.
	/// </summary>
	public static string Show()
	{
		StringBuilder s = new StringBuilder("scenes: " + string.Join(", ", Host.LoadedScenes()) + "\n");
		List<GameObject> objects = Host.SceneObjects().FindAll(go => go.activeInHierarchy);
		List<Camera> cameras = objects.FindAll(go => go.camera != null).ConvertAll(go => go.camera);
		List<KeyValuePair<Vector3, string>> texts = new List<KeyValuePair<Vector3, string>>();
		foreach (GameObject go in objects)
		{
			TextMesh text = go.GetComponent<TextMesh>();
			if (text == null || text.text.Length == 0 || go.name.EndsWith("(Clone)")) continue;
			foreach (Camera cam in cameras)
				if (Sees(cam, go.transform.position, out Vector3 p))
				{
					texts.Add(new KeyValuePair<Vector3, string>(p, "  " + Named(go) + ": " + text.text.Replace("\n", " / ")));
					break;
				}
		}
		texts.Sort((a, b) => a.Key.y != b.Key.y ? b.Key.y.CompareTo(a.Key.y) : a.Key.x.CompareTo(b.Key.x));
		foreach (KeyValuePair<Vector3, string> t in texts) s.Append(t.Value + "\n");
		foreach (string control in GUI.controls) s.Append("  gui " + control.Trim().Replace("\n", " / ") + "\n");
		foreach (GameObject go in objects)
		{
			if (go.collider == null) continue;
			foreach (Camera cam in cameras)
				if (cam.orthographic && Sees(cam, go.collider.bounds.center, out Vector3 p)
					&& Physics.Raycast(cam.ScreenPointToRay(p), out RaycastHit hit) && hit.collider == go.collider)
				{
					s.Append("  click " + (int)p.x + " " + (int)p.y + ": " + Named(go) + " (" + cam.name + ")\n");
					break;
				}
		}
		return s.ToString().TrimEnd();
	}

	static bool Sees(Camera cam, Vector3 world, out Vector3 p)
	{
		p = cam.WorldToScreenPoint(world);
		Rect view = new Rect(cam.rect.x * Screen.width, cam.rect.y * Screen.height, cam.rect.width * Screen.width, cam.rect.height * Screen.height);
		return p.z > 0 && view.Contains(p);
	}

	static string Named(GameObject go) { return go.transform.parent == null ? go.name : go.transform.parent.gameObject.name + "/" + go.name; }
}
