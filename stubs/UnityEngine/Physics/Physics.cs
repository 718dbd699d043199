// Stand-in for UnityEngine.Physics: gravity, raycasts and sphere casts against the colliders' shapes, IgnoreCollision.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Physics
	{
		internal const int DefaultRaycastLayers = ~(1 << 2);

		static Physics()
		{
			EngineLoop.fixedStep += Step;
			EngineLoop.resetting += OnReset;
		}
		internal static void Touch() { }

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(origin, direction, out RaycastHit hit, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, 0f, distance, layerMask, out hitInfo, null);
		}
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out RaycastHit hit, distance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		// Every hit along the ray, nearest first.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> all = new List<RaycastHit>();
			Cast(origin, direction, 0f, distance, layerMask, out RaycastHit hit, all);
			// Unity gives RaycastAll hits in no set order; this stub sorts them by distance.
			all.Sort((a, b) => a.distance.CompareTo(b.distance));
			return all.ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray.origin, ray.direction, distance, layerMask);
		}

		// A sphere swept along the direction; colliders it overlaps at the start are not reported, as in Unity.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, Mathf.Abs(radius), distance, layerMask, out hitInfo, null);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null) return;
			Pair key = new Pair(collider1, collider2);
			if (ignore) s_Ignored.Add(key);
			else s_Ignored.Remove(key);
		}

		static readonly List<Collider> s_Query = new List<Collider>();

		static bool Cast(Vector3 origin, Vector3 direction, float radius, float distance, int layerMask, out RaycastHit hitInfo, List<RaycastHit> all)
		{
			hitInfo = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-12f || distance < 0f) return false;
			Vector3 dir = direction / len;
			bool found = false;
			s_Query.Clear();
			CollectColliders(s_Query);
			foreach (Collider c in s_Query)
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (!CastShape(c.GetShape(), origin, dir, radius, out float t, out Vector3 point, out Vector3 normal) || t > distance) continue;
				RaycastHit hit = new RaycastHit { point = point, normal = normal, distance = t, m_Collider = c };
				if (all != null) all.Add(hit);
				if (!found || t < hitInfo.distance) hitInfo = hit;
				found = true;
			}
			s_Query.Clear();
			return found;
		}

		internal static void CollectColliders(List<Collider> list)
		{
			foreach (GameObject go in EngineLoop.AllObjects)
			{
				if (go == null || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (c is Collider col && col.enabled && !col.m_Destroyed) list.Add(col);
			}
		}

		// The entry distance of a ray (radius 0) or a swept sphere into a shape, seen from outside it.
		static bool CastShape(Shape s, Vector3 o, Vector3 d, float radius, out float t, out Vector3 point, out Vector3 normal)
		{
			point = normal = Vector3.zero;
			t = 0f;
			if (s.kind == ShapeKind.Sphere)
			{
				float r = s.radius + radius;
				Vector3 m = o - s.center;
				float b = Vector3.Dot(m, d);
				float c = m.sqrMagnitude - r * r;
				if (c <= 0f) return false;
				float disc = b * b - c;
				if (b > 0f || disc < 0f) return false;
				t = -b - Mathf.Sqrt(disc);
				normal = (o + d * t - s.center).normalized;
				point = s.center + normal * s.radius;
				return true;
			}
			// Every shape but a sphere is cast against here as the oriented box of its half sizes,
			// while Unity casts against each collider's own shape.
			Vector3 lo = s.ToLocal(o), ld = s.ToLocalDir(d);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				// Widening each slab by the radius sweeps a sphere against a box with square edges
				// and corners. Near them it hits sooner than Unity's sweep, which rounds them.
				float h = s.half[i] + radius;
				if (Mathf.Abs(ld[i]) < 1e-9f)
				{
					if (lo[i] < -h || lo[i] > h) return false;
					continue;
				}
				float ta = (-h - lo[i]) / ld[i], tb = (h - lo[i]) / ld[i];
				float t1 = Mathf.Min(ta, tb), t2 = Mathf.Max(ta, tb);
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
				}
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f) return false;
			t = tmin;
			Vector3 slabNormal = s.Axis(axis) * (ld[axis] > 0f ? -1f : 1f);
			Vector3 at = o + d * t;
			if (radius <= 0f)
			{
				point = at;
				normal = slabNormal;
				return true;
			}
			Vector3 l = s.ToLocal(at);
			for (int i = 0; i < 3; i++) l[i] = Mathf.Clamp(l[i], -s.half[i], s.half[i]);
			point = s.ToWorld(l);
			Vector3 n = at - point;
			normal = n.sqrMagnitude > 1e-12f ? n.normalized : slabNormal;
			return true;
		}
	}
}
