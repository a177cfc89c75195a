// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a plain text file (path from the environment
// variable UNITY_PLAYERPREFS, by default PlayerPrefs.txt in the working folder), written at every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static string FilePath
		{
			get {
				string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
				return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt") : p;
			}
		}

		static Dictionary<string, object> Values
		{
			get {
				string path = FilePath;
				if (s_Values != null && s_LoadedFrom == path) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = path;
				if (File.Exists(path)) {
					foreach (string line in File.ReadAllLines(path)) {
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string key = Unescape(parts[1]), v = Unescape(parts[2]);
						int i; float f;
						if (parts[0] == "int" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) s_Values[key] = i;
						else if (parts[0] == "float" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) s_Values[key] = f;
						else if (parts[0] == "string") s_Values[key] = v;
					}
				}
				return s_Values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				} else sb.Append(c);
			}
			return sb.ToString();
		}

		static void Write()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_Values) {
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			try {
				string dir = Path.GetDirectoryName(Path.GetFullPath(s_LoadedFrom));
				if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
				File.WriteAllText(s_LoadedFrom, sb.ToString());
			} catch (Exception e) {
				Debug.LogWarning("PlayerPrefs could not be saved: " + e.Message);
			}
		}

		/// <summary>
		/// Every change rewrites the whole file at once, unlike Unity, which keeps changes in
		/// memory and writes them on PlayerPrefs.Save or when the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Write(); }

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
	}
}
