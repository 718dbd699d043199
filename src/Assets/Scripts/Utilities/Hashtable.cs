using System;
using System.Collections;
using System.Globalization;

public static class HashtableExtensions
{
	// Sets key to value whether or not the table has it yet.
	public static void SmartSet(this Hashtable table, string key, object value)
	{
		table[key] = value;
	}

	// The value under key as a number: numbers convert, numeric text parses, anything else gives 0.
	public static int AsInt(this Hashtable table, string key)
	{
		return (int)AsDouble(table[key]);
	}

	public static float AsFloat(this Hashtable table, string key)
	{
		return (float)AsDouble(table[key]);
	}

	// The value under key as text, "" when there is none.
	public static string AsString(this Hashtable table, string key)
	{
		object value = table[key];
		return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	static double AsDouble(object value)
	{
		if (value is int || value is float || value is double || value is long)
		{
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}
		double parsed;
		if (value != null && double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
		{
			return parsed;
		}
		return 0.0;
	}
}
