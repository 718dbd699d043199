// Stand-in for UnityEngine.PlayerPrefs: typed keys kept in Application.persistentDataPath/PlayerPrefs.txt, written on each change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static Dictionary<string, object> values;
		static string loadedFrom;

		static Dictionary<string, object> Values()
		{
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
			if (values == null || file != loadedFrom)
			{
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3)
							continue;
						string key = Unescape(p[1]);
						int i;
						float f;
						if (p[0] == "i" && int.TryParse(p[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
							values[key] = i;
						else if (p[0] == "f" && float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
							values[key] = f;
						else if (p[0] == "s")
							values[key] = Unescape(p[2]);
					}
				}
			}
			return values;
		}

		/// <summary>
		/// Every change is written to the file at once: each Set, DeleteKey and DeleteAll calls
		/// this. Unity instead keeps changes in memory until Save or until the application quits.
		/// </summary>
		static void Write()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in values)
			{
				object v = kv.Value;
				string type = v is int ? "i" : v is float ? "f" : "s";
				string text = v is int ? ((int)v).ToString(CultureInfo.InvariantCulture) : v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : Escape((string)v);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(text).Append('\n');
			}
			string tmp = loadedFrom + ".tmp";
			File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
			File.Move(tmp, loadedFrom, true);
		}

		static string Escape(string s)
		{
			return (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		static void Set(string key, object value)
		{
			lock (gate)
			{
				Values()[key] = value;
				Write();
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (gate)
			{
				object v;
				return Values().TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}

		public static void SetInt(string key, int value) { Set(key, value); }

		public static int GetInt(string key) { return Get(key, 0); }

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }

		public static void SetFloat(string key, float value) { Set(key, value); }

		public static float GetFloat(string key) { return Get(key, 0f); }

		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }

		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static string GetString(string key) { return Get(key, ""); }

		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key)
		{
			lock (gate)
				return Values().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (gate)
			{
				if (Values().Remove(key))
					Write();
			}
		}

		public static void DeleteAll()
		{
			lock (gate)
			{
				Values().Clear();
				Write();
			}
		}

		public static void Save()
		{
			lock (gate)
			{
				Values();
				Write();
			}
		}
	}
}
