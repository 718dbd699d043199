/*
 * Camera that tracks the soccer ball each frame: it aims toward the ball with sideways tilt scaled
 * by tiltFactor and moves to the ball's x and y at the main camera's depth, shifted so the four
 * bound locators stay at or beyond the screen edges. Start places it once using the intro-end
 * locator, and does nothing when no object named "Ball" exists. KeepInBound briefly moves the main
 * camera to the candidate position to measure the view there, then puts it back.
 */
using UnityEngine;

public class BallFollowingCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {

		GameObject startingLocator = GameObject.Find("Locator_TrickShotIntroEnd");
		GameObject ball = GameObject.Find ("Ball");
		if( ball == null )
			return;

		// Only z comes from the locator; x and y follow the ball.
		Vector3 pos = startingLocator.transform.position;
		pos.x = ball.transform.position.x;
		pos.y = ball.transform.position.y;
		transform.position = pos;
		Vector3 ballPos = ball.transform.position;

		UpdateRot( ballPos );
		UpdatePos( ballPos );
	}

	public void UpdatePos(Vector3 ballPos)
	{
		Vector3 pos = ballPos;
		// Depth comes from the main camera, so the ball only drives x and y.
		pos.z = Camera.mainCamera.transform.position.z;
		transform.position = KeepInBound(pos);
	}

	public void UpdateRot(Vector3 ballPos)
	{
		Vector3 dirToBall = ballPos - transform.position;
		// tiltFactor shrinks the sideways part against z, e.g. with 0.5 an offset (4,0,10) aims
		// along (2,0,10); forward uses only direction.
		dirToBall.x *= TrickShot.Instance.tiltFactor;
		dirToBall.y *= TrickShot.Instance.tiltFactor;
		if(dirToBall.sqrMagnitude > 9.0f)
			dirToBall = dirToBall.normalized * 3.0f;
		transform.forward = dirToBall;
	}
	
	public Vector3 KeepInBound(Vector3 newPos)
	{
		Vector3 orig = Camera.mainCamera.transform.position;
		Vector3 wantedPos = newPos;
		// The viewport conversions below must run while the main camera sits at the candidate; it
		// is restored before returning.
		Camera.mainCamera.transform.position = newPos;

		Vector3 leftBound = TrickShot.Instance.locatorManager.GetLocator("LeftBound").transform.position;
		Vector3 rightBound = TrickShot.Instance.locatorManager.GetLocator("RightBound").transform.position;
		Vector3 topBound = TrickShot.Instance.locatorManager.GetLocator("TopBound").transform.position;
		Vector3 botBound = TrickShot.Instance.locatorManager.GetLocator("BottomBound").transform.position;
		
		// World width and height of the whole view at the bounds' depth, taken from the right
		// bound's z for all four sides.
		Vector3 boundDis = Camera.mainCamera.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, rightBound.z - newPos.z)) 
			- Camera.mainCamera.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, rightBound.z - newPos.z));
		Vector2 left = Camera.mainCamera.WorldToViewportPoint(leftBound);
		Vector2 right = Camera.mainCamera.WorldToViewportPoint(rightBound);
		Vector2 top = Camera.mainCamera.WorldToViewportPoint(topBound);
		Vector2 bottom = Camera.mainCamera.WorldToViewportPoint(botBound);
		
		// If the left bound shows inside the screen, shift right by that fraction of the view,
		// e.g. left.x 0.1 with width 20 moves +2.
		if(left.x > 0.0f)
			wantedPos.x += boundDis.x * left.x;
		if(right.x < 1.0f)
			wantedPos.x -= boundDis.x * (1.0f - right.x);
		if(top.y < 1.0f)
			wantedPos.y -= boundDis.y * (1.0f - top.y);
		if(bottom.y > 0.0f)
			wantedPos.y += boundDis.y * bottom.y;

		Camera.mainCamera.transform.position = orig;
		return wantedPos;
	}

	// Update is called once per frame
	void Update () {

		// Always follow the ball
		TrickShot tsInstance = TrickShot.Instance;
		if( tsInstance == null || tsInstance.SoccerBall == null)
			return;
		TSSoccerBall tiltBall = tsInstance.SoccerBall;

		Vector3 ballPos = tiltBall.transform.position;
		UpdateRot( ballPos );
		UpdatePos( ballPos );	
	}
}
