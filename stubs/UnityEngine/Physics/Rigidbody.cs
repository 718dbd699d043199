// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints: plain integration on the fixed step (see Physics.Step).
namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		internal const float MaxAngularVelocity = 7f;
		float m_Mass = 1f;
		// Forces wait for the next fixed step, as in Unity: accelerations are applied over the step, velocity changes at once.
		internal Vector3 m_Accel, m_DeltaV, m_AngAccel, m_DeltaW;

		public Rigidbody() { Physics.Touch(); }

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 1e-7f); } }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}

		public Vector3 worldCenterOfMass
		{
			get
			{
				Collider c = GetComponent<Collider>();
				// Only one collider's bounds centre is used, or the position when there is none;
				// Unity derives the centre of mass from all of the body's colliders.
				return c != null && c.enabled ? c.bounds.center : transform.position;
			}
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_Accel += force / m_Mass; break;
				case ForceMode.Acceleration: m_Accel += force; break;
				case ForceMode.Impulse: m_DeltaV += force / m_Mass; break;
				default: m_DeltaV += force; break;
			}
		}

		// The inertia is taken as the mass.
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_AngAccel += torque / m_Mass; break;
				case ForceMode.Acceleration: m_AngAccel += torque; break;
				case ForceMode.Impulse: m_DeltaW += torque / m_Mass; break;
				default: m_DeltaW += torque; break;
			}
		}

		internal Vector3 MaskLinear(Vector3 v)
		{
			RigidbodyConstraints c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			return v;
		}

		internal Vector3 MaskAngular(Vector3 w)
		{
			RigidbodyConstraints c = constraints;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			return w;
		}

		internal void Integrate(float dt)
		{
			ConstantForce cf = GetComponent<ConstantForce>();
			// Only the world force is added; Unity's ConstantForce also applies relativeForce,
			// torque and relativeTorque.
			if (cf != null && cf.enabled) AddForce(cf.force);
			Vector3 v = velocity + m_Accel * dt + m_DeltaV;
			if (useGravity) v += Physics.gravity * dt;
			v *= 1f / (1f + drag * dt);
			v = MaskLinear(v);
			Vector3 w = angularVelocity + m_AngAccel * dt + m_DeltaW;
			w *= 1f / (1f + angularDrag * dt);
			w = MaskAngular(w);
			if (w.sqrMagnitude > MaxAngularVelocity * MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;
			ClearForces();
			velocity = v;
			angularVelocity = w;
			Transform t = transform;
			if (v.sqrMagnitude > 0f) t.position = t.position + v * dt;
			float speed = w.magnitude;
			if (speed > 0f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
		}

		internal void ClearForces()
		{
			m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero;
		}
	}
}
