/*
 * Holds the camera at its own transform: play and update do nothing, so EvaluateCamera returns
 * whatever position and rotation the transform has at the moment it is called.
 */
using UnityEngine;


public class SSCameraStatic : SSCameraBase {
	// -----------------------------------------------------------------
	// SSCameraBase implementation
	// -----------------------------------------------------------------
	protected override void UpdateCamera() {
	}
	protected override void OnPlay() {
	}
	
	// -----------------------------------------------------------------
	// SSCameraBase : ICamera
	// -----------------------------------------------------------------
	public override void EvaluateCamera(out Vector3 position, out Quaternion rotation) {
		position = transform.position;
		rotation = transform.rotation;
	}
}
