/*
 * Declares an empty serializable class with no fields or methods.
 */
using UnityEngine;
using System;

[Serializable]
public class SSAnimationSequencePlayer
{
	
}
