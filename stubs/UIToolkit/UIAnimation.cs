// Stand-in for UIToolkit's UIAnimation: a tween of a UIObject's position, scale or alpha, advanced by the UI manager in real time.
using System;
using System.Collections.Generic;
using UnityEngine;

// Runs while UI.instance lives (its Update advances it by Time.realtimeSinceStartup, so pauses don't stop it); the start
// value applies at once. With autoreverse it plays back to the start after reaching the end. onComplete runs at the end.
public class UIAnimation
{
	internal enum Property
	{
		Position,
		Scale,
		Alpha
	}

	public Action onComplete;
	public bool autoreverse;
	readonly UIObject target;
	readonly Property property;
	readonly float duration;
	readonly Vector3 from, to;
	readonly Func<float, float> ease;
	float elapsed;
	bool reversing;

	UIAnimation(UIObject target, Property property, float duration, Vector3 from, Vector3 to, Func<float, float> ease)
	{
		this.target = target;
		this.property = property;
		this.duration = duration;
		this.from = from;
		this.to = to;
		this.ease = ease ?? (t => t);
	}

	internal static UIAnimation start(UIObject target, Property property, float duration, Vector3 from, Vector3 to, Func<float, float> ease)
	{
		UIAnimation a = new UIAnimation(target, property, duration, from, to, ease);
		a.apply(a.ease(0f));
		if (UI.instance != null)
			UI.instance.animations.Add(a);
		return a;
	}

	internal static void tick(List<UIAnimation> animations, float deltaTime)
	{
		foreach (UIAnimation a in animations.ToArray())
			if (a.step(deltaTime))
			{
				animations.Remove(a);
				if (a.onComplete != null)
					a.onComplete();
			}
	}

	// True when the animation has ended.
	bool step(float deltaTime)
	{
		if (target.destroyed || target.client == null)
			return true;
		elapsed += deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		apply(ease(reversing ? 1f - t : t));
		if (t < 1f)
			return false;
		if (!autoreverse || reversing)
			return true;
		reversing = true;
		elapsed = 0f;
		return false;
	}

	void apply(float k)
	{
		Vector3 v = from + (to - from) * k;
		if (property == Property.Position)
			target.position = v;
		else if (property == Property.Scale)
			target.scale = v;
		else
		{
			Color c = target.color;
			c.a = v.x;
			target.color = c;
		}
	}
}
