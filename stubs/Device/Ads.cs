// Stand-in for the banner ads behind PluginManager: keeps whether the banner is shown.
public static class Ads
{
	public static bool BannerShown { get; private set; }

	public static void ShowBanner()
	{
		BannerShown = true;
	}

	public static void HideBanner()
	{
		BannerShown = false;
	}
}
