/*
 * A standalone demo that, on Start, creates a child SSAnimationPlayer for the assigned animation,
 * applies the colour set and builds an SSTrackPlayer, which Update advances every frame.
 */
using UnityEngine;

public class SSDemo : MonoBehaviour
{
	public SSTrack m_Track;
	public SSAnimation m_Animation;
	public SSMasterColor m_Colors;
	private SSTrackPlayer m_Player;
	
	void Start()
	{
		GameObject animation = new GameObject("SSAnimationPlayer");
		animation.transform.parent = transform;
		SSAnimationPlayer player = animation.AddComponent<SSAnimationPlayer>();
		player.Set( m_Animation );
		
		SSColorManager.Set( m_Colors, false );
		m_Player = new SSTrackPlayer(m_Track);
	}

	void Update()
	{
		m_Player.Update();
	}
	
	protected void OnDestroy()
	{
		m_Track = null;
		m_Animation = null;
		m_Colors = null;
		m_Player = null;
	}
}
