using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class StringExtensions
{
	// Saves value under key in PlayerPrefs, the value scrambled with Crypto.
	public static void Save(this string value, string key)
	{
		PlayerPrefs.SetString(key, Crypto.Encrypt(value ?? string.Empty));
		PlayerPrefs.Save();
	}

	// The value saved under key, or null when nothing is.
	public static string Load(this string key)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return null;
		}
		return Crypto.Decrypt(PlayerPrefs.GetString(key));
	}

	public static bool SaveExists(this string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	// A key's text from the string table; in a text holding "[KEY]" parts, each part is replaced by its key's text.
	public static string Translate(this string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		if (text.IndexOf('[') < 0)
		{
			return StringManager.Get(text);
		}
		StringBuilder sb = new StringBuilder();
		int start = 0;
		while (start < text.Length)
		{
			int open = text.IndexOf('[', start);
			int close = open < 0 ? -1 : text.IndexOf(']', open + 1);
			if (close < 0)
			{
				sb.Append(text, start, text.Length - start);
				break;
			}
			sb.Append(text, start, open - start);
			sb.Append(StringManager.Get(text.Substring(open + 1, close - open - 1)));
			start = close + 1;
		}
		return sb.ToString();
	}

	// Text from a web page made fit for the game's fonts: tags removed, entities decoded, typographic marks made plain, spaces collapsed.
	public static string Sanitize(this string text)
	{
		if (text == null)
		{
			return string.Empty;
		}
		string plain = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
		plain = plain.Replace('\u2018', '\'').Replace('\u2019', '\'').Replace('\u201C', '"').Replace('\u201D', '"')
			.Replace('\u2013', '-').Replace('\u2014', '-').Replace('\u00A0', ' ').Replace("\u2026", "...");
		return Regex.Replace(plain, "\\s+", " ").Trim();
	}
}
