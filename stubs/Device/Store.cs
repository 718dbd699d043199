// Stand-in for the in-app store behind PluginManager: no purchase is ever made, so every product answers unpaid.
public static class Store
{
	public static bool IsPurchased(string productId)
	{
		return false;
	}
}
