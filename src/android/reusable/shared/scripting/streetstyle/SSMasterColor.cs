/*
 * Stores colour gradients as an asset. Each ColorArray is a list of colour stops read at a
 * position from 0 to 1, ColorSet groups three of them, and MaterialSet ties material names to a
 * ColorSet. Find maps a material name to its set, falling back to m_Default. EvaluateAllColors
 * samples every array of the material sets and the default at one position into m_CachedColor for
 * others to read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SSMasterColor : ScriptableObject {
	private Dictionary<string, ColorSet> m_MaterialDictionary;

	[System.Serializable]
	public class ColorArray {
		public Color[] m_Array = new Color[] {	Color.white,Color.white,Color.white };
		public Color m_CachedColor = Color.white;
		
		public ColorArray() {}
		/// <summary>
		/// m_CachedColor is not copied and starts white.
		/// </summary>
		public ColorArray(ColorArray other) {
			m_Array = new Color[other.m_Array.Length];
			Array.Copy(other.m_Array, m_Array, m_Array.Length);
		}
		
		public Color Evaluate(float t) {
			// Example with three stops: t of 0.75 becomes 1.5, giving halfway from stop 1 to stop
			// 2 via HSVLerp. A t of 1 or more gives the last stop, and 0 or less gives the first.
			t *= (m_Array.Length-1);
			if( (int)t >= m_Array.Length-1 ) {
				return m_Array[ m_Array.Length-1 ];
			}
			else if( t<=0.0f ) {
				return m_Array[ 0 ];
			}

			Color a = m_Array[ (int)t ];
			Color b = m_Array[ (int)t + 1 ];
			
			return a.HSVLerp( (t%1.0f), b );
		}
		
		public void EvaluateAndCache(float t) {
			t *= (m_Array.Length-1);
			if( (int)t >= m_Array.Length-1 ) {
				m_CachedColor = m_Array[ m_Array.Length-1 ];
			}
			else if( t<=0.0f ) {
				m_CachedColor = m_Array[ 0 ];
			}
			else {
				Color a = m_Array[ (int)t ];
				Color b = m_Array[ (int)t + 1 ];
				
				m_CachedColor = a.HSVLerp( (t%1.0f), b );
			}
		}
		
		/// <summary>
		/// Resamples the current gradient at evenly spaced points; going from 3 to 5 stops reads t
		/// 0, 0.25, 0.5, 0.75 and 1. Sizes under 2 are ignored.
		/// </summary>
		public void Resize(int newSize) {
			if( newSize < 2 )
				return;
				
			if( newSize == m_Array.Length ) {
				return;
			}
			
			Color[] newa = new Color[newSize];
			for(int i = 0; i < newSize; i++) {
				newa[i] = this.Evaluate( (float)i / (float)(newSize-1) );
			}
			m_Array = newa;
		}
	}
	
	[System.Serializable]
	public class ColorSet {
		public ColorArray[] m_Color = new ColorArray[] {	new ColorArray(), new ColorArray(), new ColorArray() };
		
		public ColorSet() {}
		public ColorSet(ColorSet other) {
			m_Color = new ColorArray[other.m_Color.Length];
			for(int i = 0; i < m_Color.Length; i++)
			{
				m_Color[i] = new ColorArray(other.m_Color[i]);
			}
		}
	}
	
	[System.Serializable]
	public class MaterialSet {
		public String[] m_Names = new String[] {	"MaterialNameGoesHere" };
		public  ColorSet m_Data = new ColorSet();
	}
	
	public MaterialSet[] m_Materials = new MaterialSet[] {};
	public ColorSet m_Default = new ColorSet();
	public ColorArray m_Sky = new ColorArray();
	public ColorArray m_TapCollapse = new ColorArray();
	public ColorArray m_GestureTarget = new ColorArray();
	public Color m_TapFail = Color.white;
	public Color m_TapSuccess = Color.white;
	public Color m_HoldMeter = Color.white;
	
	
	public ColorSet Find(String name) {
		// Built once on the first call, so names added to m_Materials later are not found. When
		// two sets list a name, the earlier set wins.
		if( m_MaterialDictionary == null ) {
            m_MaterialDictionary = new Dictionary<string, ColorSet>();
			foreach(MaterialSet mats in m_Materials) 
			{
				foreach(string str in mats.m_Names)
					if(!m_MaterialDictionary.ContainsKey(str))
						m_MaterialDictionary.Add(str, mats.m_Data);
			}
		}
		
        ColorSet result;
        if (m_MaterialDictionary.TryGetValue(name, out result))
		{
			return result;
		}
		
		return m_Default;
	}
	
	public void EvaluateAllColors( float t ) {
		foreach( MaterialSet mats in m_Materials ) {
			foreach(ColorArray array in mats.m_Data.m_Color ) {
				array.EvaluateAndCache( t );
			}
		}
		
		foreach(ColorArray array in m_Default.m_Color ) {
			array.EvaluateAndCache( t );
		}
	}

}
