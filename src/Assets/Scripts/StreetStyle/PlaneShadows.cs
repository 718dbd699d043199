using UnityEngine;

// A flat shadow of this object cast from the source point onto the plane, drawn just in front of the plane
// as the camera sees it. The shadow is a scene object of its own, "<name> shadow".
public class PlaneShadows : MonoBehaviour
{
	private const float CAMERA_OFFSET = 0.02f;
	private const float FLAT_SCALE = 0.01f;
	
	public Camera cam;
	public Transform plane;
	public Transform source;
	
	private GameObject m_Shadow;
	
	public void SetUp()
	{
		// Removes any earlier shadow and its material so SetUp can be called again.
		OnDestroy();
		m_Shadow = new GameObject(name + " shadow");
		MeshFilter meshFilter = GetComponentInChildren<MeshFilter>();
		m_Shadow.AddComponent<MeshFilter>().sharedMesh = (meshFilter != null) ? meshFilter.sharedMesh : null;
		// Reading .material makes a per-renderer copy, which OnDestroy frees through
		// sharedMaterial.
		m_Shadow.AddComponent<MeshRenderer>().material.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		LateUpdate();
	}
	
	void LateUpdate()
	{
		if (m_Shadow == null)
			return;
		
		Vector3 normal = plane.up;
		Vector3 light = transform.position - source.position;
		// Ray-plane intersection along the source-to-object line. E.g. plane at y 0, object at y
		// 2, source at y 4: along = -2 / -2 = 1, landing at y 0. A line parallel to the plane
		// divides by zero.
		float along = Vector3.Dot(plane.position - transform.position, normal) / Vector3.Dot(light, normal);
		Vector3 pos = transform.position + light * along;
		
		// Pulled 0.02 toward the camera so it draws over the plane.
		m_Shadow.transform.position = pos + (cam.transform.position - pos).normalized * CAMERA_OFFSET;
		// Only the object's yaw carries over; the shadow stays flat on the plane.
		m_Shadow.transform.rotation = plane.rotation * Quaternion.Euler(0.0f, transform.eulerAngles.y, 0.0f);
		Vector3 scale = transform.lossyScale;
		m_Shadow.transform.localScale = new Vector3(scale.x, FLAT_SCALE, scale.z);
	}
	
	void OnDestroy()
	{
		if (m_Shadow == null)
			return;
		Destroy(m_Shadow.renderer.sharedMaterial);
		Destroy(m_Shadow);
	}
}
