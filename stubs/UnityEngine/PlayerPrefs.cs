// Stand-in for UnityEngine.PlayerPrefs (Unity 4 engine); not the real engine. Kept in memory, saved to the file Host.PlayerPrefsPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		// Loaded from the file on first access. Line format: kind (i, f, s) TAB escaped key TAB escaped value.
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, object>();
				if (File.Exists(Host.PlayerPrefsPath))
					foreach (string line in File.ReadAllLines(Host.PlayerPrefsPath))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string value = Uri.UnescapeDataString(parts[2]);
						s_values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
							: parts[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
					}
				return s_values;
			}
		}

		public static int GetInt(string _key, int _defaultValue = 0) => Values.TryGetValue(_key, out object v) && v is int i ? i : _defaultValue;
		public static float GetFloat(string _key, float _defaultValue = 0f) => Values.TryGetValue(_key, out object v) && v is float f ? f : _defaultValue;
		public static string GetString(string _key, string _defaultValue = "") => Values.TryGetValue(_key, out object v) && v is string s ? s : _defaultValue;
		public static void SetInt(string _key, int _value) => Values[_key] = _value;
		public static void SetFloat(string _key, float _value) => Values[_key] = _value;
		public static void SetString(string _key, string _value) => Values[_key] = _value;
		public static bool HasKey(string _key) => Values.ContainsKey(_key);

		public static void Save()
		{
			if (s_values == null) return;
			var lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				lines.Add(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(value));
			}
			File.WriteAllLines(Host.PlayerPrefsPath, lines);
		}

		internal static void Forget() => s_values = null;
	}
}
