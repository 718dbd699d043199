/*
 * Holds the street style tuning values as a ScriptableObject. They cover bronze, silver and gold
 * point thresholds, juggle timings, penalties and bonuses, star sizes and timing, progression
 * steps, and a table of track difficulties. Instance does not load an asset itself. Instead it
 * finds a StreetStyle object in the scene, takes its m_SSTweak and caches that once found.
 */
using UnityEngine;

public class StreetStyleVariables : ScriptableObject
{
	public	enum	ThresholdType
	{
		Count,
		CountWithStreak,
		Point
	};
	
	private static	StreetStyleVariables	_instance					= null;

	public	static	StreetStyleVariables	Instance
	{
		get
		{
			// While no StreetStyle object exists, or its m_SSTweak is null, this returns null and
			// scans the scene again on the next access.
			if ( _instance == null )
			{
				StreetStyle	streetStyle	= FindObjectOfType( typeof( StreetStyle ) ) as StreetStyle;
				if ( streetStyle != null )
				{
					_instance			= streetStyle.m_SSTweak;
				}
			}
			
			return _instance;
		}
	}

	// SCORING
	public	int[]					m_BronzePointThresholds		= new int[]{ 5000, 5000, 5000, 5000, 5000 };
	/// <summary>
	/// Silver and gold mirror bronze with five entries each, so index i across the three arrays
	/// gives a rising ladder, e.g. 5000, 10000, 15000.
	/// </summary>
	public	int[]					m_SilverPointThresholds		= new int[]{ 10000, 10000, 10000, 10000, 10000 };
	public	int[]					m_GoldPointThresholds		= new int[]{ 15000, 15000, 15000, 15000, 15000 };

	/// <summary>
	/// Dividing by 255 maps byte-style channel values into Unity's 0 to 1 range, so 219 becomes
	/// about 0.86; alpha defaults to 1.
	/// </summary>
	public	Color					m_BackgroundColor			= new	Color( 219f / 255f, 242f / 255f, 0f / 255f );

	public int 						m_JugglePenalty				= 0;
	public int						m_JugglePrematurePenalty	= 0;

	/// <summary>
	/// These three-entry timing arrays shrink from first entry to last, e.g. the hint time goes
	/// 1.4, 1.15, 1.0, so later entries leave less time.
	/// </summary>
	public	float[]					m_JuggleTimeToShowHint		= new float[]{ 1.4f, 1.15f, 1.0f };
	public	float[]					m_JuggleTimeToStartMove		= new float[]{ 1.0f, 0.85f, 0.7f };
	
	public	float[]					m_JuggleTimeToStartPointCurve		= new float[]{ 0.4f, 0.33f, 0.28f };
	public	float[]					m_JuggleTimeToEndPointCurve			= new float[]{ 0.1f, 0.08f, 0.07f };

	public	float[]					m_JuggleTimeToFalseHit		= new float[]{ 0.6f, 0.5f, 0.4f };

	public	AnimationCurve 			m_CameraTween				= null;
	public	AnimationCurve 			m_JugglePointCurve			= new AnimationCurve();
	
	/// <summary>
	/// Across the same three positions animation speed rises, 0.7 to 1.0, while the time windows
	/// above shrink.
	/// </summary>
	public	float[]					m_JuggleAnimationSpeed		= new float[]{ 0.7f, 0.85f, 1.0f };
	
	public	int						m_JuggleTransfer			= 2;

	/// <summary>
	/// Five odds: zero for the first two entries, then 0.02, 0.1 and 0.2.
	/// </summary>
	public	float[]					m_TimeStarOdds				= new float[]{ 0.0f, 0.0f, 0.02f, 0.1f, 0.2f };
	public	int						m_TimeBonus					= 5;

	public	float					m_BonusStarSize				= 0.5f;
	public	float					m_HiddenBonusStarAlpha		= 0.3f;

	public	float					m_BonusStarTimeout			= 5f;

	public	float					m_BlendTime					= 0.03f;

	public	int						m_JugglePoints				= 100;
	public	int						m_JuggleBonusPerStreak		= 100;

	// TIGHT SPOT
	public	int						m_JuggleMissesToFlub		= 1;
	
	// COMBO
	public	int						m_MissesToFailCombo			= 2;
	public	int						m_FlourishThreshold			= 2;

	public	int[]					m_Threshold					= { 3, 4, 5 };

	// FALSE HIT
	public	SSAnimation.BodyLocation[]	m_AllowedJuggleLocations	= new SSAnimation.BodyLocation[1];
	
	// TRANSITION
	public	string[]				m_TransitionAnimations		= new string[0];
	
	// STAR TIMING
	public	float[]					m_StarDistance				= { 0.125f };
	public	float[]					m_StarArc					= { 1.0f };
	public	float					m_HiddenStarSize			= 0.2f;
	public	float					m_HiddenStarAlpha			= 0.3f;
	
	public	float					m_TransitionSideDisplacement	= 0.3f;
	
	public	float					m_BulletTimeLength			= 0.7f;
	public	float					m_BulletTimeRate			= 0.05f;
	
	public	float					m_FlubToLaunchTime			= 1.7f;

	public	int						m_EmptyProgressMeterDropBallMissThreshold	= -3;

	public	int						m_HardTrickOverflowEndMissThreshold			= -3;

	/// <summary>
	/// Four ascending thresholds; e.g. a value of 3000 is at or above the third entry, 2500, but
	/// below the fourth, 4500.
	/// </summary>
	public	int[]					m_progressionThresholds	= new	int[]
	{
		0,
		1000,
		2500,
		4500
	};

	/// <summary>
	/// Five entries, one more than the progression thresholds, starting and ending at 0.
	/// </summary>
	public	int[]					m_negativeProgressionValues	= new	int[]
	{
		0,
		-100,
		-200,
		-300,
		0
	};
	
	/// <summary>
	/// After zero, each step doubles: 5000, 10000, 20000.
	/// </summary>
	public	int[]					m_trickMeterPointThresholds	= new	int[]
	{
		0,
		5000,
		10000,
		20000
	};
	
	/// <summary>
	/// Five rows of three difficulties, indexed [row, column]. Each row ascends, and rows grow
	/// harder downward, e.g. row 0 runs VeryEasy to Medium and row 4 runs Medium to VeryHard, so
	/// [3,2] is VeryHard.
	/// </summary>
	public	SSTrack.Difficulty[,]	m_LocationDifficultyAssignments	= new SSTrack.Difficulty[,]
	{
		{ SSTrack.Difficulty.VeryEasy, SSTrack.Difficulty.Easy, SSTrack.Difficulty.Medium	},
		{ SSTrack.Difficulty.VeryEasy, SSTrack.Difficulty.Medium, SSTrack.Difficulty.Hard	},
		{ SSTrack.Difficulty.Easy, SSTrack.Difficulty.Medium, SSTrack.Difficulty.Hard		},
		{ SSTrack.Difficulty.Easy, SSTrack.Difficulty.Medium, SSTrack.Difficulty.VeryHard	},
		{ SSTrack.Difficulty.Medium, SSTrack.Difficulty.Hard, SSTrack.Difficulty.VeryHard	},
	};	
}
