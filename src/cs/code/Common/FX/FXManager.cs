using UnityEngine;
using System.Collections.Generic;

// the effects of a scene: its children, several copies of each named after the effect, played in turn
public class FXManager : MonoBehaviour
{
	private Dictionary< string, List< GameObject > > m_Pools;

	// the copy of the effect played longest ago, moved to the position and played again
	public GameObject Fetch( string name, Vector3 position )
	{
		if ( m_Pools == null )
		{
			m_Pools = new Dictionary< string, List< GameObject > >();
			foreach ( Transform child in transform )
			{
				if ( !m_Pools.ContainsKey( child.name ) ) m_Pools[ child.name ] = new List< GameObject >();
				m_Pools[ child.name ].Add( child.gameObject );
			}
		}

		List< GameObject > pool;
		if ( !m_Pools.TryGetValue( name, out pool ) ) return null;

		GameObject fx = pool[ 0 ];
		pool.RemoveAt( 0 );
		pool.Add( fx );

		fx.transform.position = position;
		fx.SetActiveRecursively( true );

		FXDelay delay = fx.GetComponent< FXDelay >();
		if ( delay != null ) delay.Play();

		return fx;
	}
}
