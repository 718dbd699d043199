/// <summary>
/// Custom animation curves that cannot be defined in the inspector
/// </summary>
public static class Tweens
{
    public static float rpElasticEaseOut(float t)
    {
        // Both ends are returned exactly, so the curve lands precisely on 0 and 1. Between them it
        // oscillates with period 0.3 and decays by 2^(-10t).
        if (t == 0)
            return 0f;
        if (t == 1)
            return 1f;
        return UnityEngine.Mathf.Pow(2f, -10f * t) * UnityEngine.Mathf.Sin((t - 0.075f) * (2f * UnityEngine.Mathf.PI) / 0.3f) + 1f;
    }
}
