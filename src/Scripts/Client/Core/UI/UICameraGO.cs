/*
 * Holds two display flags and a camera field that OnDestroy clears.
 */
using UnityEngine;

public class UICameraGO : MonoBehaviour
{
	Camera cam = null;
	public bool ShowScreenArea = false;
	public bool ShowFrustumGizmo = true;

	protected void OnDestroy()
	{
		cam = null;
	}
}
