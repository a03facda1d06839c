// Stand-in for the game engine (not the engine itself): the immediate-mode GUI draws nothing. Each
// OnGUI pass records its controls in order for the host to read; the host presses a button or types
// into a text field for the next pass.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : Object { }

	public static class GUI
	{
		static List<string> pass = new List<string>();
		static string pressed, typed;

		public static GUISkin skin { get; set; }
		public static Matrix4x4 matrix { get; set; }

		/// <summary>The controls of the last pass: "label: ...", "button: ..." (caption or texture name), "field: ...".</summary>
		public static List<string> controls { get; private set; } = new List<string>();

		/// <summary>The button of this caption or texture name returns true in the next pass.</summary>
		public static void Press(string name) { pressed = name; }

		/// <summary>The next pass's text field returns this text.</summary>
		public static void Type(string text) { typed = text; }

		internal static void BeginPass() { pass = new List<string>(); }

		internal static void EndPass()
		{
			controls = pass;
			pressed = typed = null;
		}

		internal static void Record(string control) { pass.Add(control); }

		internal static bool Pressed(string name)
		{
			if (pressed != name) return false;
			pressed = null;
			return true;
		}

		internal static string Typed(string text)
		{
			if (typed == null) return text;
			text = typed;
			typed = null;
			return text;
		}
	}

	public static class GUILayout
	{
		public static void Label(string text) { GUI.Record("label: " + text); }
		public static bool Button(string text) { GUI.Record("button: " + text); return GUI.Pressed(text); }
		public static bool Button(Texture image) { return Button(image.name); }
		public static string TextField(string text)
		{
			text = GUI.Typed(text);
			GUI.Record("field: " + text);
			return text;
		}
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
	}
}
