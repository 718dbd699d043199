using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// The game's texts and settings by key, from the string table of the current language: Resources/Strings/<language>.txt,
// one "KEY=text" a line ("\n" in a text is a line break, lines starting with # are comments).
public static class StringManager
{
	const string TABLE_FOLDER = "Strings/";

	// Settings an environment variable of the same name may override, to point the game at another server.
	static readonly string[] m_Settings = { "FEED_URL", "FEED_SITE", "FEED_LOCALE_CODE", "DateCulture", "EVENT_URL" };

	// The language of the table loaded; the game ships English only.
	static SystemLanguage m_Language = SystemLanguage.English;

	public static SystemLanguage currentLanguage { get { return m_Language; } }
	static Dictionary<string, string> m_Table;

	// The text under key, or the key itself when the table has none.
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		if (Array.IndexOf(m_Settings, key) >= 0)
		{
			string setting = Environment.GetEnvironmentVariable(key);
			if (!string.IsNullOrEmpty(setting))
			{
				return setting;
			}
		}
		string text;
		if (Table().TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	static Dictionary<string, string> Table()
	{
		if (m_Table != null)
		{
			return m_Table;
		}
		TextAsset asset = Resources.Load(TABLE_FOLDER + m_Language, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("StringManager: no string table at Resources/" + TABLE_FOLDER + m_Language);
			return new Dictionary<string, string>();
		}
		m_Table = Parse(asset.text);
		return m_Table;
	}

	static Dictionary<string, string> Parse(string text)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		foreach (string rawLine in text.Split('\n'))
		{
			string line = rawLine.TrimEnd('\r');
			int equals = line.IndexOf('=');
			if (line.StartsWith("#") || equals <= 0)
			{
				continue;
			}
			table[line.Substring(0, equals).Trim()] = Unescape(line.Substring(equals + 1));
		}
		return table;
	}

	static string Unescape(string value)
	{
		StringBuilder sb = new StringBuilder(value.Length);
		for (int i = 0; i < value.Length; i++)
		{
			if (value[i] == '\\' && i + 1 < value.Length)
			{
				char next = value[++i];
				sb.Append(next == 'n' ? '\n' : next);
			}
			else
			{
				sb.Append(value[i]);
			}
		}
		return sb.ToString();
	}
}
