// Stand-in for UnityEngine.Light and LensFlare: behaviours that keep what the scripts set.
namespace UnityEngine
{
	public sealed class Light : Behaviour { }

	public sealed class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
	}
}
