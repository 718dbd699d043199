/*
 * Tracks a juggling player's gesture performance and turns it into streaks, points, a tiered
 * progression meter and tier-based timing values for the gesture rings. Gesture objects register
 * here, and outcomes come back through Success, FalseHit, MissedRing, FlubCombo and ReportScore.
 * Those calls update tap and miss streaks and feed updateProgressionForReportedScore, which moves
 * m_progression across the configured thresholds. Crossing a threshold can grant a time bonus,
 * which the next positive ReportScore then spends. Scores, sequence time and cached scene objects
 * are static and shared, and Update draws a scrolling line from the current gesture to the next
 * telegraphed one. OnDestroy clears the statics so the next Instance access builds a fresh
 * manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SSGestureManager : MonoBehaviour
{
	/// <summary>
	/// Tiers are ordered by value, so code compares them with &lt; and &gt;; StreetStyleVariables
	/// arrays such as m_progressionThresholds and m_negativeProgressionValues are indexed by these
	/// values.
	/// </summary>
	public enum ProgressionTier //Note: move this enum's declaration to some central location if we ever decide to increase # of tiers
	{
		DangerOfDroppingBall = 0,
		InitJuggleOnly = 1,
		EasyTrick = 2,
		MediumTrick = 3,
		HardTrickOverflow = 4,
	}
	/// <summary>
	/// updateProgressionForReportedScore sets DropBallForRelaunch, and resetProgression puts the
	/// value back to KeepStatusQuo.
	/// </summary>
	public enum ProgressionInstruction
	{
		KeepStatusQuo = 0,
		DoTrick,
		DropBallForRelaunch
	};
	/// <summary>
	/// Update draws the connecting line only when the earlier gesture started no more than
	/// POST_LINE_TIME seconds ago and the next one starts within PRE_LINE_TIME seconds.
	/// </summary>
	private const float PRE_LINE_TIME = 1.0f;
	private const float POST_LINE_TIME = 1.0f;
	
	public ProgressionInstruction m_nextProgressionInstruction;
	public int m_progression;
	public int m_plusMinusAtCurrentProgressionTier; //+related & -related events compensate each other (alienate each other)
	/// <summary>
	/// Raised by one each time the HardTrickOverflow no-miss bonus is granted, so every later bonus
	/// needs one more clean combo than the one before.
	/// </summary>
	public int m_iHardTrickOverflowTimeBonusNoMissComboThreshold;
	/// <summary>
	/// Counts finished combos without a miss while in HardTrickOverflow; any miss or a fresh entry
	/// into that tier sets it back to zero.
	/// </summary>
	public int m_iHardTrickOverflowNoMissCount;
    private GameObject parentGameObject = null;
#region Internal
	private bool m_WaitFlag = false;
	private int m_TapStreak = 0;
	public int m_BestInputStreak = 0;
	private int m_MissStreak = 0;
	/// <summary>
	/// While above zero, GetTrickConditionFulfillment shows (3 - remaining) / 3, and each positive
	/// score made while juggling lowers it by one.
	/// </summary>
	public int m_JugglePenaltyRemaining = 0;
	
	private bool m_bBallDrop = false;
	private bool m_bAbortSignaled = false;
	
	/// <summary>
	/// Indexed by trick-meter tier minus EasyTrick, so EasyTrick uses slot 0, MediumTrick slot 1
	/// and HardTrickOverflow slot 2; each level-up uses one bonus from its slot.
	/// </summary>
	public int[] m_iTimeBonusesRemainingPerProgressionTier = new int[4];
	
#endregion
#region Interface
	/// <summary>
	/// Sized to hold one entry for each difficulty value from 0 up to Hard.
	/// </summary>
	public bool[] m_bGroundTricksEnabledAtDifficulty = new bool[(int)SSTrack.Difficulty.Hard + 1];
	public SSComboSequence.ComboPosture m_CurrentPosture = SSComboSequence.ComboPosture.Ground;
	public int m_numComboSequencesPerformedAtCurrentPosture = 0;
	/// <summary>
	/// The combo whose start gesture succeeded; Success names it only if its end gesture matches
	/// this reference.
	/// </summary>
	public SSComboSequence.AnimationDetails m_currentComboAnimationDetails = null;
	/// <summary>
	/// Lowest success ratio seen since the combo started; misses and Abort set it to 0, which
	/// blocks the combo name from being shown.
	/// </summary>
	public float m_currentComboLowestGestureSuccessRatio = 1;
#endregion
	
	private static SSGestureManager m_Instance = null;
	private static UnityEngine.Camera m_GestureCam = null;
	
	private List<SSGesturePlayer> m_GestureList = new List<SSGesturePlayer>();
	private List<SSRingGesture> m_RingList = new List<SSRingGesture>();
	private List<string> m_Console = new List<string>();
	
	private static GameBase _game = null;
	
	private static SSAnimationPlayer _aniPlayer = null;
	
	private static FXManager _fx = null;
	
	private static SSCameraBase.Presentation s_Presentation = new SSCameraBase.Presentation();

	/// <summary>
	/// Static and shared: Update adds frame time to it, ClearData zeroes it, and Update compares
	/// gesture start times against it.
	/// </summary>
	public static float m_SequenceTime = 0;
	public static int m_CurrentPoints = 0;
	public static int[] m_PointThresholds = new int[0];
	public static float[] m_RatioThresholds = new float[0];
	
	private static bool m_Editor = false;
	private static bool m_Checked = false;
	
	private static bool m_JuggleEnabled = true;
	
	private static int m_TotalPossibleScore = 0;
	
	private static SSRingAssist _ringMaster = null;
	
	/// <summary>
	/// Maps the progression tier to a difficulty: MediumTrick gives Medium, HardTrickOverflow gives
	/// Hard, and every lower tier gives Easy.
	/// </summary>
	public static SSTrack.Difficulty currentDifficulty
	{
		get
		{
			SSTrack.Difficulty currentDiff = SSTrack.Difficulty.Easy;
			switch( SSGestureManager.Instance.currentProgressionTier )
			{
				case ProgressionTier.MediumTrick:
					currentDiff = SSTrack.Difficulty.Medium;
					break;
				case ProgressionTier.HardTrickOverflow:
					currentDiff = SSTrack.Difficulty.Hard;
					break;
			}
			return currentDiff;
		}
	}
	
	private static int MIN_CONSECUTIVE_TRICKS_AT_NORMAL_POSTURE = 3;
	private static int MAX_CONSECUTIVE_TRICKS_AT_NORMAL_POSTURE = 100000;
	private static int MIN_CONSECUTIVE_TRICKS_AT_TRANSITIONAL_POSTURE = 1;
	private static int MAX_CONSECUTIVE_TRICKS_AT_TRANSITIONAL_POSTURE = 1;
	/// <summary>
	/// Indexed by combo posture: the first two entries use the normal limits (at least 3 tricks in
	/// a row) and the last two use the transitional limits (exactly 1).
	/// </summary>
	public static int[] MIN_CONSECUTIVE_TRICKS_PER_POSTURE = new int[] { MIN_CONSECUTIVE_TRICKS_AT_NORMAL_POSTURE, MIN_CONSECUTIVE_TRICKS_AT_NORMAL_POSTURE, MIN_CONSECUTIVE_TRICKS_AT_TRANSITIONAL_POSTURE, MIN_CONSECUTIVE_TRICKS_AT_TRANSITIONAL_POSTURE };
	public static int[] MAX_CONSECUTIVE_TRICKS_PER_POSTURE = new int[] { MAX_CONSECUTIVE_TRICKS_AT_NORMAL_POSTURE, MAX_CONSECUTIVE_TRICKS_AT_NORMAL_POSTURE, MAX_CONSECUTIVE_TRICKS_AT_TRANSITIONAL_POSTURE, MAX_CONSECUTIVE_TRICKS_AT_TRANSITIONAL_POSTURE };
	
	private static float MIN_SUCCESS_RATIO_FOR_COMBO_NAME_DISPLAY = 0.75f;//if multiple animations are registered in TrickManager SuccessEvent's startAniID and/or endAniID members, then
	//this variable works to prevent an animation from being named to the user unless it was 75% done before the ending gesture.
	//meant to resolve the "kick, then quickly do BACKSLIDE DIE" scenario.
	//kick+backslide = FIRE IDIOT, kick only = TIP DIE, backslide only = BACKSLIDE DIE SPIN.
	//00SideLeftA leads into 00SideRightA.  either standalone gesture just results in a bit of regular juggling for 1 touch and a failed combo
	
	
	private static UnityEngine.Camera _mainCamera = null;
	private static UnityEngine.Camera _gestureCamera = null;
	
	/// <summary>
	/// Assumes four ascending thresholds. Below thresholds[0] the tier is DangerOfDroppingBall, and
	/// at or above thresholds[3] it is HardTrickOverflow. For example, with thresholds {0, 10, 20,
	/// 30}, a progression of 15 gives EasyTrick and -1 gives DangerOfDroppingBall.
	/// </summary>
	public ProgressionTier currentProgressionTier //centralized location for checking current progression tier and adjusting variables that way
	{
		get
		{
			ProgressionTier currentTier = ProgressionTier.DangerOfDroppingBall;
			int[] thresholds = StreetStyleVariables.Instance.m_progressionThresholds;
			if( m_progression >= thresholds[(int)ProgressionTier.DangerOfDroppingBall] )
			{
				if( m_progression < thresholds[(int)ProgressionTier.InitJuggleOnly] )
				{
					currentTier = ProgressionTier.InitJuggleOnly;
				}
				else if( m_progression < thresholds[(int)ProgressionTier.EasyTrick] )
				{
					currentTier = ProgressionTier.EasyTrick;
				}
				else if( m_progression < thresholds[(int)ProgressionTier.MediumTrick] )
				{
					currentTier = ProgressionTier.MediumTrick;
				}
				else
				{
					currentTier = ProgressionTier.HardTrickOverflow;
				}
			}
			return currentTier;
		}
	}

	/// <summary>
	/// Reads the same m_progression value through the same banding as currentProgressionTier, but
	/// against m_trickMeterPointThresholds, so the trick meter can level up at different points
	/// than the gameplay tier.
	/// </summary>
	public ProgressionTier currentTrickMeterTier
	{
		get
		{
			ProgressionTier currentTier = ProgressionTier.DangerOfDroppingBall;
			int[] thresholds = StreetStyleVariables.Instance.m_trickMeterPointThresholds;
			if( m_progression >= thresholds[(int)ProgressionTier.DangerOfDroppingBall] )
			{
				if( m_progression < thresholds[(int)ProgressionTier.InitJuggleOnly] )
				{
					currentTier = ProgressionTier.InitJuggleOnly;
				}
				else if( m_progression < thresholds[(int)ProgressionTier.EasyTrick] )
				{
					currentTier = ProgressionTier.EasyTrick;
				}
				else if( m_progression < thresholds[(int)ProgressionTier.MediumTrick] )
				{
					currentTier = ProgressionTier.MediumTrick;
				}
				else
				{
					currentTier = ProgressionTier.HardTrickOverflow;
				}
			}
			return currentTier;
		}
	}
	
	/// <summary>
	/// Lazily finds the object named "GestureManager", or creates it, and gets or adds this
	/// component on it. The host is stored in parentGameObject so that OnDestroy can remove it as
	/// well.
	/// </summary>
	public static SSGestureManager Instance
	{
		get
		{
			if ( m_Instance == null )
			{
				UnityEngine.GameObject gestureManager = GameObject.Find("GestureManager");
				
				if ( gestureManager != null )
				{
					m_Instance = gestureManager.GetComponent<SSGestureManager>();
				}
				
				if ( gestureManager == null )
				{
					gestureManager = new UnityEngine.GameObject("GestureManager");
				}
				
				if ( m_Instance == null )
				{
					m_Instance = gestureManager.AddComponent<SSGestureManager>();
				}
				
				m_Instance.parentGameObject = gestureManager;
			}
			
			return m_Instance;
		}
	}
		
	/// <summary>
	/// Builds an orthographic overlay camera on first use. Depth 30 and depth-only clearing draw it
	/// over the scene cameras. It is placed near x = -5000, away from the scene. iPad and tablet UI
	/// types use a smaller ortho size and a slight vertical offset.
	/// </summary>
	public static UnityEngine.Camera GestureCam
	{
		get
		{
			if ( m_GestureCam == null )
			{
				UnityEngine.GameObject gestureObject = GameObject.Find("GestureCamera");
				
				if ( gestureObject != null )
				{
					m_GestureCam = gestureObject.GetComponent<UnityEngine.Camera>();
				}
				
				if ( gestureObject == null )
				{
					gestureObject = new UnityEngine.GameObject("GestureCamera");
				}

				if ( m_GestureCam == null )
				{
					m_GestureCam = gestureObject.AddComponent< UnityEngine.Camera >();
					m_GestureCam.isOrthoGraphic = true;
					m_GestureCam.depth = 30.0f;
					m_GestureCam.clearFlags = CameraClearFlags.Depth;

				    if ( GameManager.GetDeviceUIIdentifierWithIPhone4() == GameManager.deviceID.UI_TYPE_IPAD || GameManager.GetDeviceUIIdentifierWithIPhone4() == GameManager.deviceID.UI_TYPE_TABLET)
					{
						m_GestureCam.orthographicSize = 1.5f;
						gestureObject.transform.localPosition = new UnityEngine.Vector3( -4999.0f, -0.38f, -5.0f );
					}
					else
					{
						m_GestureCam.orthographicSize = 2.0f;
						gestureObject.transform.localPosition = new UnityEngine.Vector3( -5000.0f, 0.0f, -5.0f );
					}				
				}
			}
			
			return m_GestureCam;
		}
	}
	
	public static GameBase Game
	{
		get
		{
			if ( _game == null ) {
				_game = UnityEngine.Object.FindObjectOfType(typeof(GameBase)) as GameBase;
			}
			
			return _game;
		}
	}
	
	public static SSAnimationPlayer aniPlayer
	{
		get
		{
			if ( _aniPlayer == null ) {
				_aniPlayer = UnityEngine.Object.FindObjectOfType(typeof(SSAnimationPlayer)) as SSAnimationPlayer;
			}
			
			return _aniPlayer;
		}
	}
	
	public static FXManager fx
	{
		get
		{
			if ( _fx == null ) {
				_fx = UnityEngine.Object.FindObjectOfType(typeof(FXManager)) as FXManager;
			}
			
			return _fx;
		}
	}

	public static float BALL_HIT_TIME { get { return JuggleTimeToStartMove; } }
	/// <summary>
	/// Time between the ring appearing as a hint and the moment the player should start the move,
	/// for the current difficulty.
	/// </summary>
	public static float BALL_HINT_TIME { get { return JuggleTimeToShowHint - BALL_HIT_TIME; } }
	
	public static void EnableJuggle()
	{
		m_JuggleEnabled = true;
	}

	public static void DisableJuggle()
	{
		m_JuggleEnabled = false;
	}

	public bool IsWaitFlagSet()
	{
		return m_WaitFlag;
	}
	
	public void SetWaitFlag(bool bValue = true)
	{
		m_WaitFlag = bValue;
	}
	
	/// <summary>
	/// Besides clearing the streak, this sets the static juggle flag, so IsJuggleEnabled stays
	/// false until EnableJuggle is called.
	/// </summary>
	public void ShutDown()
	{
		ResetTapStreak();
		
		m_JuggleEnabled = false;
		
		ringMaster.ShutDown();
	}
	
	/// <summary>
	/// True only when juggling has not been disabled here and StreetStyle also reports that the
	/// player is juggling.
	/// </summary>
	public static bool IsJuggleEnabled()
	{
		bool bReturn = false;
		
		if ( m_JuggleEnabled )
		{
			bReturn = StreetStyle.Instance.IsJuggling();
		}
		
		return bReturn;
	}
	
	public static void SetPresentation(SSCameraBase.Presentation details)
	{
		s_Presentation = details;
	}
	
	public static SSCameraBase.Presentation GetPresentation()
	{
		return s_Presentation;
	}
	
	public static bool isTrackEditor()
	{
		return false;
	}
	
	public static float EarnedPoints
	{
		get
		{
			return m_CurrentPoints;
		}
	}
	
	public int PossiblePoints
	{
		get
		{
			return m_TotalPossibleScore;
		}
	}

	/// <summary>
	/// Created from the animation player's prefab on first access; returns null while no
	/// SSAnimationPlayer exists in the scene.
	/// </summary>
	public static SSRingAssist ringMaster
	{
		get
		{
			if ( _ringMaster == null && aniPlayer != null ) {
				UnityEngine.GameObject ringMasterObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( aniPlayer.GetRingMasterPrefab() );
				_ringMaster = ringMasterObject.GetComponent<SSRingAssist>();
			}
			
			return _ringMaster;
		}
	}
	
	/// <summary>
	/// Moves the ring assist to the presentation's juggle point in the gesture camera, 5 units
	/// deep. Its x scale is mirrored when the point lies on the right half of the screen; for
	/// example, x = 0.7 gives a negative scale.x and x = 0.3 a positive one.
	/// </summary>
	public static void UpdatePosition()
	{
		UnityEngine.Vector3 position = GetPresentation().m_JugglePosition;
		position.z = 5.0f;
		
		SSRingAssist ringMaster = SSGestureManager.ringMaster;
		
		if ( ringMaster == null ) {
			return;
		}
		
		ringMaster.transform.position = GestureCam.ViewportToWorldPoint( position );
		UnityEngine.Vector3 scale = ringMaster.transform.localScale;
		scale.x = Mathf.Abs(scale.x) * ( position.x < 0.5f ? 1.0f : -1.0f );
		ringMaster.transform.localScale = scale;
	}
	
	/// <summary>
	/// Maps the ball's world position through the main camera's viewport into the gesture camera's
	/// world, so the spawned ring lines up with the ball on screen; nothing spawns when the player
	/// is not juggling.
	/// </summary>
	public static void PreBallHitEvent( UnityEngine.Vector3 pos, float time )
	{
		if ( ( aniPlayer != null ) && ( StreetStyle.Instance.IsJuggling() ) )
		{
			UpdatePosition();
			
			UnityEngine.Vector3 posNow = UnityEngine.Camera.main.WorldToViewportPoint( pos );
			UnityEngine.Vector3 realPos = GestureCam.ViewportToWorldPoint( posNow );
			
			UnityEngine.GameObject ringObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( aniPlayer.GetRingPrefab() );
			SSRingGesture gesture = ringObject.GetComponent<SSRingGesture>();
			gesture.Set( time, realPos );
		}
	}
		
	public int GetTapStreak() { return m_TapStreak; }
	
	/// <summary>
	/// Zeroing the lowest ratio makes sure a combo that is still in flight cannot pass the
	/// name-display check.
	/// </summary>
	public void Abort()
	{
		m_bAbortSignaled = true;
		m_currentComboAnimationDetails = null;
		m_currentComboLowestGestureSuccessRatio = 0;
	}
	/// <summary>
	/// One-shot read: the abort flag is reported once and then cleared.
	/// </summary>
	public bool CheckAndClearAbort()
	{
		bool bReturn = m_bAbortSignaled;
		m_bAbortSignaled = false;
		return bReturn;
	}
	public void OnGestureStart( SSGesturePlayer player )
	{
		if( player.m_startsAnim != null )
		{//a new animation was started & is considered successful --> save it as current
			m_currentComboAnimationDetails = player.m_startsAnim;
			m_currentComboLowestGestureSuccessRatio = 1;//set this to be defensive
		}
	}
	public bool QualifyForComboFail()
	{
		StreetStyleVariables stats = StreetStyleVariables.Instance;
		return m_MissStreak >= stats.m_MissesToFailCombo;
	}
	public bool QualifyForFlub()
	{
		StreetStyleVariables stats = StreetStyleVariables.Instance;
		return m_MissStreak >= stats.m_JuggleMissesToFlub;
	}
	public void DrainMissStreak()
	{
		m_MissStreak=0;
	}
	public void ClearRings()
	{
		ringMaster.ClearCurrentRings();
	}
	/// <summary>
	/// Destroys the registered gesture components, not their GameObjects, and resets the combo
	/// tracking to its defaults.
	/// </summary>
	public void ClearGestures()
	{
		foreach( SSGesturePlayer gesture in m_GestureList )
		{
			if( gesture != null )
			{
				GameObject.Destroy( gesture );
			}
		}
		m_GestureList.Clear();
		
		m_currentComboAnimationDetails = null;
		m_currentComboLowestGestureSuccessRatio = 1;
	}

#region Danger Zone Juggling
	/// <summary>
	/// Like the timing properties below, this clamps the difficulty index into the table's range,
	/// so a table with fewer than three entries reuses its last entry. An empty table leaves the
	/// index at -1, and the lookup then throws.
	/// </summary>
	public static float JuggleTimeToShowHint
	{
		get
		{	
			int tier = (int)currentDifficulty;
			StreetStyleVariables stats =  StreetStyleVariables.Instance;
			if( tier < 0 )
			{
				tier = 0;
			}
			else if( tier >= stats.m_JuggleTimeToShowHint.Length )
			{
				tier = stats.m_JuggleTimeToShowHint.Length - 1;
			}
			return stats.m_JuggleTimeToShowHint[tier];
		}
	}
	public static float JuggleTimeToStartMove
	{
		get
		{	
			int tier = (int)currentDifficulty;
			StreetStyleVariables stats =  StreetStyleVariables.Instance;
			if( tier < 0 )
			{
				tier = 0;
			}
			else if( tier >= stats.m_JuggleTimeToStartMove.Length )
			{
				tier = stats.m_JuggleTimeToStartMove.Length - 1;
			}
			return stats.m_JuggleTimeToStartMove[tier];
		}
	}
	
	public static float JuggleTimeToStartPointCurve
	{
		get
		{	
			int tier = (int)currentDifficulty;
			StreetStyleVariables stats =  StreetStyleVariables.Instance;
			if( tier < 0 )
			{
				tier = 0;
			}
			else if( tier >= stats.m_JuggleTimeToStartPointCurve.Length )
			{
				tier = stats.m_JuggleTimeToStartPointCurve.Length - 1;
			}
			return stats.m_JuggleTimeToStartPointCurve[tier];
		}
	}
	
	public static float JuggleTimeToEndPointCurve
	{
		get
		{	
			int tier = (int)currentDifficulty;
			StreetStyleVariables stats =  StreetStyleVariables.Instance;
			if( tier < 0 )
			{
				tier = 0;
			}
			else if( tier >= stats.m_JuggleTimeToEndPointCurve.Length )
			{
				tier = stats.m_JuggleTimeToEndPointCurve.Length - 1;
			}
			return stats.m_JuggleTimeToEndPointCurve[tier];
		}
	}
	
	public static float JuggleTimeToFalseHit
	{
		get
		{	
			int tier = (int)currentDifficulty;
			StreetStyleVariables stats =  StreetStyleVariables.Instance;
			if( tier < 0 )
			{
				tier = 0;
			}
			else if( tier >= stats.m_JuggleTimeToFalseHit.Length )
			{
				tier = stats.m_JuggleTimeToFalseHit.Length - 1;
			}
			return stats.m_JuggleTimeToFalseHit[tier];
		}
	}
	
	public static int GetThreshold()
	{
		int tier = (int)currentDifficulty;
		StreetStyleVariables stats =  StreetStyleVariables.Instance;
		if( tier < 0 )
		{
			tier = 0;
		}
		else if( tier >= stats.m_Threshold.Length )
		{
			tier = stats.m_Threshold.Length - 1;
		}
		return stats.m_Threshold[tier];
	}
#endregion
	
	/// <summary>
	/// Records a successful gesture and returns its streak bonus. The points are based on the
	/// streak before this hit, so the first hit of a streak earns 0. For example, a bonus of 20
	/// with a streak of 5 gives 100, and a streak of 13 gives 260, capped to 250.
	/// </summary>
	public int Success ( SSGesturePlayer player, float successRatio=1.0f )
	{
#region Danger Zone Juggling
		StreetStyleVariables stats =  StreetStyleVariables.Instance;
#endregion
		
		// Only track the weakest gesture while a combo is in progress.
		if( m_currentComboAnimationDetails != null && successRatio < m_currentComboLowestGestureSuccessRatio )
		{
			m_currentComboLowestGestureSuccessRatio = successRatio;
		}
		if( player.m_endsAnim != null )
		{
			// The combo name is shown only if this gesture ends the same combo that was started
			// and no gesture in it fell below 75% success.
			if( ( player.m_endsAnim == m_currentComboAnimationDetails ) && ( m_currentComboLowestGestureSuccessRatio >= MIN_SUCCESS_RATIO_FOR_COMBO_NAME_DISPLAY ) )
			{
				StreetStyle streetStyle = StreetStyle.Instance;
				UnityEngine.Vector3 scorePosition = UnityEngine.Camera.main.ViewportToWorldPoint( new UnityEngine.Vector3( 0.75f, 0.15f, 5.0f ) );
				string gesture = player.m_endsAnim.Name;
				string translatedGesture = player.m_endsAnim.Name.Translate();
				
				// The popup appears only when the name has a non-empty translation that does not
				// simply contain the untranslated name.
				if( ( translatedGesture != string.Empty ) && ( !translatedGesture.Contains( gesture ) ) )
				{
					streetStyle.ShowMessagePopUp( scorePosition, gesture, true );
				}
				
				if( player.m_endsAnim.Name.ToUpper().Contains("ATW") ) //trick unlock check
				{
					string locationsPerformed = string.Empty;
					if( UnityEngine.PlayerPrefs.HasKey("ATW_Locations_Performed") )
					{
						locationsPerformed = UnityEngine.PlayerPrefs.GetString( "ATW_Locations_Performed" );
					}
					// Levels are stored as " level " entries in PlayerPrefs. The achievement fires
					// once the string reaches three characters per level in StreetStyle.Levels,
					// which is one entry per level when each level prints as a single character.
					if( !locationsPerformed.Contains( streetStyle.m_CurrentLevel.ToString() ) )
					{
						locationsPerformed += ( " " + streetStyle.m_CurrentLevel + " " );
						UnityEngine.PlayerPrefs.SetString( "ATW_Locations_Performed", locationsPerformed );
						if( locationsPerformed.Length >= StreetStyle.Levels.Length * 3 )
						{
							StreetStyle.Instance.Award( StreetStyle.Achievements.WorldTraveler );
						}
					}
				}
			}
			// Any combo-ending gesture closes the current combo, even if its name was not shown.
			m_currentComboAnimationDetails = null;
		}
		
		int points = stats.m_JuggleBonusPerStreak * m_TapStreak;
		if ( points > 250 ) {
			points = 250;
		}
		
		m_TapStreak++;
		
		if ( m_TapStreak > m_BestInputStreak ) {
			m_BestInputStreak = m_TapStreak;
		}
		
		// The achievement checks are nested, so a streak of 15 or more awards both achievements on
		// each success.
		if ( m_TapStreak >= 8 ) {
			StreetStyle.Instance.Award(StreetStyle.Achievements.SkilledStreak);
			
			if ( m_TapStreak >= 15 ) {
				StreetStyle.Instance.Award(StreetStyle.Achievements.MasterStreak);
			}
		}
		
		m_MissStreak = 0;
		
		return points;
	}
	
	public static UnityEngine.Camera MainCamera {
		get {
			if ( _mainCamera == null ) {
				_mainCamera = UnityEngine.Camera.main;
			}
			
			return _mainCamera;
		}
	}
	
	public static UnityEngine.Camera GestureCamera {
		get {
			if ( _gestureCamera == null ) {
				_gestureCamera = GestureCam;
			}
			
			return _gestureCamera;
		}
	}

	public UnityEngine.Vector3 GetScorePosition()
	{
		UnityEngine.Vector3 scorePosition = GetPresentation().m_ScorePosition;
		scorePosition.z = 5.0f;
		
		// Converts through the gesture camera, while ReportScore places its popup with the main
		// camera.
		return GestureCamera.ViewportToWorldPoint( scorePosition );
	}
	
	public UnityEngine.Vector3 GetLastStarPosition()
	{
		return UnityEngine.Vector3.zero;
	}
	
	
	/// <summary>
	/// FalseHit and MissedRing do the same thing: report a failed juggle, break the tap streak, add
	/// a miss, and apply the miss penalty to progression.
	/// </summary>
	public void FalseHit()
	{
		StreetStyle.Instance.OnJuggle(false);
		m_TapStreak=0;
		m_MissStreak=m_MissStreak+1;
		
		updateProgressionForGestureMiss();
	}
	
	public void MissedRing()
	{
		StreetStyle.Instance.OnJuggle(false);
		m_TapStreak=0;
		m_MissStreak=m_MissStreak+1;
		
		updateProgressionForGestureMiss();
	}
	
	/// <summary>
	/// Raises the miss streak to at least m_MissesToFailCombo, so QualifyForComboFail is true
	/// afterward. For example, with a threshold of 3 and a streak of 0, the streak goes to 1 and is
	/// then set to 3.
	/// </summary>
	public void FlubCombo()
	{
		m_TapStreak=0;
		m_MissStreak=m_MissStreak+1;
		
		StreetStyleVariables stats =  StreetStyleVariables.Instance;
		if ( m_MissStreak < stats.m_MissesToFailCombo )
		{
			m_MissStreak = stats.m_MissesToFailCombo;
		}
		updateProgressionForGestureMiss();
		
		StreetStyle.Instance.OnFlub();
	}
	
	public bool CheckAndClearBallDrop()
	{
		bool ret = m_bBallDrop;
		m_bBallDrop = false;
		return ret;
	}
		
	/// <summary>
	/// Fills the trick meter based on the tier below the current one. DangerOfDroppingBall shows 0
	/// and HardTrickOverflow shows 1, and a pending juggle penalty overrides the rest. Within
	/// InitJuggleOnly the meter shows the fraction between thresholds[0] and thresholds[1];
	/// EasyTrick and MediumTrick show full.
	/// </summary>
	public float GetTrickConditionFulfillment()
	{	
		float trickConditionFulfillment = 0.0f;
		
		int tier = (int)currentProgressionTier - 1; //try to devolve down one, in order to determine what meter to display
		if( tier <= -1 )
		{
			trickConditionFulfillment = 0.0f;
		}
		else if( tier >= (int)SSGestureManager.ProgressionTier.MediumTrick )
		{
			trickConditionFulfillment = 1.0f;
		}
		else if ( m_JugglePenaltyRemaining > 0 )
		{
			// For example, a penalty of 1 gives 2/3. A penalty above 3 gives a negative value,
			// which the final clamp turns into 0.
			trickConditionFulfillment = ( 3.0f - m_JugglePenaltyRemaining ) / 3.0f;
		}
		else if( tier == (int)SSGestureManager.ProgressionTier.DangerOfDroppingBall )
		{
			StreetStyleVariables stats =  StreetStyleVariables.Instance;
			float tierBottomLimit = stats.m_progressionThresholds[ tier ];
			float tierTopLimit = stats.m_progressionThresholds[ tier + 1 ];
			trickConditionFulfillment = ( m_progression - tierBottomLimit ) / ( tierTopLimit - tierBottomLimit );
		}
		else
		{
			trickConditionFulfillment = 1.0f;
		}
		
		return Mathf.Clamp01( trickConditionFulfillment );
	}
	
	public void ResetTapStreak()
	{
		m_TapStreak = 0;
	}
	
	public void GrantTimeBonus()
	{
		m_TimeBonusNextPoints = true;
	}
	
	private bool m_TimeBonusNextPoints;
	
	/// <summary>
	/// Progression is updated before the totals. The pending time bonus is used by the first
	/// positive score while a Game exists. The color target is score / worth × 1.3, so 80 of 100
	/// gives 1.04, which is clamped to 1.
	/// </summary>
	public void ReportScore( int score, int gestureWorth, UnityEngine.Vector3 point, bool bPerfect=false)
	{
		updateProgressionForReportedScore( score );
		
		m_CurrentPoints += score;
		m_TotalPossibleScore += gestureWorth;
		
		if ( score > 0  && Game != null )
		{
			StreetStyleVariables stats = StreetStyleVariables.Instance;
			
			UnityEngine.Vector3 scorePosition = GetPresentation().m_ScorePosition;
			scorePosition.z = 5.0f;
			UnityEngine.Vector3 v = UnityEngine.Camera.main.ViewportToWorldPoint( scorePosition );
			
			int bonus = 0;
			if ( m_TimeBonusNextPoints ) {
				bonus = stats.m_TimeBonus;
				m_TimeBonusNextPoints = false;
			}
			
			Game.ShowPointPopUp( score, v, ( bPerfect ? "Perfect" : null ), bonus );
			
			SpawnRings(point);
		}
		
		SSColorManager.Instance.Towards(Mathf.Clamp01(((float)score / (float)gestureWorth) * 1.3f));
	}
	
	/// <summary>
	/// Missing or empty thresholds count as a failure; otherwise the first threshold is the pass
	/// mark.
	/// </summary>
	public static bool HasFailed()
	{
		if ( null == m_PointThresholds ||
			 0 >= m_PointThresholds.Length ) {
			return true;
		}		
		
		if ( m_CurrentPoints < m_PointThresholds[0] ) {
			Instance.ReportConsole("Failed with " + m_CurrentPoints + " points -- needed " + m_PointThresholds[0]);
			return true;
		}
		
		return false;
	}

	public static bool GotBonus()
	{
		// Reaching the second threshold counts as a bonus, so this needs at least two thresholds.
		return m_CurrentPoints >= m_PointThresholds[1];
	}
	
	/// <summary>
	/// Each ratio is its threshold divided by the last threshold. For example, {100, 200, 400}
	/// gives {0.25, 0.5, 1.0}.
	/// </summary>
	public static void RestartSequence( int[] pointThresholds )
	{
		ClearData();
		
		m_PointThresholds = pointThresholds;
		
		if ( null != m_PointThresholds ) {
			m_RatioThresholds = new float[m_PointThresholds.Length];
			
			for ( int i = 0; i < m_PointThresholds.Length; ++i ) {
				m_RatioThresholds[i] = m_PointThresholds[i] / ( float )m_PointThresholds[m_PointThresholds.Length - 1];
			}
		}
		else {
			m_RatioThresholds = new float[0];
		}
	}
	
	private UnityEngine.GameObject SpawnRings( UnityEngine.Vector3 start )
	{
		return null;
	}

	public static void ClearData()
	{
		m_SequenceTime = 0;
		m_CurrentPoints = 0;
		m_TotalPossibleScore = 0;
	}

	public void RemoveNull( List<SSGesturePlayer> array )
	{
		// The index moves forward only when nothing was removed, so back-to-back nulls are all
		// caught. Destroyed Unity objects also compare equal to null and are pruned here.
		for ( int i = 0; i < array.Count; ) {
			if ( array[i] == null ) {
				array.RemoveAt(i);
			}
			else {
				++i;
			}
		}
	}
	
	public void RemoveNull( List<SSRingGesture> array )
	{
		for ( int i = 0; i < array.Count; ) {
			if ( array[i] == null ) {
				array.RemoveAt(i);
			}
			else {
				++i;
			}
		}
	}
	
	public void Register( SSGesturePlayer gesture )
	{
		// Rings are kept in their own list without a duplicate check. Other gestures are added
		// only once, and the list is then pruned of destroyed entries.
		if ( gesture as SSRingGesture != null ) {
			SSRingGesture ring = gesture as SSRingGesture;
			RemoveNull(m_RingList);
			m_RingList.Add(ring);
		}
		else {
			if ( !m_GestureList.Contains( gesture ) ) {
				m_GestureList.Add( gesture );
				RemoveNull( m_GestureList );
			}
		}
	}
	
	public List<SSRingGesture> GetRingList() {
		return m_RingList;
	}
	
	public void ReportConsole( string line )
	{
	}
	
	//Line strechting from circle to next circle
	private UnityEngine.LineRenderer m_Line;
	
	/// <summary>
	/// Relies on m_GestureList being ordered by start time, because the loop stops at the first
	/// following gesture that starts too far ahead. At most one connecting line is drawn each
	/// frame.
	/// </summary>
	private void Update()
	{
		m_SequenceTime += UnityEngine.Time.deltaTime;
		
		bool bFoundTelegraphWithinInterval = false;
		
		int count = m_GestureList.Count;
		for ( int i = 0; i < count - 1; ++i ) {
			if ( m_GestureList[i].GetStartTime() < m_SequenceTime - POST_LINE_TIME ) {
				continue;
				//ignore: this gesture has finished --> try with next gesture
			}
			if ( !m_GestureList[i+1].ShouldBeTelegraphed() ) {
				continue;
				
				//ignore: this gesture doesn't show line/telegraph --> try with next gesture
			}
			if ( m_GestureList[i+1].GetStartTime() > m_SequenceTime + PRE_LINE_TIME ) {
				break;
				//ignore: gesture too far in future to worry -- break out of attempts
			}
			
			//If we get into this group of lines, then we found one to show and don't have to do anything else after this loop
			bFoundTelegraphWithinInterval = true;
			
			// The -0.1 z offset puts the line slightly in front of the gestures; the two lines
			// after trimming leave 10% of the gap uncovered at each end.
			UnityEngine.Vector3 start = m_GestureList[i].GetEndPosition() + new UnityEngine.Vector3( 0.0f, 0.0f, -0.1f );
			UnityEngine.Vector3 end = m_GestureList[i+1].GetStartPosition() + new UnityEngine.Vector3( 0.0f, 0.0f, -0.1f );
			
			UnityEngine.Vector3 diff = end - start;
			
			end = start + diff * 0.9f;
			start += diff * 0.1f;
			
			if ( m_Line == null ) {
				UnityEngine.GameObject temp = GameObjectExtensions.Instantiate( SSAnimationPlayer.Instance.GetCore().m_LinePrefab );
				temp.transform.parent = transform;
				m_Line = temp.GetComponent< UnityEngine.LineRenderer >();
			}
			
			m_Line.SetPosition( 0, start );
			m_Line.SetPosition( 1, end );
			
			// This changes the shared material, so the texture scroll affects every renderer that
			// uses it.
			UnityEngine.Vector2 uv = m_Line.sharedMaterial.mainTextureOffset;
			uv.x -= UnityEngine.Time.deltaTime;
			m_Line.sharedMaterial.mainTextureOffset = uv;
			break; //break out of attempt loop
		}
		
		// With nothing to connect, the line is parked at x = -10000, far from the gesture camera
		// near x = -5000, instead of being destroyed.
		if ( (!bFoundTelegraphWithinInterval) && ( m_Line != null ) ) {
			m_Line.SetPosition( 0, new UnityEngine.Vector3( -10000.0f, 0.0f, 0.0f ) );
			m_Line.SetPosition( 1, new UnityEngine.Vector3( -10000.0f, 0.0f, 0.0f ) );
		}
	}
	
	public class SparkleMagnet {
		public GameObject obj;
		public float timeToConnect;
		
		public SparkleMagnet( GameObject g, float t ) {
			obj = g;
			timeToConnect = t;
		}
	}
	
	private static System.Collections.Generic.List< SparkleMagnet > sparkleMagnets = new List<SparkleMagnet>();
	
	public static void RegisterSparkleMagnet( GameObject obj, float time )
	{
		//NOTE: Nothing is connected to this anymore so could be factored out
	}
	
	/// <summary>
	/// Removes only the first entry that matches the object.
	/// </summary>
	public static void UnregisterSparkleMagnet( GameObject obj )
	{
		for ( int i = 0; i < sparkleMagnets.Count; ++i ) {
			if ( sparkleMagnets[i].obj == obj ) {
				sparkleMagnets.RemoveAt( i );
				break;
			}
		}
	}
	
	public static SparkleMagnet GetCurrentSparkleMagnet()
	{
		if ( sparkleMagnets.Count > 0 ) {
			return sparkleMagnets[0];
		}
		
		return null;
	}
	
	public static void ClearSparkleMagnets()
	{
		sparkleMagnets.Clear();
	}
	
	/// <summary>
	/// A miss is treated as a zero score, and zeroing the combo ratio also stops the current combo
	/// from being named.
	/// </summary>
	public void updateProgressionForGestureMiss()
	{
		updateProgressionForReportedScore( 0 );
		m_currentComboLowestGestureSuccessRatio = 0;
	}
	
	/// <summary>
	/// Reads both tiers before and after the change so it can detect tier crossings. A non-positive
	/// score is replaced by the miss value for the original tier. A negative result is floored to
	/// -1. Tier-specific rules then decide on dropping the ball, pushing progression back out of
	/// HardTrickOverflow, and granting time bonuses.
	/// </summary>
	public void updateProgressionForReportedScore( int score ) //score = gesture success value or 0 for failed gesture
	{
		SSGestureManager.ProgressionTier originalTier = currentProgressionTier;
		SSGestureManager.ProgressionTier originalTrickMeterTier = currentTrickMeterTier;
		
		StreetStyleVariables stats =  StreetStyleVariables.Instance;
		
		//modify accumulators + handle incentive to do trick
		if( score > 0 )
		{
			m_plusMinusAtCurrentProgressionTier++;
			
			// Positive scores earned while juggling is off do not reduce the juggle penalty.
			if( IsJuggleEnabled() && m_JugglePenaltyRemaining > 0 )
			{
				m_JugglePenaltyRemaining--;
			}
		}
		else
		{
			m_plusMinusAtCurrentProgressionTier--;
			score = stats.m_negativeProgressionValues[ (int)originalTier ];
			
			m_iHardTrickOverflowNoMissCount = 0;
		}
		
		m_progression += score;
		if( m_progression < 0 ) //watch floor, prevent listing a negative progression point value
		{
			m_progression = -1;
		}
		
		SSGestureManager.ProgressionTier newTier = currentProgressionTier;
		SSGestureManager.ProgressionTier newTrickMeterTier = currentTrickMeterTier;
		
		if( newTier != originalTier )
		{
			// The plus/minus balance counts only events within a single tier.
			m_plusMinusAtCurrentProgressionTier = 0;
		}
		
		if( newTier == SSGestureManager.ProgressionTier.DangerOfDroppingBall ) //low point juggle meter
		{
			if( m_plusMinusAtCurrentProgressionTier <= stats.m_EmptyProgressMeterDropBallMissThreshold )
			{
				m_nextProgressionInstruction = ProgressionInstruction.DropBallForRelaunch;
			}
		}
		else if( newTier == SSGestureManager.ProgressionTier.HardTrickOverflow ) //super high point juggle meter where we control gesture and juggle penalties ourselves
		{
			// In HardTrickOverflow, successes never build credit, so only consecutive net misses
			// can reach the end threshold.
			if( m_plusMinusAtCurrentProgressionTier > 0 )
			{
				m_plusMinusAtCurrentProgressionTier = 0;
			}
			else if( m_plusMinusAtCurrentProgressionTier <= stats.m_HardTrickOverflowEndMissThreshold )
			{
				// Progression is set from the HardTrickOverflow floor plus that tier's miss value.
				// newTier is not recomputed afterward, so the rest of this call still treats the
				// tier as HardTrickOverflow.
				m_progression = stats.m_progressionThresholds[ 3 ] + stats.m_negativeProgressionValues[ 3 ];
				m_plusMinusAtCurrentProgressionTier = 0;
			}
		}
		
		
		
		if( originalTier == newTier )
		{
			if( newTier == SSGestureManager.ProgressionTier.HardTrickOverflow && score > 0 )
			{
				if( StreetStyle.Instance.isFinishedComboSequenceLastGesture() )
				{
					++m_iHardTrickOverflowNoMissCount;
					// For example, with a threshold of 2, two finished combos without a miss grant
					// a bonus, and the next bonus then needs three.
					if( m_iHardTrickOverflowNoMissCount >= m_iHardTrickOverflowTimeBonusNoMissComboThreshold )
					{
						m_iHardTrickOverflowNoMissCount = 0;
						++m_iHardTrickOverflowTimeBonusNoMissComboThreshold;
						GrantTimeBonus();
					}
				}
			}
		}
		else if( newTier > originalTier && newTier == SSGestureManager.ProgressionTier.HardTrickOverflow )
		{
			m_iHardTrickOverflowNoMissCount = 0;
		}
		
		// A single call can jump more than one trick-meter tier, but only the new tier gets the
		// effects and the time bonus. The level-up sound plays only when rising into
		// HardTrickOverflow.
		if( newTrickMeterTier > originalTrickMeterTier && newTrickMeterTier >= SSGestureManager.ProgressionTier.EasyTrick )
		{
			StartCoroutine( UIStreetStyleHUD.Instance.RunThresholdFX( newTrickMeterTier ) );
			if( (int)newTrickMeterTier > (int)SSGestureManager.ProgressionTier.MediumTrick )
			{
				SSTrack.Difficulty soundEffect = ( newTrickMeterTier == SSGestureManager.ProgressionTier.HardTrickOverflow ) ? SSTrack.Difficulty.Hard : SSTrack.Difficulty.Medium;
				StreetStyle.ssound.Play( "LevelUpTo" + soundEffect.ToString(), 1f, 1f );
			}
			int timeBonusTierIndex = ( (int)newTrickMeterTier - (int)SSGestureManager.ProgressionTier.EasyTrick );
			if( m_iTimeBonusesRemainingPerProgressionTier[ timeBonusTierIndex ] > 0 ) //Grant one time bonus per level up
			{
				GrantTimeBonus();
				m_iTimeBonusesRemainingPerProgressionTier[ timeBonusTierIndex ] -= 1;
			}
		}
	}
	
	/// <summary>
	/// Time-bonus counts and the HardTrickOverflow no-miss counters are left as they are.
	/// </summary>
	public void resetProgression()
	{
		m_nextProgressionInstruction = ProgressionInstruction.KeepStatusQuo; //re-initialize to defaults to perform new combos
		m_progression = 0;
		m_plusMinusAtCurrentProgressionTier = 0;
		m_JugglePenaltyRemaining = 0;
	}
	
	/// <summary>
	/// Destroys the host object and the registered gesture and ring components. It then nulls the
	/// static caches so the next Instance, GestureCam or other lazy getter looks them up or builds
	/// them again.
	/// </summary>
	protected void OnDestroy() {
		
		m_iTimeBonusesRemainingPerProgressionTier = null;
		
		if ( parentGameObject != null ) {
			GameObject.Destroy( parentGameObject );
		}
		
		m_Instance = null;
		m_GestureCam = null;
		_game = null;
		_aniPlayer = null;
		_fx = null;
		s_Presentation = null;
		
		m_PointThresholds = null;
		m_RatioThresholds = null;
		
		if ( m_GestureList != null ) {
			for ( int i = m_GestureList.Count - 1; i >= 0; --i ) {

				if ( m_GestureList[i] != null ) {
					GameObject.Destroy( m_GestureList[i] );
				}
				
				m_GestureList[i] = null;
			}   
		}
		
		m_GestureList = null;
		
		if ( m_RingList != null ) {
			for ( int i = m_RingList.Count - 1; i >= 0; --i ) {

				if ( m_RingList[i] != null ) {
					GameObject.Destroy( m_RingList[i] );
				}
				
				m_RingList[i] = null;
			}   
		}
		
		m_RingList = null;
		
		m_Console.Clear();
		m_Console = null;
		
		if( _ringMaster != null )
		{
			GameObject.Destroy( _ringMaster );
			_ringMaster = null;
		}
		
		m_currentComboAnimationDetails = null;
		
		_mainCamera = null;
		_gestureCamera = null;
		
		
		if( m_Line != null )
		{
			GameObject.Destroy( m_Line );
			m_Line = null;
		}
		
		ClearSparkleMagnets();
	}
}
