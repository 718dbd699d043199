// Stand-in for the achievements service behind PluginManager: records each achievement reported.
using System;
using System.Collections.Generic;

public static class AchievementCenter
{
	public static readonly HashSet<string> Achieved = new HashSet<string>();

	public static void Report(string achievement)
	{
		if (Achieved.Add(achievement))
			Console.WriteLine("[Achievements] " + achievement);
	}
}
