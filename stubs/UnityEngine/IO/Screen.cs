// Stand-in for UnityEngine.Screen: a desktop-like screen, 1024x768 landscape unless the player or a test sets another size.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		AutoRotation
	}

	public static class Screen
	{
		static int w = 1024, h = 768;

		public static int width { get { return w; } }

		public static int height { get { return h; } }

		public static bool fullScreen { get; set; }

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static void SetResolution(int width, int height, bool full)
		{
			w = width;
			h = height;
			fullScreen = full;
			orientation = width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		}
	}
}
