// Stand-in for the device's location lookup behind PluginManager: the country the GAME_COUNTRY setting names by its two-letter code, US unless set.
using System;
using System.Globalization;

public static class DeviceLocation
{
	public static string CountryCode
	{
		get
		{
			string code = Environment.GetEnvironmentVariable("GAME_COUNTRY");
			return string.IsNullOrEmpty(code) ? "US" : code;
		}
	}

	public static string CountryName
	{
		get { return new RegionInfo(CountryCode).EnglishName; }
	}
}
