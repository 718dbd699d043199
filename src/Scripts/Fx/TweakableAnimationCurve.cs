using UnityEngine;

// A curve asset that effects share and designers tune (scale and alpha over a splat's life).
public class TweakableAnimationCurve : ScriptableObject
{
	public AnimationCurve m_Curve = new AnimationCurve();

	// true once the time is past the curve's last key, or at once for a curve with no keys
	public bool HasEnded(float time)
	{
		// A time equal to the last key's time does not yet count as ended.
		return m_Curve.length == 0 || m_Curve[m_Curve.length - 1].time < time;
	}
}
