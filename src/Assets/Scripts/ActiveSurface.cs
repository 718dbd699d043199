/*
 * A bouncing surface for the soccer ball: each hit shows blinking touch corners, plays a sound,
 * spawns a pooled particle, sets the ball's rebound velocity, gives a reward and swaps in a
 * reaction material. OnUpdate counts the reaction timer down and then restores the regular
 * material, so SetReactMat and SetRegMat work as a pair that subclasses override. The static ball
 * size set in TrickShotComesAlive fixes the minimum rebound speed here and is shared with other
 * types.
 */
using UnityEngine;

public class ActiveSurface : TSGraffitiObject
{
	Material regMaterial;
	public Material reactMaterial;
	float reactAlpha = 0.0f;
	protected string bounceSound = "ActiveBounce";
	public float energyFactor = 1.0f;
	
	public static float m_ballDiameter = 0;
	
	protected override void OnStart()
	{
		base.OnStart();
		// Kept so SetRegMat can put the original material back after a reaction.
		regMaterial = renderer.material;
	}
	
	public override void TrickShotComesAlive()
	{
		base.TrickShotComesAlive();
		
		// extents.x is half the collider's world width, so this value is four times the ball's
		// width despite its name; being static, it is shared by every surface and read by
		// BlackHole.
		m_ballDiameter = TrickShot.Instance.SoccerBall.GetComponent<SphereCollider>().bounds.extents.x * 8.0f;
	}
	
	public override void Reset()
	{
		base.Reset();
		
		reactAlpha = 0.0f;
	}
	
	protected override void OnHitSoccerBall(Collision collisionInfo)
	{
		base.OnHitSoccerBall(collisionInfo);
		
		ShowTouchCorners(collisionInfo.contacts[0].point);
		m_TouchCorners.SetBlinking(m_TouchEffectEndurance);
		
		AudioManager.PlaySFX(bounceSound, 0.5f);
		
		CreateBallCollisionParticle(collisionInfo.transform.position);
		
		ReactToBall(collisionInfo);
		
		BallHitPlayerReward(collisionInfo.contacts[0].point);
	}
	
	protected void CreateBallCollisionParticle(Vector3 pos)
	{
		Spawnable spawnObj = spawnPool.Fetch("CollisionParticle");
		if (spawnObj)
		{
			spawnObj.transform.position = pos;
			spawnObj.gameObject.SetActiveRecursively(true);
		}
	}
	
	protected void ReactToBall(Collision collisionInfo)
	{
		var theBall = collisionInfo.gameObject.GetComponent<TSSoccerBall>();
	
		if(theBall.OverrideCollisionResponse(this.gameObject))
		{
			// With an override, the current speed is kept, pointed along ResponseDir and scaled by
			// 1 + energyFactor, e.g. speed 5 with energyFactor 1 gives 10.
			Vector3 reflVec = theBall.rigidbody.velocity.magnitude * theBall.ResponseDir().normalized * (1.0f + energyFactor);
			
			// Limit minimum velocity
			if (reflVec.sqrMagnitude < 4.0f*m_ballDiameter*m_ballDiameter)
			{
				// Slower rebounds are raised to exactly 2 × m_ballDiameter; a zero vector stays
				// zero because its normalized form is zero.
				reflVec = reflVec.normalized * 2.0f*m_ballDiameter;
			}
			
			theBall.SetBallVelocity(reflVec);

			// Clears the override so the next hit takes the default branch.
			theBall.SetOverrideCollisionResponse(false, this.gameObject);
		}
		else
		{
			Vector3 reflVec = theBall.rigidbody.velocity * (1.0f + energyFactor);			

			// Limit minimum velocity
			if (reflVec.sqrMagnitude < 4.0f*m_ballDiameter*m_ballDiameter)
			{
				reflVec = reflVec.normalized * 2.0f*m_ballDiameter;
			}
			
			// A random twist about the z axis of at most 0.02 degrees, since AngleAxis takes
			// degrees.
			reflVec = Quaternion.AngleAxis(Random.Range (-0.02f, 0.02f), Vector3.back) * reflVec;
			// Adds a fixed push of 2 × m_ballDiameter against the contact normal, on top of the
			// scaled velocity.
			reflVec -= collisionInfo.contacts[0].normal * 2.0f*m_ballDiameter;
			
			theBall.SetBallVelocity(reflVec);
		}
		
		SetReactMat();
	}
	
	protected virtual void SetReactMat()
	{
		if (reactMaterial != null)
		{
			renderer.material = reactMaterial;
			// Seconds the reaction material stays; OnUpdate subtracts frame time from it.
			reactAlpha = 0.2f;
		}
	}
	
	protected virtual void SetRegMat()
	{
		renderer.material = regMaterial;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (reactAlpha > 0.0f)
			reactAlpha -= Time.deltaTime;

		// Once the timer is under 0.01 this runs every frame, so SetRegMat overrides are called
		// repeatedly while idle.
		if (reactMaterial != null && regMaterial != null && reactAlpha < 0.01f)
		{
			SetRegMat();
		}
	}
};
