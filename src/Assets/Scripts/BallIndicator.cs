/*
 * Marker that circles the tracked soccer ball in the x-y plane at m_radius and m_w radians per
 * second. After SetParameters the trail renderer stays off for 0.1 s so no streak is drawn from
 * the old spot; without a ball the marker does not move.
 */
using UnityEngine;

public class BallIndicator : MonoBehaviour {

	Vector3 m_center = new Vector3();
	float m_w = 1.0f, m_radius = 1.0f;
	TSSoccerBall soccerBall;
	float _delay = -1.0f;
	
	public void SetSoccerBall(TSSoccerBall ball)
	{
		soccerBall = ball;
	}
	
	void OnEnable()
	{
		_delay = -1.0f;
		gameObject.GetComponent< TrailRenderer >().enabled = false;
	}
	
	// Use this for initialization
	public void SetParameters (float circularSpeed, float radius, Vector3 center) {

		m_w = circularSpeed;
		m_radius = radius;

		// Replaced by the ball's position in UpdatePosition whenever a ball is set.
		m_center = center;
		UpdatePosition();
		// Seconds until the trail turns on; -1 means nothing pending.
		_delay = 0.1f;
		gameObject.GetComponent< TrailRenderer >().enabled = false;
	}

	void UpdatePosition() {
		if ( soccerBall ) {
			m_center = soccerBall.transform.position;
			Vector3 newPos = m_center + m_radius * new Vector3(Mathf.Cos(m_w * Time.time), Mathf.Sin(m_w * Time.time), 0.0f);
			transform.position = newPos;
		}
	}

	// Update is called once per frame
	void Update () {
		UpdatePosition();
		if( _delay > 0.0f ) {
			_delay -= Time.deltaTime;
			if( _delay < 0.0f ) {
				_delay = -1.0f;
				gameObject.GetComponent< TrailRenderer >().enabled = true;
			}
		}
	}
}
