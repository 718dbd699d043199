// Stand-in for UIToolkit's Easing namespace: easing curves from 0 to 1 over t in [0, 1].
using UnityEngine;

namespace Easing
{
	public static class Linear
	{
		public static float easeIn(float t) { return t; }
		public static float easeOut(float t) { return t; }
		public static float easeInOut(float t) { return t; }
	}

	public static class Cubic
	{
		public static float easeIn(float t) { return t * t * t; }
		public static float easeOut(float t) { return 1f - easeIn(1f - t); }
		public static float easeInOut(float t) { return t < 0.5f ? easeIn(t * 2f) / 2f : 1f - easeIn((1f - t) * 2f) / 2f; }
	}

	public static class Quartic
	{
		public static float easeIn(float t) { return t * t * t * t; }
		public static float easeOut(float t) { return 1f - easeIn(1f - t); }
		public static float easeInOut(float t) { return t < 0.5f ? easeIn(t * 2f) / 2f : 1f - easeIn((1f - t) * 2f) / 2f; }
	}

	public static class Quintic
	{
		public static float easeIn(float t) { return t * t * t * t * t; }
		public static float easeOut(float t) { return 1f - easeIn(1f - t); }
		public static float easeInOut(float t) { return t < 0.5f ? easeIn(t * 2f) / 2f : 1f - easeIn((1f - t) * 2f) / 2f; }
	}

	public static class Sinusoidal
	{
		public static float easeIn(float t) { return 1f - Mathf.Cos(t * Mathf.PI / 2f); }
		public static float easeOut(float t) { return Mathf.Sin(t * Mathf.PI / 2f); }
		public static float easeInOut(float t) { return (1f - Mathf.Cos(t * Mathf.PI)) / 2f; }
	}

	public static class Exponential
	{
		public static float easeIn(float t) { return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)); }
		public static float easeOut(float t) { return 1f - easeIn(1f - t); }
		public static float easeInOut(float t) { return t < 0.5f ? easeIn(t * 2f) / 2f : 1f - easeIn((1f - t) * 2f) / 2f; }
	}

	public static class Bounce
	{
		public static float easeOut(float t)
		{
			if (t < 1f / 2.75f)
				return 7.5625f * t * t;
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		public static float easeIn(float t) { return 1f - easeOut(1f - t); }
		public static float easeInOut(float t) { return t < 0.5f ? easeIn(t * 2f) / 2f : 1f - easeIn((1f - t) * 2f) / 2f; }
	}
}
