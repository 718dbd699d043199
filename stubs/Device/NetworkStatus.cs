// Stand-in for the device's network reachability check behind PluginManager: online unless GAME_NETWORK_OFFLINE=1.
using System;

public static class NetworkStatus
{
	public static bool IsOnline
	{
		get { return Environment.GetEnvironmentVariable("GAME_NETWORK_OFFLINE") != "1"; }
	}
}
