/*
 * Base class for the objects a shot can aim at. Spawning registers the object with TargetUtility
 * and despawning removes it, so target searches see only pooled objects currently in play.
 * Subclasses shape it by overriding the protected properties, which the public ITargetable methods
 * read.
 */
using UnityEngine;

public class Targetable : RBObject, ITargetable
{
	protected virtual bool TargetableEnable { get { return true; } }

	protected virtual Vector3 Acceleration { get { return Vector3.zero; } }

	protected virtual Vector3 AimLocation { get { return transform.position; } }

	protected virtual Vector3 HitboxCenter { get { return transform.position; } }

	protected virtual float BendDistance { get { return 0f; } }

	// targets in front of the balconies (balloons, bottles) win over them
	protected virtual int Priority { get { return 1; } }

	protected virtual Vector2 HitBoxSize
	{
		get
		{
			Bounds bounds = collider.bounds;
			return new Vector2(bounds.size.x, bounds.size.y);
		}
	}

	protected virtual float MinTime { get { return 0f; } }

	protected virtual float MaxTime { get { return Mathf.Infinity; } }

	protected override void OnSpawn()
	{
		base.OnSpawn();
		TargetUtility.Register(this);
	}

	protected override void OnDespawn()
	{
		base.OnDespawn();
		TargetUtility.Unregister(this);
	}

	// where a moving target will be when a ball shot now reaches its apex there
	public Vector3 AimPosition
	{
		get
		{
			Vector3 aim = AimLocation;
			if (rigidbody == null)
			{
				return aim;
			}
			// Heights below 5 units count as 5, so with gravity -9.81 the lead time never drops
			// under about 1.01 s. A target 10 units up gives about 1.43 s, and a velocity of
			// (2,0,0) moves the aim 2.86 units along x.
			float height = Mathf.Max(5f, aim.y - TargetUtility.originPoint.y);
			float flightTime = Mathf.Sqrt(2f * height / -Physics.gravity.y);
			return aim + rigidbody.velocity * flightTime + 0.5f * flightTime * flightTime * Acceleration;
		}
	}

	public int GetID()
	{
		return gameObject.GetInstanceID();
	}

	public virtual bool TimingGauge()
	{
		return false;
	}

	public bool AllowedTarget()
	{
		return gameObject.active && TargetableEnable;
	}

	public float GetMaxBend()
	{
		return BendDistance;
	}

	public float GetLayer()
	{
		return Priority;
	}

	public bool WithinHitbox(Ray ray)
	{
		Vector3 center = HitboxCenter;
		Vector3 point;
		if (!RayCastFromCameraToZPlane(ray, center.z, out point))
		{
			return false;
		}
		Vector2 size = HitBoxSize;
		// The hit test is an axis-aligned rectangle centred on HitboxCenter in its own z plane,
		// and the ray misses when the projection onto that plane fails.
		return Mathf.Abs(point.x - center.x) <= size.x * 0.5f && Mathf.Abs(point.y - center.y) <= size.y * 0.5f;
	}

	public bool WithinTime(float time)
	{
		return MinTime <= time && time <= MaxTime;
	}

	// negative when the swipe was quicker than the window, positive when slower
	public float TimeError(float time)
	{
		// With a window of 0.3 to 0.8, a time of 0.2 gives -0.1 and a time of 1.0 gives 0.2.
		if (time < MinTime)
		{
			return time - MinTime;
		}
		if (time > MaxTime)
		{
			return time - MaxTime;
		}
		return 0f;
	}

	public virtual void NotifyGoodAim()
	{
	}

	public virtual void NotifyBadAim()
	{
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}
}
