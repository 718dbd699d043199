/*
 * Holds one shared colour level, m_Value, and the master colour asset that turns it into colours.
 * SetLimits sets a range and Towards sets a goal, leaving the remaining step in m_Boost. Update
 * moves m_Value at a fixed rate while draining m_Boost by the same amount, and adds a slow pulse.
 * EvaluateAllColors writes the pulsed value into the master asset's cached colours. The component
 * is found or created on an object named SSColorManager.
 */
using System;
using System.Linq;
using UnityEngine;

public class SSColorManager : MonoBehaviour {
	const float DECAY 				= 0.0f;
	const float ATTACK 				= 0.6f;
	
    private static GameObject obj = null;
    private static SSMasterColor m_Master = null;
	public float m_Value = 0.0f;
	public float m_Max = 0.2f;
	public float m_Boost = 0.0f;
	public float m_Pulse = 0.0f;
	public float m_Min = 0.0f;
	
	bool m_CameraChange = false;
	Color m_CameraStartColor = Color.white;
	
    
    // Set up the SSColorManager entity
    public static GameObject Obj
    {
        get
        {
            if (obj == null)
            {
                obj = GameObject.Find("SSColorManager");
                if (obj == null)
                {
                    obj = new GameObject("SSColorManager");
                }
            }

            return obj;
        }
    }
	
    private static SSColorManager _instance = null;
    public static SSColorManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Obj.GetComponent<SSColorManager>();
                if (_instance == null)
                {
                    _instance = Obj.AddComponent<SSColorManager>();
                }
            }
            return _instance;
        }
    }

	
    /// <summary>
    /// Keeps the first master registered unless bOverride is set.
    /// </summary>
    public static void Set(SSMasterColor master, bool bOverride = false)
	{
		if(m_Master == null || bOverride)
			m_Master = master;
	}
	
	public  static SSMasterColor Master
	{
		get { return m_Master; }
	}
	
	void Update() {		
		if( !StreetStyleState.IsStateActive() )
			return;		
		
		// perturb the value
		float delta;
		// Example: m_Boost 0.05 at 30 fps gives delta 0.02 per frame. m_Value rises 0.02, 0.02,
		// then a full 0.02 again while m_Boost clamps to zero, ending 0.06 higher.
		if( m_Boost > 0.0f ) {
			delta = ATTACK*Time.deltaTime;
			m_Boost -= delta;
			if( m_Boost<0.0f ) m_Boost = 0.0f;
		}
		else if( m_Boost < 0.0f ) {
			delta = -ATTACK*Time.deltaTime;
			m_Boost -= delta;
			if( m_Boost>0.0f ) m_Boost = 0.0f;
		}
		else {
			delta = DECAY*Time.deltaTime;
		}
		
		m_Pulse = Mathf.Sin( Time.time ) * 0.2f + Mathf.Sin( Time.time*2 + (Mathf.PI/2)) *0.1f;
		m_Value = Mathf.Clamp01( m_Value + delta );
		UpdateCamera();
	}
	
	public void SetLimits(float min, float max) {
		// Clamps the pending goal m_Value + m_Boost into the new range by changing only m_Boost.
		// For example, value 0.1, boost 0.3 and range 0 to 0.2 leave boost 0.1.
		float x = m_Value + m_Boost;
		x = Mathf.Clamp(x, min, max);
		m_Boost = x - m_Value;
		m_Min = min; m_Max = max;
	}
	
	public void Towards(float target) {
		// Maps a target of 0..1 into the range, then moves only a third of the gap.
		float a = m_Min + (m_Max-m_Min)*Mathf.Clamp01(target);
		m_Boost = (a-m_Value)/3;
	}
	
	public float GetValue() 
	{
		return Mathf.Clamp(m_Value, m_Min, m_Max);
	}
	
	
	void UpdateCamera() {
		ModifyCamera( true );
	}
	
	public Color GetGestureColor() {
		return Color.green;
	}
	
	public void ModifyCamera(Boolean enable) {
		if( (m_CameraChange != enable ) ) {
			m_CameraChange = enable;
		}
	}
	
	public Color FetchColor(String name, float degree) {
		if( m_Master != null ) {
			foreach( SSMasterColor.MaterialSet set in m_Master.m_Materials ) {
				if( Array.IndexOf(set.m_Names, name) >= 0 )
					return set.m_Data.m_Color[1].Evaluate(degree);
			}
			return m_Master.m_Default.m_Color[1].Evaluate(degree);
		}
		return Color.white;
	}


	Color EvaluateColor(SSMasterColor.ColorArray cs) {
		float low = Mathf.Min( m_Value, m_Min);
		float high = Mathf.Max( m_Value, m_Max);
		float val = Mathf.Clamp( m_Value+m_Pulse, low, high);
		
		return cs.Evaluate( val );
	}
	
	public void EvaluateAllColors() {
		float low = Mathf.Min( m_Value, m_Min);
		float high = Mathf.Max( m_Value, m_Max);
		// The pulse cannot carry the value past the limits, but an m_Value already outside them is
		// kept. Value 0.1, limits 0 to 0.2 and pulse 0.25 give 0.2.
		float val = Mathf.Clamp( m_Value+m_Pulse, low, high);
		
		m_Master.EvaluateAllColors( val );
	}
	
	protected void OnDestroy() {
		_instance = null;
		obj = null;
		m_Master = null;
	}
}
