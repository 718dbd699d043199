/*
 * A short-lived spawnable flame. Spawning switches on the particle emitters and lights of its
 * direct children. Update switches them off 0.1 seconds later and despawns the object 0.3 seconds
 * after spawning; OnDespawn also switches them off.
 */
using UnityEngine;

public class FlameGod : Spawnable
{
    private const float FADE_TIME = 0.1f;

    private float m_FadeTime = -1.0f;
    private float m_DespawnTime = -1.0f;

    protected override void OnSpawn()
    {
        base.OnSpawn();
        EnableFire(true);
        m_FadeTime = Time.time + FADE_TIME;
        m_DespawnTime = Time.time + 0.3f;
    }

    protected override void OnDespawn()
    {
        base.OnDespawn();
        EnableFire(false);
    }

    private void EnableFire(bool shouldEnable)
    {
        int numChildren = transform.childCount;
        for (int i = 0; i < numChildren; i++)
        {
            GameObject childGameObject = transform.GetChild(i).gameObject;
            ParticleEmitter emitter = childGameObject.GetComponent<ParticleEmitter>();
            if (emitter != null)
            {
                emitter.emit = shouldEnable;
            }
            Light childLight = childGameObject.GetComponent<Light>();
            if (childLight != null)
            {
                childLight.enabled = shouldEnable;
            }
        }
    }

    private void Update()
    {
        // m_FadeTime is set to -1 once handled, so the fire is switched off only once and the
        // despawn check takes over on later frames.
        if (m_FadeTime >= 0.0f && m_FadeTime < Time.time)
        {
            EnableFire(false);
            m_FadeTime = -1.0f;
        }
        else if (m_DespawnTime < Time.time)
        {
            Despawn();
        }
    }
}
