using System.Collections.Generic;
using UnityEngine;

// The game's bridge to the device's services (analytics, ads, sign-in, leaderboards, store).
public class PluginManager : MonoBehaviour
{
	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		Analytics.LogEvent(eventName, parameters);
	}
}
