/*
 * A score popup that stays at the viewport position of a world point for a short hold, then glides
 * toward a pixel destination with sinusoidal easing until its life ends. The constructor shortens
 * the base fade and life times and converts both end points into viewport units. It then positions
 * the pieces at once, and every Update repositions them before the base update runs. Hiding copies
 * the score manager's current points into the displayed total.
 */
using UnityEngine;
using Easing;

public class SSPopUp : BSPopUp
{
	private const float POINTS_ANIM_DELAY_TIME = 0.45f;
	Vector3 m_PointsDest = Vector3.one;
	public SSPopUp( GameBase game, int points, int time, string comment, Vector3 position, Vector3 pointsDest, Color textColor, Color bkgndColor ) : base( game, points, time, comment, position, textColor, bkgndColor )
	{
		FADE_IN_TIME = 0.1f;
		FADE_OUT_TIME = 0.2f;
		LIFE_TIME = 0.8f;
		
		m_Location =  Camera.main.WorldToViewportPoint( position );
		
		m_PointsDest.z = 5f;
		// The destination's y is flipped into bottom-up viewport units to match
		// WorldToViewportPoint, e.g. y=100 on a 1000-pixel-high screen gives 0.9.
		m_PointsDest.x = pointsDest.x / Screen.width;
		m_PointsDest.y = ( Screen.height - pointsDest.y ) / Screen.height;
		
		PositionPieces();
		Update();
	}
	
	override public void Update()
	{
		PositionPieces();
		base.Update();
	}

	public override void GetScreenLocation(out int x, out int y )
	{
		float t = 0;
		
		float duration = Time.time - m_ShowTime;
		if( duration >= LIFE_TIME ) {
			t = 1;
		} else if ( duration > POINTS_ANIM_DELAY_TIME ) {
			// Motion starts only after 0.45 s; with LIFE_TIME 0.8, a duration of 0.625 gives t =
			// 0.5.
			t = (duration - POINTS_ANIM_DELAY_TIME) / (LIFE_TIME - POINTS_ANIM_DELAY_TIME);
		}
		
		t = Sinusoidal.easeInOut( t );
		
		Vector3 point = ( (1-t) * m_Location + ( t * m_PointsDest ) );
		// Flips y back to top-down before turning it into a pixel offset from the screen centre,
		// which is halved on HD.
		point.y = 1-point.y;
		
		float clampedX;
		float clampedY;
		
		if( m_bClampNonSpecialPositioningPopups ) {
			clampedX = Mathf.Clamp(point.x, 0.2f, 0.8f);
			clampedY =  Mathf.Clamp(point.y, 0.1f, 0.8f);
		} else {
			clampedX =  point.x;
			clampedY = point.y;
		}
		
		x=(int)(clampedX*Screen.width)-Screen.width/2;
		y=(int)(clampedY*Screen.height)-Screen.height/2;
		if( UI.instance.isHD ) {
			x /= 2;
			y /= 2;
		}
	}
	
	public override void Hide()
	{
		Clear();
		StreetStyle SS = StreetStyle.Instance;
		SS.m_CurrPoints = SS.scoreManager.GetPoints();
		m_Visible = false;
	}
}
