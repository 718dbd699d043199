using UnityEngine;

public static class CameraExtensions
{
	// use this to get a world-space position that has a known offset in screen space
	// (useful for things like Object Destroyer touch down hit graphical effects)
	// NOTE: must have had an established depth before being called
	public static Vector3 OffsetInScreenSpace( this Camera camera, Vector3 position, Vector3 offset )
	{
		// Without a camera, the position is returned unchanged.
		if( camera == null ) // d'oh!
			return position;
		
		// The screen point's z holds the depth, so an offset with z 0 moves by pixels at the same
		// depth.
		Vector3 v = camera.WorldToScreenPoint( position );
		
		return camera.ScreenToWorldPoint( v + offset );
	}
}
