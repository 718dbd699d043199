using UnityEngine;

public class Detector : MonoBehaviour {
	
	public GameObject m_Listener; // the game object that gets the callback
	
	void OnTriggerEnter(Collider collider)
	{
		// use message system to tell my parent about the trigger enter
		m_Listener.SendMessage("OnChildTriggerEnter", collider);
	}
	
	protected void OnDestroy()
	{
		m_Listener = null;
	}
}
