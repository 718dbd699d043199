using UnityEngine;

// The path a curve gesture follows: its points (local to the instance), the timings of its phases and its look.
public class SplineData : ScriptableObject
{
	public Vector3[] m_Segments = new Vector3[0];
	
	public float m_TransparentDuration = 1.0f;
	public float m_ShowDuration = 1.0f;
	public float m_ActionDuration = 1.0f;
	public float m_PrepareDuration = 0.5f;
	
	public float m_AnimatedTriDensity = 1.0f;
	public float m_AnimatedTriSpeed = 1.0f;
	
	public float m_HalfWidth = 0.25f;
	public float m_TargetStartRadius = 1.0f;
	
	public Mesh m_ArrowMesh;
	public Material m_ArrowMaterial;
	public Mesh m_HeadMesh;
	public Material m_HeadMaterial;
	
	private float[] m_Lengths;
	private Vector3[] m_MeasuredSegments;
	
	// Length of the path from the first point to each point.
	public float[] m_SegmentsLength
	{
		get
		{
			if (m_MeasuredSegments != m_Segments)
			{
				m_Lengths = new float[m_Segments.Length];
				for (int i = 1; i < m_Segments.Length; ++i)
				{
					m_Lengths[i] = m_Lengths[i - 1] + (m_Segments[i] - m_Segments[i - 1]).magnitude;
				}
				m_MeasuredSegments = m_Segments;
			}
			return m_Lengths;
		}
	}
	
	public float m_TotalSegmentsLength
	{
		get
		{
			float[] lengths = m_SegmentsLength;
			return (lengths.Length > 0) ? lengths[lengths.Length - 1] : 0.0f;
		}
	}
	
	public SplineData Clone()
	{
		return Instantiate(this) as SplineData;
	}
	
	// Time from the moment the spline shows until the target starts to move.
	public float GetSetupTime()
	{
		return m_TransparentDuration + m_ShowDuration + m_PrepareDuration;
	}
	
	// The instance stands in front of the gesture camera, where the other gestures are shown.
	public GameObject CreateSplineInstance(string name, bool active)
	{
		GameObject obj = new GameObject(name);
		obj.transform.position = SSGestureManager.GestureCam.transform.position + new Vector3(0.0f, 0.0f, 5.0f);
		obj.active = false;
		obj.AddComponent<SplineRenderer>().m_Data = this;
		obj.active = active;
		return obj;
	}
	
	// The points are compared on the screen plane (x, y), as touches are.
	private int closestSegment(Vector3 point, out float ratio)
	{
		int best = 0;
		ratio = 0.0f;
		float bestSqrDist = float.PositiveInfinity;
		for (int i = 1; i < m_Segments.Length; ++i)
		{
			Vector2 a = m_Segments[i - 1];
			Vector2 ab = (Vector2)m_Segments[i] - a;
			float t = (ab.sqrMagnitude > 0.0f) ? Mathf.Clamp01(Vector2.Dot((Vector2)point - a, ab) / ab.sqrMagnitude) : 0.0f;
			float sqrDist = ((Vector2)point - (a + ab * t)).sqrMagnitude;
			if (sqrDist < bestSqrDist)
			{
				bestSqrDist = sqrDist;
				best = i;
				ratio = t;
			}
		}
		return best;
	}
	
	public Vector3 closestPointOnSpline(Vector3 point)
	{
		float ratio;
		int i = closestSegment(point, out ratio);
		return Vector3.Lerp(m_Segments[i - 1], m_Segments[i], ratio);
	}
	
	// 0 at the first point, 1 at the last, by length along the path.
	public float closestTOnSpline(Vector3 point)
	{
		float ratio;
		int i = closestSegment(point, out ratio);
		float[] lengths = m_SegmentsLength;
		return Mathf.Lerp(lengths[i - 1], lengths[i], ratio) / m_TotalSegmentsLength;
	}
}
