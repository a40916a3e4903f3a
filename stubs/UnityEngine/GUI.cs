// Part of the plain stand-in for the Unity engine (not Unity's code): immediate-mode GUI that draws nothing; buttons answer the host's presses.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();

		public static void Box(Rect position, GUIContent content) { }
		public static void Label(Rect position, string text, GUIStyle style) { }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Host.TakeGUIPress(text);
		}
	}

	public class GUISkin
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!styles.TryGetValue(styleName, out s)) styles[styleName] = s = new GUIStyle(styleName);
			return s;
		}
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(string name) { }

		// Rough measure from the text: the longest line's length and the number of lines.
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 12;
			string text = content != null && content.text != null ? content.text : "";
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines) if (line.Length > longest) longest = line.Length;
			return new Vector2(longest * size * 0.6f, lines.Length * size * 1.2f);
		}
	}

	public class GUIContent
	{
		public string text;

		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text; }
	}
}
