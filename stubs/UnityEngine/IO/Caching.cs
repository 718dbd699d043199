// Stand-in for UnityEngine.Caching: the downloaded-bundle cache, which is always empty here.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}
}
