/*
 * Recolours the materials under this object from the master colour asset each frame.
 * CollectAllColors walks the hierarchy and replaces each renderer material that has _Color with a
 * copy, one copy per material name. It also records the colour set found for that name and how
 * many colour properties the material can take. LateUpdate rebuilds this whenever
 * SSColorManager.Master changes, then copies the cached colours into the copies, blended toward
 * white during a flash.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class StreetStyleColorControl : MonoBehaviour
{
	public struct MaterialData
	{
		public Material       m_Material;
		public SSMasterColor.ColorSet   m_ColorSet;
		public int            m_NumberOfColors;
	}
	
	
    private static string[] PROPERTY_NAMES = { "_Color", "_Color2", "_Color3" };
	
	
	/// <summary>
	/// Shared by every instance, and each instance's LateUpdate subtracts its frame time from it.
	/// </summary>
	static float m_FlashTimer = -1.0f;
	const float FLASH_DURATION = 0.3f;
    
	MaterialData[] m_MaterialDataArray = null;
	SSMasterColor m_Color = null;
	SSMasterColor _master = null;
	
	SSColorManager boss {
		get { return SSColorManager.Instance; }
	} 
	
	void LateUpdate()	{
		
		if( !StreetStyleState.IsStateActive() )
			return;		
		
		if(m_MaterialDataArray == null || m_Color != SSColorManager.Master)
		{
			if(SSColorManager.Master == null)
				return;
			
			CollectAllColors( gameObject );
			m_Color = SSColorManager.Master;
		}
		
		UpdateAllColors();		
		m_FlashTimer -= Time.deltaTime;
	}
	
	public static void Flash()
	{
		m_FlashTimer = FLASH_DURATION;
	}
	
	void CollectAllColors( GameObject g ) {
		_master = SSColorManager.Master;

		Dictionary<string,MaterialData> database = new Dictionary<string, MaterialData>();
		CollectAllColorsInternal(g, database);

		m_MaterialDataArray = new MaterialData[ database.Values.Count ];
		int tIdx = 0;
		foreach( MaterialData d in database.Values )
			m_MaterialDataArray[tIdx++] = d;
	}
	
	void CollectAllColorsInternal( GameObject g, Dictionary<string,MaterialData> database ) {
		Renderer r = g.GetComponent<Renderer>();
		if( r!=null ) {
			Material[] mats = r.sharedMaterials;
			for( int i=0; i<mats.Length; i++ ) {
				Material m = mats[i];
				if( m!=null ) { 
					// Materials are keyed by name, so any material sharing a name with one already
					// seen gets that first copy.
					if( database.ContainsKey(m.name) ) {
						mats[i] = database[ m.name ].m_Material;
					}
					else if( m.HasProperty("_Color") ) 	{
						mats[i] = new Material( m );
						MaterialData data;
						data.m_Material = mats[i];
						data.m_ColorSet = _master.Find( m.name );
						data.m_NumberOfColors = CountColors( data.m_Material, data.m_ColorSet );
						database[ m.name ] = data;
					}
				}
			}
			r.sharedMaterials = mats;
		}

		MaterialHolder holder = g.GetComponent< MaterialHolder >();
		if( holder != null && holder.m_Material != null )
		{
			// The holder's material is recorded as it is, not copied, and only when its name is
			// new.
			Material m = holder.m_Material;
			if( !database.ContainsKey(m.name) && m.HasProperty("_Color") ) 	{
				MaterialData data;
				data.m_Material = m;
				data.m_ColorSet = _master.Find( m.name );
				data.m_NumberOfColors = CountColors( data.m_Material, data.m_ColorSet );
				database[ m.name ] = data;
			}
		}

		for( int i=0; i<g.transform.childCount; i++ ) {
			CollectAllColorsInternal( g.transform.GetChild(i).gameObject, database );
		}
	}
	
	void UpdateAllColors() {
		boss.EvaluateAllColors();
		
		foreach( MaterialData md in m_MaterialDataArray ) {
			for(int i=0; i<md.m_NumberOfColors; i++) {
				Color color = md.m_ColorSet.m_Color[i].m_CachedColor;
				
				if( m_FlashTimer >= 0.0f )
				{
					// The blend factor runs from 2 down to 0. At 0.15 s left x is 1 and the colour
					// is white; at 0.075 s it is halfway between the colour and white.
					float x = m_FlashTimer / FLASH_DURATION;
					x *= 2.0f;
					color = ((Color.white - color) * x) + color;
				}
				
				md.m_Material.SetColor( PROPERTY_NAMES[i], color );
			}
		}
	}
	
	public int CountColors( Material m, SSMasterColor.ColorSet cs ) {
		// Counts leading properties only: a material with _Color and _Color3 but no _Color2 gets
		// 1.
		int num = Math.Min( cs.m_Color.Length, PROPERTY_NAMES.Length );
		for(int i=0; i<num; i++) {
			if( !m.HasProperty( PROPERTY_NAMES[i] ) )
				return i;
		}
		return num;
	}
	
	protected void OnDestroy() {
		m_MaterialDataArray = null;
		m_Color = null;
		_master = null;
	}
}
