using UnityEngine;

/// <summary>
/// Each instance gets its own copy of the material at start, so later edits change only this
/// renderer.
/// </summary>
public class AnimatedMaterial : MonoBehaviour
{
#region Monobehavior Functions
	// Use this for initialization
	void Start ()
	{
		//we want to make a clone of the material so as not to bork the original
		renderer.sharedMaterial = new Material(renderer.sharedMaterial);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
#endregion
}
