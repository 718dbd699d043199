/*
 * Fades the object's material alpha in and out on a fixed-step timeline and destroys the object
 * when the fade-out ends. Alpha is 0 before m_FadeIn - m_FadeDuration, rises to 1 at m_FadeIn,
 * holds until m_FadeOut, then falls back to 0 over m_FadeDuration.
 */
using UnityEngine;

public class FadeAndRemoveSelf : MonoBehaviour
{
	public float m_FadeDuration = 1;
	public string m_ColorName = "_Color";

	public float m_FadeIn = 0;
	public float m_FadeOut = 0;

	private float time = 0;

	void Start()
	{
		time = 0;
		UpdateFade();
	}

	private void UpdateFade()
	{
		float alpha = 0;

		if (time < m_FadeIn - m_FadeDuration)
		{
			alpha = 0;
		}
		else if (time < m_FadeIn)
		{
			// With m_FadeIn 2 and m_FadeDuration 1, a time of 1.5 gives (1.5 - 1) / 1 = 0.5.
			alpha = (time - (m_FadeIn - m_FadeDuration)) / m_FadeDuration;
		}
		else if (time < m_FadeOut)
		{
			alpha = 1;
		}
		else if (time < m_FadeOut + m_FadeDuration)
		{
			alpha = 1 - (time - m_FadeOut) / m_FadeDuration;
		}
		else
		{
			alpha = 0;
		}

		// Writes to sharedMaterial, so every renderer that shares the material fades as well.
		Color c = renderer.sharedMaterial.GetColor(m_ColorName);
		c.a = alpha;
		renderer.sharedMaterial.SetColor(m_ColorName, c);
	}

	void FixedUpdate()
	{
		time += Time.fixedDeltaTime;

		UpdateFade();

		// Destroyed on the first step past m_FadeOut + m_FadeDuration, once alpha has reached 0.
		if (time > m_FadeOut + m_FadeDuration)
		{
			Destroy(gameObject);
		}
	}

	protected void OnDestroy ()
	{
		m_ColorName = null;
	}
}
