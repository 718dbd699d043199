using UnityEngine;

// A curve asset that effects share and designers tune (scale and alpha over a splat's life).
public class TweakableAnimationCurve : ScriptableObject
{
	public AnimationCurve m_Curve = new AnimationCurve();
}
