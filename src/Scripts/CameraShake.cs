/*
 * Shakes this transform around a saved rest pose. Shake records the pose (unless a shake is
 * already running) and sets a strength and a linear decay rate. ApplyOffset must be called from
 * elsewhere; on each call it jitters position and rotation by the current strength, lowers the
 * strength by one frame's decay, and restores the rest pose once the strength reaches zero.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private Vector3 startPos;
    private Quaternion startRot;
    private float intensity;
    private float decay;
    private Vector3 heightBias;

    // Use this for initialization
    void Start()
    {
        intensity = 0.0f;
        decay = 0.0f;
        // Y gets three times the weight of X and Z, so after normalizing, the offset is scaled by
        // about (0.30, 0.90, 0.30) and the shake is mostly vertical.
        heightBias = new Vector3(1, 3, 1);
        heightBias.Normalize();
    }
	
    public void ApplyOffset()
    {
        if ( intensity > 0 )
        {
            Vector3 offset = UnityEngine.Random.insideUnitSphere * intensity;
            offset.Scale( heightBias );
            transform.position =  startPos + offset;
            transform.rotation = new Quaternion(
                startRot.x + UnityEngine.Random.Range( -intensity, intensity ) * 0.1f,
                startRot.y + UnityEngine.Random.Range( -intensity, intensity ) * 0.1f,
                startRot.z + UnityEngine.Random.Range( -intensity, intensity ) * 0.1f, 
                startRot.w + UnityEngine.Random.Range( -intensity, intensity ) * 0.1f);

            // Decay is per second. For example, Shake(1, 0.5) gives a decay of 2, so the shake
            // dies out after about half a second of calls.
            intensity -= decay * Time.deltaTime;
            if ( intensity <= 0 )
            {
                transform.position = startPos;
                transform.rotation = startRot;
            }
        }
    }

    public void Shake( float intensity, float duration )
    {
        // The rest pose is captured only when no shake is active, so a shake that restarts
        // mid-shake does not save an already-offset pose as home.
        if ( this.intensity <= 0 )
        {
            startPos = transform.position;
            startRot = transform.rotation;
        }

        this.intensity = intensity;
        decay = intensity / duration;
    }
}
