// Stand-in for the device's media picker behind PluginManager: the player always cancels, so no media comes back.
public static class MediaPicker
{
	// The media picked, or null when the picker was cancelled.
	public static string[] Pick()
	{
		return null;
	}
}
