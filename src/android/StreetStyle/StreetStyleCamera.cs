/*
 * Chooses which scene camera rig is current. On first need it gathers every SSCameraStatic in the
 * scene, picks one by weighted random choice while skipping the current one, and calls Play on it.
 * Activate and ForceCameraChange stop the current rig before picking, and IsCameraChanging reports
 * the second after a timed change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StreetStyleCamera: MonoBehaviour
{
	const float TRANSITION_TIME = 1.0f;

	SSCameraBase m_CurrentCamera;
	SSCameraBase m_LastCamera;
	float m_TransitionStart = Single.NegativeInfinity;
	bool m_bDynamic = false;
	List<SSCameraBase> m_ActiveCameras = null;
	List<SSCameraBase> m_WaitingCameras = null;


	public SSCameraBase CurrentCamera { get {return m_CurrentCamera;} }
		
	// unity methods
	void Start() {
		GameObject g = SSAnimationPlayer.Instance.GetGuy();
		g.LocateAt( StreetStyle.Instance.locatorManager.GetLocator("Guy1") );
	}
		
	void PickCamera( string camOverride = null ) {
		// Stays null while the scene has no SSCameraStatic, so Update retries every frame.
		if( m_ActiveCameras == null ) {
			SSCameraStatic[] cameras = UnityEngine.Object.FindObjectsOfType(typeof(SSCameraStatic)) as SSCameraStatic[];
			if( cameras.Length == 0 ) {
				return;
			}
			
			m_ActiveCameras = new List<SSCameraBase>();
			foreach( SSCameraStatic cam in cameras ) {
				m_ActiveCameras.Add( cam );
			}
		}
		
		
		
		// choose a new pose randomly
		float maxValue = 0.0f;

		
		// calculate max value
		foreach(SSCameraBase point in m_ActiveCameras) {
			if( point == m_CurrentCamera)
				continue;
			maxValue += point.m_SelectionWeight;
		}
		
		// roll dice
		float roll = UnityEngine.Random.Range(0f, maxValue);
		int choiceIndex = -1;
		for(int i=0; i<m_ActiveCameras.Count; i++) {
			// A destroyed camera compares equal to null. The list is rebuilt, the guy re-placed
			// and the pick restarted.
			if(m_ActiveCameras[i] == null) {
				m_ActiveCameras = null;
				Start();
				PickCamera(camOverride);
				return;
			}
				
			// for debugging
			if( m_ActiveCameras[i].name.Replace("Locator_", string.Empty) == camOverride )
			{
				choiceIndex = i;
				break;
			}
			else if( m_ActiveCameras[i] == m_CurrentCamera )
			{
				continue;
			}
				
				
			// Walks the cumulative weights. Weights 1, 2, 1 with the middle one current give a
			// total of 2; a roll of 1.5 passes the first (leaving 0.5) and lands on the third.
			float weight = m_ActiveCameras[i].m_SelectionWeight;
			if( roll <= weight ) {
				choiceIndex = i;
				break;
			}
			roll -= weight;
		}
		// If no camera took the roll, the last entry is used even if it is current.
		if( choiceIndex < 0 )
			choiceIndex = m_ActiveCameras.Count-1;

		// execute new camera
		m_LastCamera = m_CurrentCamera;
		m_CurrentCamera = m_ActiveCameras[choiceIndex];
		m_CurrentCamera.Play();
		
		return;
	}

	public void Activate(Boolean enable, String camOverride) {
		if( enable && m_CurrentCamera == null ) {
			PickCamera( camOverride );
		}
		else if( !enable && m_CurrentCamera != null ) {
			m_CurrentCamera.Stop();
			m_CurrentCamera = null;
		}
	}

	public void ForceCameraChange( Boolean bInstant = false ) {
		if( m_CurrentCamera != null )
			m_CurrentCamera.Stop();

		PickCamera(null);
		
		if(bInstant)
		{
			m_TransitionStart = Single.NegativeInfinity;
		}
		else
		{
			m_TransitionStart = Time.time;
		}
	}

	void Update() {		
		if( m_ActiveCameras == null ) {
			PickCamera(null);
		}
	}

	public Boolean IsCameraChanging() {
		// After a timed change at 10.0 the result is true until 11.0. A start of negative infinity
		// makes w equal 1 at once.
		float w = Mathf.Clamp01( (Time.time - m_TransitionStart) / TRANSITION_TIME );
			
		if(  w < 1.0f ) {
			return true;
		}
		return false;
	}

	void LateUpdate() {
		if( m_CurrentCamera != null ) {
			UnityEngine.Camera.main.SendMessage("ApplyOffset",SendMessageOptions.DontRequireReceiver);
		}
	}
	

	protected void OnDestroy() {
		m_ActiveCameras = null;
		m_WaitingCameras = null;
		m_CurrentCamera = null;
		m_LastCamera = null;
	}
}
