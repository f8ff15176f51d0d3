// Stand-in for the Unity engine (immediate-mode GUI and gizmos: GUI, GUILayout, GUIStyle, Gizmos, TextAnchor): nothing is drawn; controls hand back the value they were given.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, LowerCenter }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>The texts of the labels and toggles this frame's OnGUI calls drew (for the host to read).</summary>
		public static readonly List<string> drawnTexts = new List<string>();

		public static void Label(Rect position, string text, GUIStyle style) { drawnTexts.Add(text); }
		public static bool Toggle(Rect position, bool value, string text) { drawnTexts.Add(text); return value; }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void Label(string text) { }
		public static bool Toggle(bool value, string text) { return value; }
		public static int Toolbar(int selected, string[] texts) { return selected; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue) { return value; }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
