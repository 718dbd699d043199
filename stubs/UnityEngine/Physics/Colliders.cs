// Stand-in for UnityEngine.SphereCollider, BoxCollider, CapsuleCollider and MeshCollider: their shapes from the transform.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Shape GetShape()
		{
			Transform t = transform;
			Vector3 sc = t.lossyScale;
			Shape s = new Shape();
			s.kind = ShapeKind.Sphere;
			s.center = t.TransformPoint(center);
			s.radius = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(sc.x), Mathf.Abs(sc.y), Mathf.Abs(sc.z));
			return s;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Shape GetShape() { return Shape.Box(transform, center, size * 0.5f); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// The axis of the capsule: 0 X, 1 Y, 2 Z.
		public int direction { get; set; } = 1;

		internal override Shape GetShape()
		{
			int axis = Mathf.Clamp(direction, 0, 2);
			float r = Mathf.Abs(radius);
			Vector3 half = new Vector3(r, r, r);
			half[axis] = Mathf.Max(Mathf.Abs(height) * 0.5f, r);
			Shape s = Shape.Box(transform, center, half);
			s.kind = ShapeKind.Capsule;
			Vector3 sc = transform.lossyScale;
			float ra = 0f;
			for (int i = 0; i < 3; i++)
				if (i != axis) ra = Mathf.Max(ra, Mathf.Abs(sc[i]));
			s.radius = r * ra;
			float segHalf = Mathf.Max(s.half[axis] - s.radius, 0f);
			s.seg0 = s.center - s.Axis(axis) * segHalf;
			s.seg1 = s.center + s.Axis(axis) * segHalf;
			return s;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Only stored: GetShape ignores it, unlike Unity, where a convex MeshCollider collides as
		/// the mesh's convex hull.
		/// </summary>
		public bool convex { get; set; }

		// By the mesh's bounds, or a unit box without a mesh.
		internal override Shape GetShape()
		{
			if (sharedMesh == null) return Shape.Box(transform, Vector3.zero, Vector3.one * 0.5f);
			Bounds b = sharedMesh.bounds;
			return Shape.Box(transform, b.center, b.extents);
		}
	}
}
