using UnityEngine;

// ballistics under Physics.gravity, no drag: displacements are from the launch point to the target
public static class PhysicsHelper
{
	private static float gravity { get { return -Physics.gravity.y; } }

	// elevation of the target above the horizontal, in degrees
	public static float calculateDisplacementAngle( Vector3 displacement )
	{
		Vector3 horizontal = new Vector3( displacement.x, 0f, displacement.z );
		return Mathf.Atan2( displacement.y, horizontal.magnitude ) * Mathf.Rad2Deg;
	}

	// the shot whose highest point is the target (which must be above the launch point)
	public static void calculateSolutionForApogee( Vector3 displacement, out Vector3 fireVector, out float speed )
	{
		float vertical = Mathf.Sqrt( 2f * gravity * displacement.y );
		float timeToApogee = vertical / gravity;

		Vector3 velocity = new Vector3( displacement.x, 0f, displacement.z ) / timeToApogee;
		velocity.y = vertical;

		speed = velocity.magnitude;
		fireVector = velocity / speed;
	}

	// the direction that takes a shot of the given speed to the target, on the high or the low arc
	public static Vector3 calculateFireDirection( Vector3 displacement, float speed, bool highArc )
	{
		Vector3 horizontal = new Vector3( displacement.x, 0f, displacement.z );
		float x = horizontal.magnitude;
		float y = displacement.y;
		float g = gravity;
		float v2 = speed * speed;

		float root = Mathf.Sqrt( v2 * v2 - g * ( g * x * x + 2f * y * v2 ) );
		float angle = Mathf.Atan( ( highArc ? v2 + root : v2 - root ) / ( g * x ) );

		return horizontal.normalized * Mathf.Cos( angle ) + Vector3.up * Mathf.Sin( angle );
	}
}
