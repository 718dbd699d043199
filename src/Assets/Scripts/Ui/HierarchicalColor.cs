/*
 * An empty MonoBehaviour whose only member is a parameterless constructor.
 */
using UnityEngine;

public class HierarchicalColor : MonoBehaviour 
{ 
	public HierarchicalColor()
	{
	}
}
