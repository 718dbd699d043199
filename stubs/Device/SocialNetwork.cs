// Stand-in for Facebook and Twitter sign-in and posting behind PluginManager: signed out until asked, then signs in the device's local user; posts are kept and printed.
using System;
using System.Collections.Generic;

public static class SocialNetwork
{
	public const string LocalUserName = "Local Player";

	public class Record
	{
		public string network;
		public string title;
		public string message;
		public string image;
	}

	public static readonly List<Record> Posts = new List<Record>();
	// The leaderboard players the local user is friends with: none unless a test adds some.
	public static readonly List<string> Friends = new List<string>();
	static readonly HashSet<string> signedIn = new HashSet<string>();

	public static bool IsSignedIn(string network)
	{
		return signedIn.Contains(network);
	}

	public static bool SignIn(string network)
	{
		signedIn.Add(network);
		Console.WriteLine("[" + network + "] signed in as " + LocalUserName);
		return true;
	}

	public static void Post(string network, string title, string message, string image)
	{
		Posts.Add(new Record { network = network, title = title, message = message, image = image });
		Console.WriteLine("[" + network + "] " + LocalUserName + " posted (" + title + "): " + message);
	}

	public static void Reset()
	{
		signedIn.Clear();
		Posts.Clear();
		Friends.Clear();
	}
}
