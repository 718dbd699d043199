// Stand-in for Unity's physics simulation, plain: integrate the rigidbodies, push overlapping colliders apart with a simple bounce and friction, send the collision and trigger messages.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Physics
	{
		// Contacts closer than this count as touching; Unity's bounce threshold and default friction.
		const float ContactOffset = 0.01f;
		const float BounceThreshold = 2f;
		const float DefaultFriction = 0.6f;

		internal struct Pair : System.IEquatable<Pair>
		{
			public readonly Collider a, b;
			public Pair(Collider x, Collider y)
			{
				bool swap = x.GetInstanceID() > y.GetInstanceID();
				a = swap ? y : x;
				b = swap ? x : y;
			}
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
			public override bool Equals(object o) { return o is Pair p && Equals(p); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) * 31 + RuntimeHelpers.GetHashCode(b); }
		}

		class Entry
		{
			public Collider col;
			public Rigidbody rb;
			public Shape shape;
			public Vector3 min, max;
		}

		struct Message
		{
			public GameObject target;
			public string name;
			public object arg;
		}

		static readonly HashSet<Pair> s_Ignored = new HashSet<Pair>();
		static Dictionary<Pair, bool> s_Touching = new Dictionary<Pair, bool>();
		static Dictionary<Pair, bool> s_NowTouching = new Dictionary<Pair, bool>();
		static readonly List<Collider> s_StepColliders = new List<Collider>();
		static readonly List<Entry> s_Entries = new List<Entry>();
		static readonly List<Message> s_Messages = new List<Message>();

		/// <summary>
		/// Bodies never sleep in this stub, unlike Unity, which stops simulating bodies that come
		/// to rest.
		/// </summary>
		static void Step(float dt)
		{
			if (dt <= 0f) return;
			foreach (GameObject go in EngineLoop.AllObjects)
			{
				if (go == null || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!(c is Rigidbody rb) || rb.m_Destroyed) continue;
					if (rb.isKinematic) rb.ClearForces();
					else rb.Integrate(dt);
				}
			}

			s_StepColliders.Clear();
			CollectColliders(s_StepColliders);
			s_Entries.Clear();
			foreach (Collider c in s_StepColliders)
			{
				Entry e = new Entry { col = c, rb = c.attachedRigidbody, shape = c.GetShape() };
				Vector3 ext = e.shape.kind == ShapeKind.Sphere ? Vector3.one * e.shape.radius : e.shape.WorldExtents();
				e.min = e.shape.center - ext;
				e.max = e.shape.center + ext;
				s_Entries.Add(e);
			}
			s_StepColliders.Clear();
			s_Entries.Sort((x, y) => x.min.x.CompareTo(y.min.x));

			s_NowTouching.Clear();
			s_Messages.Clear();
			for (int i = 0; i < s_Entries.Count; i++)
			{
				Entry a = s_Entries[i];
				for (int j = i + 1; j < s_Entries.Count; j++)
				{
					Entry b = s_Entries[j];
					if (b.min.x > a.max.x + ContactOffset) break;
					// Layers play no part in this stub; Unity also drops pairs whose layers its
					// layer collision matrix keeps apart.
					if (a.rb == null && b.rb == null || ReferenceEquals(a.rb, b.rb)) continue;
					if (b.min.y > a.max.y + ContactOffset || a.min.y > b.max.y + ContactOffset || b.min.z > a.max.z + ContactOffset || a.min.z > b.max.z + ContactOffset) continue;
					bool trigger = a.col.isTrigger || b.col.isTrigger;
					bool dynA = a.rb != null && !a.rb.isKinematic, dynB = b.rb != null && !b.rb.isKinematic;
					if (!trigger && !dynA && !dynB) continue;
					Pair key = new Pair(a.col, b.col);
					if (s_Ignored.Count > 0 && s_Ignored.Contains(key)) continue;
					if (!Contact(a.shape, b.shape, out Vector3 n, out float depth, out Vector3 point)) continue;
					if (trigger ? depth < 0f : depth <= -ContactOffset) continue;
					s_NowTouching[key] = trigger;
					bool was = s_Touching.TryGetValue(key, out bool wasTrigger);
					if (was && wasTrigger != trigger) Exit(key, wasTrigger);
					string phase = was && wasTrigger == trigger ? "Stay" : "Enter";
					if (trigger)
					{
						Send(a.col, "OnTrigger" + phase, b.col);
						Send(b.col, "OnTrigger" + phase, a.col);
						continue;
					}
					Vector3 va = dynA ? a.rb.velocity : Vector3.zero, vb = dynB ? b.rb.velocity : Vector3.zero;
					Resolve(a, b, n, depth);
					Send(a.col, "OnCollision" + phase, MakeCollision(a.col, b, point, n, vb - va));
					Send(b.col, "OnCollision" + phase, MakeCollision(b.col, a, point, -n, va - vb));
				}
			}
			foreach (KeyValuePair<Pair, bool> kv in s_Touching)
				if (!s_NowTouching.ContainsKey(kv.Key)) Exit(kv.Key, kv.Value);
			Dictionary<Pair, bool> swap = s_Touching;
			s_Touching = s_NowTouching;
			s_NowTouching = swap;
			s_Entries.Clear();

			Message[] messages = s_Messages.ToArray();
			s_Messages.Clear();
			foreach (Message m in messages)
				if (m.target != null) m.target.SendMessage(m.name, m.arg, SendMessageOptions.DontRequireReceiver);
		}

		static void OnReset()
		{
			s_Ignored.Clear();
			s_Touching.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		// Apart: only when both colliders are still there; a collider destroyed, disabled or deactivated while touching gets no exit, as in Unity.
		static void Exit(Pair key, bool trigger)
		{
			Collider a = key.a, b = key.b;
			if (!a.Usable || !b.Usable || s_Ignored.Contains(key)) return;
			if (trigger)
			{
				Send(a, "OnTriggerExit", b);
				Send(b, "OnTriggerExit", a);
				return;
			}
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			Vector3 va = ra != null && !ra.isKinematic ? ra.velocity : Vector3.zero, vb = rb != null && !rb.isKinematic ? rb.velocity : Vector3.zero;
			Send(a, "OnCollisionExit", new Collision { m_Collider = b, m_Rigidbody = rb, m_RelativeVelocity = vb - va });
			Send(b, "OnCollisionExit", new Collision { m_Collider = a, m_Rigidbody = ra, m_RelativeVelocity = va - vb });
		}

		static Collision MakeCollision(Collider self, Entry other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
		{
			ContactPoint cp = new ContactPoint { m_Point = point, m_Normal = normal, m_This = self, m_Other = other.col };
			// One contact point is given here; Unity can report several for one touching pair.
			return new Collision { m_Collider = other.col, m_Rigidbody = other.rb, m_RelativeVelocity = relativeVelocity, m_Contacts = new[] { cp } };
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Send(Collider target, string name, object arg)
		{
			s_Messages.Add(new Message { target = target.gameObject, name = name, arg = arg });
			Rigidbody rb = target.attachedRigidbody;
			if (rb != null && !ReferenceEquals(rb.gameObject, target.gameObject))
				s_Messages.Add(new Message { target = rb.gameObject, name = name, arg = arg });
		}

		// n points from b to a; depth > 0 is overlap.
		static void Resolve(Entry a, Entry b, Vector3 n, float depth)
		{
			Rigidbody ra = a.rb != null && !a.rb.isKinematic ? a.rb : null, rb = b.rb != null && !b.rb.isKinematic ? b.rb : null;
			float wa = ra != null ? 1f / ra.mass : 0f, wb = rb != null ? 1f / rb.mass : 0f, w = wa + wb;
			if (w <= 0f) return;
			if (depth > 0f)
			{
				if (ra != null) Move(ra, ra.MaskLinear(n * (depth * wa / w)));
				if (rb != null) Move(rb, rb.MaskLinear(-n * (depth * wb / w)));
			}
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			Vector3 rel = va - vb;
			float vn = Vector3.Dot(rel, n);
			if (vn >= 0f) return;
			PhysicMaterial ma = a.col.sharedMaterial, mb = b.col.sharedMaterial;
			// This stub always averages the two materials and uses only dynamic friction. Unity
			// follows each material's combine modes and uses static friction for bodies at rest
			// against each other.
			float bounce = -vn < BounceThreshold ? 0f : ((ma != null ? ma.bounciness : 0f) + (mb != null ? mb.bounciness : 0f)) * 0.5f;
			float mu = ((ma != null ? ma.dynamicFriction : DefaultFriction) + (mb != null ? mb.dynamicFriction : DefaultFriction)) * 0.5f;
			float j = -(1f + Mathf.Clamp01(bounce)) * vn / w;
			// The impulse changes only linear velocity; unlike Unity, a contact off the centre of
			// mass gives no spin.
			Vector3 impulse = n * j;
			Vector3 tangent = rel - n * vn;
			float vt = tangent.magnitude;
			if (vt > 1e-6f)
				impulse -= tangent / vt * Mathf.Min(vt / w, Mathf.Max(mu, 0f) * j);
			if (ra != null) ra.velocity = ra.MaskLinear(va + impulse * wa);
			if (rb != null) rb.velocity = rb.MaskLinear(vb - impulse * wb);
		}

		// Moves a body and the cached shapes of its colliders.
		static void Move(Rigidbody body, Vector3 delta)
		{
			if (delta.sqrMagnitude == 0f) return;
			body.transform.position = body.transform.position + delta;
			foreach (Entry e in s_Entries)
				if (ReferenceEquals(e.rb, body))
				{
					e.shape.center += delta;
					e.shape.seg0 += delta;
					e.shape.seg1 += delta;
					e.min += delta;
					e.max += delta;
				}
		}

		// The contact between two shapes: normal from b to a, depth (negative when apart), a point between them.
		static bool Contact(Shape a, Shape b, out Vector3 n, out float depth, out Vector3 point)
		{
			if (a.kind != ShapeKind.Sphere && b.kind == ShapeKind.Sphere)
			{
				bool got = Contact(b, a, out n, out depth, out point);
				n = -n;
				return got;
			}
			if (a.kind == ShapeKind.Sphere && b.kind != ShapeKind.Box)
			{
				Vector3 c = b.kind == ShapeKind.Sphere ? b.center : b.ClosestOnSegment(a.center);
				Vector3 d = a.center - c;
				float dist = d.magnitude;
				n = dist > 1e-6f ? d / dist : Vector3.up;
				depth = a.radius + b.radius - dist;
				point = c + n * b.radius;
				return true;
			}
			if (a.kind == ShapeKind.Sphere)
			{
				Vector3 l = b.ToLocal(a.center);
				bool inside = true;
				for (int i = 0; i < 3; i++)
					if (Mathf.Abs(l[i]) > b.half[i]) inside = false;
				if (inside)
				{
					int axis = 0;
					float least = float.PositiveInfinity;
					for (int i = 0; i < 3; i++)
					{
						float gap = b.half[i] - Mathf.Abs(l[i]);
						if (gap >= least) continue;
						least = gap;
						axis = i;
					}
					n = b.Axis(axis) * (l[axis] >= 0f ? 1f : -1f);
					depth = a.radius + least;
					point = a.center + n * least;
					return true;
				}
				for (int i = 0; i < 3; i++) l[i] = Mathf.Clamp(l[i], -b.half[i], b.half[i]);
				point = b.ToWorld(l);
				Vector3 d = a.center - point;
				float dist = d.magnitude;
				n = dist > 1e-9f ? d / dist : b.ax1;
				depth = a.radius - dist;
				return true;
			}
			// Boxes and capsules against each other: by their world bounds.
			Vector3 ea = a.WorldExtents(), eb = b.WorldExtents();
			n = Vector3.zero;
			depth = float.PositiveInfinity;
			Vector3 lo = Vector3.zero, hi = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float minA = a.center[i] - ea[i], maxA = a.center[i] + ea[i], minB = b.center[i] - eb[i], maxB = b.center[i] + eb[i];
				lo[i] = Mathf.Max(minA, minB);
				hi[i] = Mathf.Min(maxA, maxB);
				float overlap = hi[i] - lo[i];
				if (overlap < depth)
				{
					depth = overlap;
					n = Vector3.zero;
					n[i] = a.center[i] >= b.center[i] ? 1f : -1f;
				}
			}
			point = (lo + hi) * 0.5f;
			return true;
		}
	}
}
