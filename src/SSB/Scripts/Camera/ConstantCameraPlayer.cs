/*
 * Every frame, takes the object that gameObject.Parent() returns, picks its SSCameraPoint, else
 * SSCameraStatic, else SSCameraVert component, and calls Play on it whenever it is not playing.
 */
using UnityEngine;

public class ConstantCameraPlayer : MonoBehaviour 
{
    void Update() 
    {
        GameObject scene = gameObject.Parent();

        SSCameraBase ssCamera = scene.GetComponent<SSCameraPoint>();

        if (ssCamera == null)
        {
            ssCamera = scene.GetComponent<SSCameraStatic>();
        }

        if (ssCamera == null)
        {
            ssCamera = scene.GetComponent<SSCameraVert>();
        }

        if (ssCamera != null && !ssCamera.IsPlaying())
        {
            ssCamera.Play();
        }            
    }

}
