/*
 * Wraps UIObject's own tweens; each method returns the UIAnimation the object starts.
 */
using UnityEngine;
using System;

// the tweens the games start on their UI objects
public static class AnimationUtil
{
	public static UIAnimation scaleFromTo( UIObject obj, float duration, Vector3 start, Vector3 target, Func< float, float > ease )
	{
		// Setting the scale first makes the tween run from start, not from the object's current
		// scale.
		obj.scale = start;
		return obj.scaleTo( duration, target, ease );
	}

	public static UIAnimation scaleTo( UIObject obj, float duration, Vector3 target, Func< float, float > ease )
	{
		return obj.scaleTo( duration, target, ease );
	}

	public static UIAnimation alphaTo( UIObject obj, float duration, float target, Func< float, float > ease )
	{
		// Fades from the object's current alpha to target.
		return obj.alphaFromTo( duration, obj.color.a, target, ease );
	}

	public static UIAnimation positionTo( UIObject obj, float duration, Vector3 target, Func< float, float > ease )
	{
		return obj.positionTo( duration, target, ease );
	}
}
