using UnityEngine;
using System.Collections;

public class BallSplitterAtom : TSGraffitiObject {

	public bool destroyOnReset = false;
	
	public GameObject m_BallPrefab;
	
	GameObject m_Moon1 = null;
	GameObject m_Moon2 = null;

	TSSoccerBall soccerBall = null;

	bool m_dead = false;

	float m_AbsorbTime = 2.5f;
	float _AbsorbStartTime = -1.0f;

	protected override void OnStart()
	{
		base.OnStart();
		m_Moon1 = gameObject.FindChildByName("moon1");
		m_Moon2 = gameObject.FindChildByName("moon2");
	}

	public override void Reset()
	{
		if (destroyOnReset)
		{
#if !UNITY_FLASH
			Object.DestroyObject(gameObject);
#else
			gameObject.SetActiveRecursively(false);
#endif
		}
		
		base.Reset();
		m_dead = false;
		_AbsorbStartTime = -1.0f;
		soccerBall = null;
	}

	protected override void OnSoccerBallTriggerEnter(Collider collider)
	{
		base.OnSoccerBallTriggerEnter(collider);

		if(_AbsorbStartTime > 0 || m_dead) return;

		soccerBall = collider.gameObject.GetComponent<TSSoccerBall>();
		Vector3 afterPos = transform.position;
		afterPos.z = soccerBall.transform.position.z;
		StartCoroutine(SuckBall(soccerBall.gameObject, afterPos, m_AbsorbTime));
		_AbsorbStartTime = Time.time;

		ShowTouchCorners(transform.position);
		if(m_TouchCorners)
			m_TouchCorners.SetBlinking(m_AbsorbTime);
	}

	protected override void OnGraffitiTouched()
	{
		if( _AbsorbStartTime > 0 ) {
			m_dead = true;
			_AbsorbStartTime = -1.0f;
			AudioManager.PlaySFX("Splitter", 0.6f);
			ShootTheBall();
			TrickShot.Instance.CreateParticle("GBParticle", transform.position);
		
			gameObject.SetActiveRecursively(false);
			TrickShot.Instance.HandleAchievementConditionsMet(TrickShot.Achievements.ActivateSplitter);
			HideTouchCorners();
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if( _AbsorbStartTime > 0 ) {
			if (Time.time - _AbsorbStartTime > m_AbsorbTime) {
				AudioManager.PlaySFX("Gulp", 0.6f);
				_AbsorbStartTime = -1.0f;
				HideTouchCorners();

				if(soccerBall.IsMainBall())
				{
					TrickShot.Instance.StartFromLastLocation(true);
					soccerBall.Dissappear();
					TrickShot.Instance.OnBallFail(soccerBall, System.EventArgs.Empty);
				}
				else
				{
					soccerBall.Die();
				}
			}
		}

		float w = 3.14f;
		float radius = 1.5f;
		Vector3 center = transform.position;
		Vector3 newPos = center + radius * new Vector3(Mathf.Cos(w * Time.time), Mathf.Sin(w * Time.time), 0.0f);
		m_Moon1.transform.position = newPos;
		radius = 1.0f;
		newPos = center + radius * new Vector3(Mathf.Cos(-w * Time.time), Mathf.Sin(-w * Time.time), 0.0f);
		m_Moon2.transform.position = newPos;
	}

	void ShootTheBall() {
		
		float radian = Random.Range(0.0f, 2.0f * 3.14f);
		soccerBall.Fire(new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0.0f) * TrickShot.Instance.SoccerBall.MaxVelocity);
		
		for ( int i = 0; i < 2; ++i ) {
			
			Vector3 newBallPos = transform.position - new Vector3(1,1,0) + new Vector3(2,2,0)*i;
			newBallPos.z = TrickShot.Instance.SoccerBall.transform.position.z;
			TSSoccerBall nb = TrickShot.Instance.SpawnSoccerBall(newBallPos);
			if( nb ) {
				nb.transform.localScale *= 0.8f;
				nb.LifeTime = Random.Range(8f,13f);
				radian = Random.Range(0.0f, 2.0f * 3.14f);
				nb.Fire(new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0.0f) * TrickShot.Instance.SoccerBall.MaxVelocity);
			}
		}
	}

	IEnumerator SuckBall(GameObject ball, Vector3 newPos, float time) {
		Vector3 oldPos = ball.transform.position;
		float count = 0.0f;
		float inc = Time.fixedDeltaTime / time;
		while( count < 1.0f && _AbsorbStartTime > 0 ) {
			ball.transform.position = Vector3.Slerp(oldPos, newPos, count);
			count += inc;
			yield return new WaitForFixedUpdate();
		}
		if( m_AbsorbTime > 0 ) {
			ball.transform.position = newPos;
			ball.GetComponent<TSSoccerBall>().SetHoldingBall(true);
		}
	}
}
