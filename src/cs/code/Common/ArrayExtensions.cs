using UnityEngine;
using System.Collections.Generic;

public static class ArrayExtensions
{
	public static T RandomElement< T >( this T[] array )
	{
		return array[ Random.Range( 0, array.Length ) ];
	}

	// a random one of the elements that are set, or the default when none is
	public static T RandomNonNullElement< T >( this T[] array )
	{
		List< T > set = new List< T >();
		foreach ( T element in array )
		{
			if ( element != null ) set.Add( element );
		}
		return set.Count > 0 ? set[ Random.Range( 0, set.Count ) ] : default( T );
	}

	public static T Last< T >( this T[] array )
	{
		return array[ array.Length - 1 ];
	}
}
