// Stand-in for the device's analytics service behind PluginManager: prints each event.
using System;
using System.Collections.Generic;

public static class Analytics
{
	public static void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		string text = "[Analytics] " + eventName;
		if (parameters != null)
			foreach (KeyValuePair<string, string> p in parameters)
				text += " " + p.Key + "=" + p.Value;
		Console.WriteLine(text);
	}
}
