using UnityEngine;

/// <summary>
/// Spins about the local Y axis at 0.4 degrees per second, independent of frame rate.
/// </summary>
public class AnimatedSkybox : MonoBehaviour
{
	private float m_RotationRate = 0.4f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		float newRotation = m_RotationRate * Time.deltaTime;
		
		transform.localRotation = transform.localRotation * Quaternion.Euler(new Vector3(0, newRotation, 0));
	}
}
