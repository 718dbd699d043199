using UnityEngine;

// an effect that starts its particles a while after it is played
public class FXDelay : MonoBehaviour
{
	public float m_Delay = 0f; // seconds

	public virtual void Play()
	{
		CancelInvoke( "Emit" );
		Invoke( "Emit", m_Delay );
	}

	private void Emit()
	{
		foreach ( ParticleSystem p in GetComponentsInChildren< ParticleSystem >() )
		{
			p.Clear();
			p.Play();
		}

		foreach ( ParticleEmitter e in GetComponentsInChildren< ParticleEmitter >() )
		{
			e.emit = true;
		}
	}
}
