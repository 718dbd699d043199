using UnityEngine;
using System.Runtime;

public class GraffitiWall : MonoBehaviour {
  public Camera m_ProjectionCamera;
  /// <summary>
  /// Walls form chains. Only the head's material and scaleFactor are used for the whole chain.
  /// </summary>
  public GameObject m_NextSurface;
  public bool m_IsFirst;
  public bool m_Visible = true;
  public float scaleFactor = 1.0f;

  // Use this for initialization
  void Start () {
	
	}

  // Update is called once per frame
  void Update() {
  }
}
