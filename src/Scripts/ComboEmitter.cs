/*
 * Moves a particle emitter each frame to follow the current sparkle target from SSGestureManager.
 * When the target changes, it eases across from where it was. When there is no target, it wobbles
 * around a resting point, and that point is pulled toward the pointer while the mouse button is
 * held. Emission starts at zero and is forced to zero while StreetStyleState is inactive. While
 * active, emission is set back to the rate read in Start, but only when a StreetStyle instance
 * exists.
 */
using UnityEngine;

// this class governs how the gesture animator emitter behaves, wiggling around for visual pizazz
public class ComboEmitter : MonoBehaviour
{
    ParticleSystem particles;
    SSGestureManager.SparkleMagnet lastGesture;
    Vector3 lastGestureEnd;
    float waitTime;
    Vector3 waitPos;
    float baseEmitRate;
    float transferTime;
	/// <summary>
	/// A negative value means no transfer is running. Values from 0 up to transferTime track an
	/// eased move toward a new target.
	/// </summary>
	float transferProgress = -1.0f;

	void Start()
	{
		particles = particleSystem;
		baseEmitRate = particles.emissionRate;
		particles.emissionRate = 0;
	}
	
	void Update()
	{
		if (!StreetStyleState.IsStateActive()) {
			particles.emissionRate = 0;
			return;
		}
		
		SSGestureManager.SparkleMagnet sparkle = SSGestureManager.GetCurrentSparkleMagnet();	
		if ( sparkle != null )
		{
			// Marks the wobble clock as unset, so the next frame without a target records a fresh
			// start time and center.
			waitTime = -1;
			// A new target, or a previous one whose object is gone, restarts the transfer from the
			// emitter's current position, lasting the target's timeToConnect.
			if(lastGesture==null || lastGesture.obj==null || sparkle.obj!=lastGesture.obj)
			{
				lastGesture = sparkle;
				lastGestureEnd = transform.position;
				transferProgress = 0;
				transferTime = sparkle.timeToConnect;
			}
			
			// Progress counts up until it passes transferTime and then flips to -1, so later
			// frames place the emitter directly on the target.
			if(transferProgress>=0)
			{
				if(transferProgress<transferTime)
					transferProgress += Time.deltaTime;
				else
					transferProgress = -1;
					
			}
			
			
			if(sparkle!=null && sparkle.obj!=null)
			{
				Vector3 newPos = (sparkle.obj.transform.position + Vector3.forward*.5f);
				if(transferProgress>0)
				{
					// Lerps from the position held when the target changed to a point half a unit
					// along +Z from the target, using eased progress
					// transferProgress/transferTime.
					transform.position = Easing.Cubic.easeInOut(transferProgress/transferTime) * (newPos-lastGestureEnd) + lastGestureEnd;
				}
				else
					transform.position = newPos;
			}
			if(StreetStyle.Instance!=null)
			particles.emissionRate = baseEmitRate;
		}
		else
		{
			if (waitTime < 0)
			{
				waitTime = Time.time;
				waitPos = transform.position;
			}
			
			if ( Input.GetMouseButton(0) )
			{
				Vector3 pos = SSGestureManager.GestureCam.ScreenToWorldPoint( Input.mousePosition );
				pos.z = waitPos.z;
				// Each frame the button is held, the rest point moves 13% of the remaining gap
				// toward the pointer, keeping its own depth.
				waitPos = waitPos + 0.13f * (pos - waitPos);
			}
			
            if(StreetStyle.Instance!=null) 
            particles.emissionRate = baseEmitRate;
			transform.position = wigglyPos(waitPos, Time.time - waitTime);
		}
	}
	
	
	private Vector3 wigglyPos(Vector3 center, float t)
	{
		// The mixed sine and cosine vector is normalized, so the emitter sits 0.3 units from
		// center while only its direction wanders.
		return center + 0.3f*(new Vector3(0.70f*Mathf.Sin( t*7.0f ) + 0.3f * Mathf.Cos( t*4.4f ), 0.37f*Mathf.Sin( t*8.0f ) + 0.63f*Mathf.Cos( t+6.1f ), 0).normalized);
	}
	
    protected void OnDestroy()
    {
		particles = null;
		lastGesture = null;
	}
}
