// Stand-in for the game engine (not the engine itself): input and screen, both set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { C, Escape }

	public enum TouchPhase { Began, Moved }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }
		/// <summary>True only in the frame where the press began.</summary>
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		/// <summary>True only in the frame where the press ended.</summary>
		public static bool GetButtonUp(string name) { return up.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && held.Contains("Click"); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && GetButtonDown("Click"); }

		// The host's side.

		/// <summary>Holds an axis at a value until set again.</summary>
		public static void SetAxis(string name, float value) { axes[name] = value; }

		/// <summary>Presses or releases a virtual button; "Click" is mouse button 0.</summary>
		public static void SetButton(string name, bool pressed)
		{
			if (pressed && held.Add(name)) down.Add(name);
			if (!pressed && held.Remove(name)) up.Add(name);
		}

		/// <summary>A key goes down in one frame; release it for a later one.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) keysDown.Add(key);
			else keysUp.Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			keysDown.Clear();
			keysUp.Clear();
		}
	}

	public enum ScreenOrientation { Portrait, Landscape }

	public static class Screen
	{
		public static int width { get; } = 1024;
		public static int height { get; } = 768;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
	}
}
