using UnityEngine;
using System.Collections.Generic;

// The targets a shot can be aimed at, and the point shots are taken from.
public static class TargetUtility
{
	static List<ITargetable> s_Targets = new List<ITargetable>();
	static Transform s_Origin;

	public static Vector3 originPoint
	{
		get { return s_Origin.position; }
	}

	public static void SetOriginPoint(Transform origin)
	{
		s_Origin = origin;
	}

	public static void Register(ITargetable target)
	{
		if (!s_Targets.Contains(target))
		{
			s_Targets.Add(target);
		}
	}

	public static void Unregister(ITargetable target)
	{
		s_Targets.Remove(target);
	}

	public static void UnregisterAll()
	{
		s_Targets.Clear();
	}

	// A target whose hitbox the ray passes through beats one it misses, then the higher layer wins,
	// then the one nearest the ray.
	public static ITargetable FindBestTarget(Ray ray)
	{
		ITargetable best = null;
		bool bestHit = false;
		float bestLayer = 0f;
		float bestDistance = 0f;
		foreach (ITargetable target in s_Targets)
		{
			if (!target.AllowedTarget())
				continue;

			bool hit = target.WithinHitbox(ray);
			float layer = target.GetLayer();
			float distance = Vector3.Cross(ray.direction, target.AimPosition - ray.origin).magnitude;
			if (best != null)
			{
				if (bestHit && !hit)
					continue;
				if (bestHit == hit)
				{
					if (layer < bestLayer)
						continue;
					if (layer == bestLayer && distance >= bestDistance)
						continue;
				}
			}
			best = target;
			bestHit = hit;
			bestLayer = layer;
			bestDistance = distance;
		}
		return best;
	}

	// The timing window of a shot is the one of the gauge target nearest where it lands.
	public static ITargetable FindTimingGauge(Vector3 point)
	{
		ITargetable best = null;
		float bestDistance = 0f;
		foreach (ITargetable target in s_Targets)
		{
			if (!target.TimingGauge() || !target.AllowedTarget())
				continue;

			float distance = (target.AimPosition - point).sqrMagnitude;
			if (best == null || distance < bestDistance)
			{
				best = target;
				bestDistance = distance;
			}
		}
		return best;
	}
}
