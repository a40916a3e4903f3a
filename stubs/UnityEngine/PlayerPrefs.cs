// Part of the plain stand-in for the Unity engine (not Unity's code): PlayerPrefs kept in memory and in a text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// File format: one entry a line, "type<TAB>key<TAB>value", type being I, F or S;
	// backslash, tab, CR and LF in keys and values are written as \\, \t, \r, \n.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		/// <summary>
		/// The file is the path in the UNITY_PLAYERPREFS environment variable, else PlayerPrefs.txt
		/// relative to the working directory; Unity keeps prefs in a per-platform store and has no
		/// such setting.
		/// </summary>
		static string FilePath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
				return string.IsNullOrEmpty(p) ? "PlayerPrefs.txt" : p;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) values = Load();
				return values;
			}
		}

		static Dictionary<string, object> Load()
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path)) return d;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), text = Unescape(parts[2]);
				switch (parts[0])
				{
					case "I":
						int i;
						if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) d[key] = i;
						break;
					case "F":
						float f;
						if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) d[key] = f;
						break;
					case "S":
						d[key] = text;
						break;
				}
			}
			return d;
		}

		static string Escape(string s)
		{
			StringBuilder b = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': b.Append("\\\\"); break;
					case '\t': b.Append("\\t"); break;
					case '\n': b.Append("\\n"); break;
					case '\r': b.Append("\\r"); break;
					default: b.Append(c); break;
				}
			}
			return b.ToString();
		}

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\' || i + 1 >= s.Length) { b.Append(c); continue; }
				char n = s[++i];
				switch (n)
				{
					case 't': b.Append('\t'); break;
					case 'n': b.Append('\n'); break;
					case 'r': b.Append('\r'); break;
					default: b.Append(n); break;
				}
			}
			return b.ToString();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			if (Values.TryGetValue(key, out v) && v is T) return (T)v;
			return defaultValue;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }

		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>
		/// Here only this call writes the file; Unity also writes prefs out by itself when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> e in Values)
			{
				string type, text;
				if (e.Value is int) { type = "I"; text = ((int)e.Value).ToString(CultureInfo.InvariantCulture); }
				else if (e.Value is float) { type = "F"; text = ((float)e.Value).ToString("R", CultureInfo.InvariantCulture); }
				else { type = "S"; text = (string)e.Value; }
				b.Append(type).Append('\t').Append(Escape(e.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
		}
	}
}
