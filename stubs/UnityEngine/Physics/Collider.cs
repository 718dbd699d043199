// Stand-in for UnityEngine.Collider: enabled, isTrigger, world bounds, attached rigidbody and physic material; shapes for Physics.
namespace UnityEngine
{
	public class Collider : Component
	{
		public Collider() { Physics.Touch(); }

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>
		/// Computed from the shape even when the collider is disabled or its GameObject inactive,
		/// unlike Unity, which gives empty bounds in those cases.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Shape s = GetShape();
				Vector3 e = s.kind == ShapeKind.Sphere ? new Vector3(s.radius, s.radius, s.radius) : s.WorldExtents();
				return new Bounds(s.center, e * 2f);
			}
		}

		// The collider in world space: a sphere, or a box (oriented) that capsules and meshes also use.
		internal virtual Shape GetShape() { return Shape.Box(transform, Vector3.zero, Vector3.one * 0.5f); }

		internal bool Usable { get { return enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; } }
	}

	internal enum ShapeKind { Sphere, Box, Capsule }

	internal struct Shape
	{
		public ShapeKind kind;
		public Vector3 center, ax0, ax1, ax2, half, seg0, seg1;
		public float radius;

		public static Shape Box(Transform t, Vector3 localCenter, Vector3 localHalf)
		{
			Shape s = new Shape();
			s.kind = ShapeKind.Box;
			Quaternion r = t.rotation;
			Vector3 sc = t.lossyScale;
			s.center = t.TransformPoint(localCenter);
			s.ax0 = r * Vector3.right;
			s.ax1 = r * Vector3.up;
			s.ax2 = r * Vector3.forward;
			s.half = new Vector3(Mathf.Abs(sc.x * localHalf.x), Mathf.Abs(sc.y * localHalf.y), Mathf.Abs(sc.z * localHalf.z));
			return s;
		}

		public Vector3 Axis(int i) { return i == 0 ? ax0 : i == 1 ? ax1 : ax2; }

		public Vector3 WorldExtents()
		{
			Vector3 e = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Vector3 a = Axis(i) * half[i];
				e += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
			}
			return e;
		}

		// World point to the box's frame and back.
		public Vector3 ToLocal(Vector3 p) { return ToLocalDir(p - center); }
		public Vector3 ToLocalDir(Vector3 d) { return new Vector3(Vector3.Dot(d, ax0), Vector3.Dot(d, ax1), Vector3.Dot(d, ax2)); }
		public Vector3 ToWorld(Vector3 l) { return center + ax0 * l.x + ax1 * l.y + ax2 * l.z; }

		public Vector3 ClosestOnSegment(Vector3 p)
		{
			Vector3 d = seg1 - seg0;
			float len2 = d.sqrMagnitude;
			float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - seg0, d) / len2) : 0f;
			return seg0 + d * t;
		}
	}
}
