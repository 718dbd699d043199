/*
 * Runs one timed round of combo tricks as a phase state machine advanced by repeated Update calls.
 * StartShow prepares the pools of combo sequences kept per difficulty and starts the timer. The
 * round then cycles through launching, charging, playing combos, flubs and drops until time runs
 * out, and finally moves through an outro into a replay. GetRandomComboSequence picks each next
 * sequence from the pools, following standing, ground and transition rules. It keeps
 * SSGestureManager's current posture and run count in step with each pick. Update relies on the
 * SSGestureManager, SSAnimationPlayer and StreetStyle singletons, and Set (called by the
 * constructor) loads a track and rewinds to StartShow.
 */
using UnityEngine;
using System.Collections.Generic;

using Random = UnityEngine.Random; // Disambiguate between System.Random and UnityEngine.Random

[System.Serializable]
public class SSTrackPlayer
{
    /// <summary>
    /// Round start time. AddTime moves it forward, and GetTimeRemaining moves it to now while the
    /// manager's wait flag is set.
    /// </summary>
    float m_StartTime = float.PositiveInfinity;

    private SSTrack m_Instance;
    public int m_CurrentSequence;

    /// <summary>
    /// ResetHistory is called on this at StartShow, Set(null) on a flub, and StartReplay at
    /// StopShow.
    /// </summary>
    public SSComboSequencePlayer m_ComboSequencePlayer = new SSComboSequencePlayer();

    /// <summary>
    /// The Should* phases, plus StartShow, TimeOver and StopShow, finish in one pass and flow into
    /// the next phase within the same Update call. Dropping, ChargingCombo, PlayingCombo,
    /// WaitingForOutro and Replay wait across frames for a condition.
    /// </summary>
    public enum Phase
    {
        StartShow,

        ShouldPlayCombo,
        ShouldChargeCombo,
        ShouldFlub,
        ShouldDrop,
        ShouldLaunch,

        Dropping,
        PlayingCombo,
        ChargingCombo,

        StopShow,
        Replay,
        TimeOver,
        WaitingForOutro
    }
    public Phase m_Phase;

    /// <summary>
    /// Total seconds added this round by AddTime; the time achievements are checked against it.
    /// </summary>
    float m_extraTime;

    float m_DropStartTime;

    Phase m_OldPhase;

    /// <summary>
    /// After a timeout, the outro is cut short once this many real seconds have passed.
    /// m_StartOverForceEnd holds the real time at which the round timed out.
    /// </summary>
    const float kfForceEndTime = 3.0f;
    float m_StartOverForceEnd = 0.0f;

    // Mapping of the available game scene locations to indexes used for the track player
    public static int[ ] GAME_SCENE_INDEX_TO_GESTURE_EDITOR_SCENE_INDEX = { 2, 4, 0, 1, 3 };

    /// <summary>
    /// One pool per difficulty index 0 to 3, indexed by the SSTrack.Difficulty value.
    /// GetRandomComboSequence removes picked sequences from these and refills them by posture when
    /// a draw comes up empty.
    /// </summary>
    List<SSComboSequence>[ ] m_RemainingCombos =
   {
        new List<SSComboSequence>() ,
        new List<SSComboSequence>() ,
        new List<SSComboSequence>() ,
        new List<SSComboSequence>()
    };

    /// <summary>
    /// Null while no track is loaded.
    /// </summary>
    public SSComboSequence[ ] AllSequences
    {
        get
        {
            return m_Instance != null ? m_Instance.m_ComboSequences : null;
        }
    }

    public SSTrackPlayer( SSTrack obj )
    {
        Set( obj );
    }

    /// <summary>
    /// Reads the singleton on every access instead of caching it.
    /// </summary>
    private static SSAnimationPlayer aniPlayer { get { return SSAnimationPlayer.Instance; } }

    /// <summary>
    /// Extends the round by pushing the start time forward. Once the total added time reaches 15,
    /// StreetClockTimer is awarded, and at 20 or more StreetClockMaster is awarded as well; for
    /// example, five calls of 3 reach 15.
    /// </summary>
    public void AddTime( int time )
    {
        m_extraTime += time;
        m_StartTime += time;
        StreetStyle.Instance.sound.Play( "Add3Secs", 1.0f, 1.0f );

        if ( m_extraTime >= 20 )
            StreetStyle.Instance.Award( StreetStyle.Achievements.StreetClockMaster );

        if ( m_extraTime >= 15 )
            StreetStyle.Instance.Award( StreetStyle.Achievements.StreetClockTimer );
    }

    public int GetTimeRemaining()
    {
        //pause timer when physics are not active
        if ( SSGestureManager.Instance.IsWaitFlagSet() )
        {
            // While the flag is set, the start follows the current time, so the result stays at
            // the full m_Length and only starts falling once the flag clears.
            m_StartTime = Time.time;
        }
        
        // The cast truncates and the result is clamped at 0. For example, a length of 60 with 12.7
        // seconds elapsed gives 47.
        int timeRemaining = ( int )( m_Instance.m_Length - ( Time.time - m_StartTime ) );
        return timeRemaining < 0 ? 0 : timeRemaining;
    }

    ~SSTrackPlayer()
    {
        m_Instance = null;
        m_ComboSequencePlayer = null;
        for ( int i = m_RemainingCombos.Length - 1 ; i >= 0 ; --i )
        {
            m_RemainingCombos[ i ].Clear();
            m_RemainingCombos[ i ] = null;
        }

        m_RemainingCombos = null;
    }

    /// <summary>
    /// Determines which list of combo sequences are to choose from, depending on the difficulty level & location of the current run
    /// </summary>
    int getCurrentLevelI()
    {
        int currentLevelI = 2;

        // The same level index feeds both the difficulty remap table and the scene index map in
        // initComboSequenceList.
        currentLevelI = StreetStyle.Instance.m_CurrentLevel;

        return currentLevelI;
    }

    /// <summary>
    /// Appends to pool sequenceListI every track sequence that matches the resolved difficulty and
    /// is included at the current location, either from the start or through an unlock. When
    /// postureToReplenish is not -1, only sequences with that posture index are added. The pool is
    /// emptied first only when clearExisting is true.
    /// </summary>
    public void initComboSequenceList( int sequenceListI, bool clearExisting, int postureToReplenish )
    {
        SSTrack.Difficulty difficultyToAssign = ( SSTrack.Difficulty )sequenceListI;

        List<SSComboSequence> lle_toFillOut = m_RemainingCombos[ System.Math.Max( 0, sequenceListI ) ];

        if ( clearExisting )
            lle_toFillOut.Clear();

        int currentLevelI = getCurrentLevelI();

        // Launch keeps its own difficulty. Any other index is remapped through the location table,
        // so the pool at index 1 holds whatever difficulty the current level assigns to slot 1.
        if ( difficultyToAssign != SSTrack.Difficulty.Launch )
            difficultyToAssign = StreetStyleVariables.Instance.m_LocationDifficultyAssignments[ currentLevelI, sequenceListI ];

        foreach( SSComboSequence thisReader in m_Instance.m_ComboSequences )
        {
            int sceneI = GAME_SCENE_INDEX_TO_GESTURE_EDITOR_SCENE_INDEX[ currentLevelI ];

            if ( thisReader != null && thisReader.m_Difficulty == difficultyToAssign ) // new type of sequence list format (scene-based), just filter our combos that don't qualify for this location
            {
                string seqName = thisReader.name;
                if ( postureToReplenish == -1 || postureToReplenish == ( int )thisReader.m_Posture ) // -1 is the initial generation, so we include everything
                {
                    // A YesUnlockable sequence is added only when StringExtensions.SaveExists
                    // finds the key "SS_Combo_Unlocked_" plus its name.
                    if(   thisReader.m_ComboLocationInclusion[ sceneI ] == SSComboSequence.LocationComboInclusion.YesIncludedFromStart || 
                        ( thisReader.m_ComboLocationInclusion[ sceneI ] == SSComboSequence.LocationComboInclusion.YesUnlockable && ( StringExtensions.SaveExists( "SS_Combo_Unlocked_" + seqName ) ) ) )
                        lle_toFillOut.Add( thisReader ) ;
                }
            }
        }
    }

    /// <summary>
    /// Returns a random sequence whose posture bit is set in validPosturesBitfield, or null when
    /// none qualifies. The count taken first lets the rejection loop end, because the loop redraws
    /// any entry until a valid posture comes up. For example, bitfield 0b0101 accepts postures 0
    /// and 2, each entry with equal chance.
    /// </summary>
    static SSComboSequence PeekRandomComboSequence( List<SSComboSequence> list, int validPosturesBitfield )
    {
        SSComboSequence chosenSeq = null;

        //count how many we have of each posture
        int numMatchedPosture = 0;

        for( int i_posture = 3; i_posture >= 0; --i_posture )
        {
            if( ( validPosturesBitfield & ( 1 << i_posture ) ) != 0 )
                numMatchedPosture += countTricksWithPosture( list, i_posture );
        }

        if ( numMatchedPosture > 0 )
        {
            do
            {
                chosenSeq = list[ Random.Range( 0, list.Count ) ] ;
            }
            while( ( validPosturesBitfield & ( 1 << ( int )chosenSeq.m_Posture ) ) == 0 );
        }
        return chosenSeq;
    }


    /// <summary>
    /// Picks the next sequence and records its posture as the manager's current posture. The
    /// per-posture run count is reset to 0 when the posture changes and is then incremented.
    /// bLaunch draws from the Launch pool and leaves only standing sequences valid; otherwise the
    /// manager's current difficulty is used.
    /// </summary>
    public SSComboSequence GetRandomComboSequence( bool bLaunch = false )
    {
        //choose via a state machine
        SSGestureManager gestureManager = SSGestureManager.Instance;

        SSTrack.Difficulty difficultyToAssign = (bLaunch) ? SSTrack.Difficulty.Launch : SSGestureManager.currentDifficulty; 

        int validPosturesBF = ( 1 << ( int )SSComboSequence.ComboPosture.Standing ); //standing plus others

        // Declining means the current posture's run count is still below its minimum, and forcing
        // means it has reached its maximum. For example, with a minimum of 2 and a maximum of 4,
        // counts 0 to 1 decline, 2 to 3 leave a choice, and 4 or more force.
        bool bDecliningGroundTricks = gestureManager.m_numComboSequencesPerformedAtCurrentPosture < SSGestureManager.MIN_CONSECUTIVE_TRICKS_PER_POSTURE[ ( int )gestureManager.m_CurrentPosture ];
        bool bForceGroundTricks     = gestureManager.m_numComboSequencesPerformedAtCurrentPosture >= SSGestureManager.MAX_CONSECUTIVE_TRICKS_PER_POSTURE[ ( int )gestureManager.m_CurrentPosture ];

        if( gestureManager.m_CurrentPosture == SSComboSequence.ComboPosture.Standing )
        {
            // From standing, ground tricks are considered only at a difficulty flagged in
            // StartShow. While declining, only standing stays valid; when forced, only the
            // standing-to-ground transition is valid; otherwise ground is allowed alongside
            // standing.
            if( difficultyToAssign != SSTrack.Difficulty.Launch && gestureManager.m_bGroundTricksEnabledAtDifficulty[ ( int )difficultyToAssign ] )
            {
                if( bDecliningGroundTricks )    //just did ground trick, don't do another until min requirement is observed (and we're not forcing ground tricks yet)
                    ;
                else if( bForceGroundTricks )
                    validPosturesBF = ( 1 << ( int )SSComboSequence.ComboPosture.StandingToGround );
                else
                    validPosturesBF |= ( 1 << ( int )SSComboSequence.ComboPosture.Ground );
            }
        }
        else if( gestureManager.m_CurrentPosture == SSComboSequence.ComboPosture.Ground )
        {
            if ( bDecliningGroundTricks == false ) // ground CAN or MUST end
            {
                if ( bForceGroundTricks ) // ground MUST end
                    validPosturesBF =  ( 1 << ( int )SSComboSequence.ComboPosture.GroundToStanding );
                else // ground CAN end
                    validPosturesBF =  ( ( 1 << ( int )SSComboSequence.ComboPosture.Standing ) | ( 1 << ( int )SSComboSequence.ComboPosture.Ground ) );
            }
            else // ground CANNOT end
                validPosturesBF = ( 1 << ( int )SSComboSequence.ComboPosture.Ground );
        }
        else if ( gestureManager.m_CurrentPosture == SSComboSequence.ComboPosture.StandingToGround )
        {
            // A transition posture repeats until its own maximum run is reached; after that, only
            // the posture it leads into is valid.
            if ( bForceGroundTricks == false )
                validPosturesBF = ( 1 << ( int )SSComboSequence.ComboPosture.StandingToGround );
            else
                validPosturesBF =  ( 1 << ( int )SSComboSequence.ComboPosture.Ground );
        }
        else
        {
            System.Diagnostics.Debug.Assert( gestureManager.m_CurrentPosture == SSComboSequence.ComboPosture.GroundToStanding );
            if ( bForceGroundTricks == false )
                validPosturesBF = ( 1 << ( int )SSComboSequence.ComboPosture.GroundToStanding );
            else
                validPosturesBF =  ( 1 << ( int )SSComboSequence.ComboPosture.Standing );
        }
        
        // Each try first acts on the try count. Try 0 peeks the pool as it is. Try 1 refills the
        // valid postures in that same pool and peeks again. Try 2 moves to another difficulty and
        // restarts the count at 0, so a new pool is also peeked before being refilled.
        List<SSComboSequence> listToPeek = null;
        int numContiguousListsTried = 0;
        SSComboSequence peekedSequence = null;
        do
        {           
            if ( numContiguousListsTried == 1 ) // don't want to replace the list, just the invalid postures
            {
                for ( int i_posture = 3; i_posture >= 0; --i_posture )
                {
                    if ( ( validPosturesBF & ( 1 << i_posture ) ) != 0 )
                        initComboSequenceList( ( int )difficultyToAssign , false, i_posture );
                }
            }
            else if ( numContiguousListsTried >= 2 )
            {
                // Hard wraps around to Easy; any other difficulty advances one enum step.
                if ( difficultyToAssign == SSTrack.Difficulty.Hard )
                    difficultyToAssign = SSTrack.Difficulty.Easy;
                else
                    ++difficultyToAssign;

                numContiguousListsTried = 0;
            }

            listToPeek = m_RemainingCombos[ System.Math.Max( 0, ( int )difficultyToAssign ) ];
            peekedSequence = PeekRandomComboSequence( listToPeek, validPosturesBF );

            if ( peekedSequence != null )
            {
                // A direct switch between standing and ground is replaced by the matching transition posture and the search starts over
                if ( ( peekedSequence.m_Posture == SSComboSequence.ComboPosture.Ground && gestureManager.m_CurrentPosture == SSComboSequence.ComboPosture.Standing ) ||
                     ( peekedSequence.m_Posture == SSComboSequence.ComboPosture.Standing && gestureManager.m_CurrentPosture == SSComboSequence.ComboPosture.Ground ))
                {
                    // Restores the starting difficulty. Setting the count to -1 makes it 0 after
                    // the increment below, so the transition search begins with a plain peek.
                    difficultyToAssign = ( bLaunch ? SSTrack.Difficulty.Launch : SSGestureManager.currentDifficulty );
                    numContiguousListsTried = -1;
                    validPosturesBF = ( peekedSequence.m_Posture == SSComboSequence.ComboPosture.Ground ) ? ( 1 << ( int )SSComboSequence.ComboPosture.StandingToGround ) : ( 1 << ( int )SSComboSequence.ComboPosture.GroundToStanding );
                    peekedSequence = null;
                }
                // Otherwise the ones to start and end the ground postures stay in the recycling pool, otherwise remove sequence from list from which its peeked
                else if ( peekedSequence.m_Posture != SSComboSequence.ComboPosture.GroundToStanding && peekedSequence.m_Posture != SSComboSequence.ComboPosture.StandingToGround ) 
                    listToPeek.Remove( peekedSequence );
            }
            
            ++numContiguousListsTried;
        }
        while( peekedSequence == null );

        // The first sequence of a new posture leaves the run count at 1.
        if ( peekedSequence.m_Posture != gestureManager.m_CurrentPosture )
            gestureManager.m_numComboSequencesPerformedAtCurrentPosture = 0;

        gestureManager.m_CurrentPosture = peekedSequence.m_Posture;
        ++gestureManager.m_numComboSequencesPerformedAtCurrentPosture;
        return peekedSequence;
    }

    /// <summary>
    /// Empties every pool. StartShow calls this after its fill, so each pool is rebuilt by the
    /// refill try in GetRandomComboSequence on its first empty draw.
    /// </summary>
    public void ResetRemaining()
    {
        for ( int i = 0; i < m_RemainingCombos.Length; ++i )
        {
            m_RemainingCombos[ i ].Clear();
        }
    }

    private static int countTricksWithPosture( List<SSComboSequence> list, int postureI )
    {
        int counter = 0;
        foreach( SSComboSequence thisReader in list )
        {
            if ( ( int )thisReader.m_Posture == postureI )
                ++counter;
        }
        return counter;
    }

    // State machine:
    public bool Update()
    {
        // Returns false when no track is loaded and in the Replay phase, and true otherwise.
        // Phases keep running back to back within one call while each sets hasNextState; for
        // example, StartShow passes through ShouldLaunch into ChargingCombo in a single call.
        if ( m_Instance == null )
            return false;

        SSGestureManager gestureManager = SSGestureManager.Instance;
        
        bool hasNextState;
        do
        {
            hasNextState = false;

            if ( m_OldPhase != m_Phase )
            {
                m_OldPhase = m_Phase;
            }

            switch( m_Phase )
            {
                case Phase.StartShow:
                    {
                        gestureManager.m_currentComboAnimationDetails = null;    
                        gestureManager.resetProgression();

                        // All four pools are filled from scratch with every posture, because -1
                        // disables the posture filter.
                        initComboSequenceList(0, true, -1);
                        initComboSequenceList(1, true, -1);
                        initComboSequenceList(2, true, -1);
                        initComboSequenceList(3, true, -1);

                        gestureManager.m_iTimeBonusesRemainingPerProgressionTier[0] = 1;
                        gestureManager.m_iTimeBonusesRemainingPerProgressionTier[1] = 1;
                        gestureManager.m_iTimeBonusesRemainingPerProgressionTier[2] = 1;
                        gestureManager.m_iTimeBonusesRemainingPerProgressionTier[3] = 100000;

                        gestureManager.m_iHardTrickOverflowTimeBonusNoMissComboThreshold = 3;
                        gestureManager.m_iHardTrickOverflowNoMissCount = 0;

                        int currentLevelI = getCurrentLevelI();

                        // On levels above 0, ground tricks are enabled for difficulties 0 to 2
                        // only at difficulty 2, or at any difficulty on level 4. The pool must
                        // also hold at least one entry transition, two ground sequences and one
                        // exit transition. Level 0 leaves the flags unchanged.
                        if ( currentLevelI > 0 )
                        {
                            for ( int i = 0; i < 3; ++i )
                            {
                                gestureManager.m_bGroundTricksEnabledAtDifficulty[ i ] = ( i == 2 || currentLevelI == 4 )
                                    && countTricksWithPosture( m_RemainingCombos[ i ], ( int )SSComboSequence.ComboPosture.GroundToStanding ) >= 1
                                    && countTricksWithPosture( m_RemainingCombos[ i ], ( int )SSComboSequence.ComboPosture.Ground ) >= 2
                                    && countTricksWithPosture( m_RemainingCombos[ i ], ( int )SSComboSequence.ComboPosture.StandingToGround ) >= 1;
                            }
                        }

                        SSGestureManager.EnableJuggle();
                    }
                    // Set after the filled pools have been used for the ground-trick flags;
                    // ResetHistory, the pool reset and the timer start still run before the next
                    // phase.
                    m_Phase = Phase.ShouldLaunch;
                    m_ComboSequencePlayer.ResetHistory();
                    
                    // The filled pools were needed only to set the ground-trick flags above;
                    // emptying them makes later picks rebuild them on demand.
                    ResetRemaining();
                    
					SSColorManager.Instance.SetLimits(0.0f, 0.2f);
					
                    //initialization path 1:
                    aniPlayer.SwitchToStand();      // resets any borked posture from the last time, also puts the agent on the skateboard

                    m_StartTime = Time.time;        // timer starts

                    m_extraTime = 0.0f;

                    // With the wait flag set, GetTimeRemaining keeps the countdown at full length
                    // until the flag is cleared.
                    gestureManager.SetWaitFlag( true );

                    hasNextState = true;
                    break;

                case Phase.TimeOver:
                    aniPlayer.Play( "Floor_End_Good", 0.2f, 1.0f, 0.0f );
                    gestureManager.ClearGestures();
                    gestureManager.ClearRings();

                    var ss = StreetStyle.Instance;
                    ss.stopLoopingSFX();
                    ss.DestroyGestures( false );
                    if ( SSGestureManager.GestureCam != null )
                        GameObject.Destroy( SSGestureManager.GestureCam.gameObject );

                    Time.timeScale = 1.0f;

                    // If more than kfForceEndTime real seconds have passed since the timeout was
                    // recorded, the state goes straight to StopShow; otherwise it waits for the
                    // outro. ChargingCombo and PlayingCombo record that time just before entering
                    // TimeOver.
                    if ( m_StartOverForceEnd < ( Time.realtimeSinceStartup - kfForceEndTime ) )
                    {
                        m_Phase = Phase.StopShow;
                    }
                    else
                    {
                        m_Phase = Phase.WaitingForOutro;
                    }

                    hasNextState = true;
                    break;

                case Phase.WaitingForOutro:
                    // Leaves when the end animation finishes or the real-time cap passes,
                    // whichever comes first. Real time is used so Time.timeScale does not affect
                    // the cap.
                    if ( aniPlayer.isFinished() || m_StartOverForceEnd < ( Time.realtimeSinceStartup - kfForceEndTime ) )
                    {
                        StreetStyleBall ball = GameObject.FindObjectOfType( typeof( StreetStyleBall ) ) as StreetStyleBall;
                        ball.StopBallSpin();
                        m_Phase = Phase.StopShow;
                        hasNextState = true;
                    }
                    break;

                case Phase.ShouldChargeCombo:
                    {
                        gestureManager.DrainMissStreak();

                        m_Phase = Phase.ChargingCombo;
                        hasNextState = true;
                    }
                    break;

                case Phase.ShouldFlub:
                    gestureManager.m_JugglePenaltyRemaining = 3;

                    m_ComboSequencePlayer.Set( null );
                    aniPlayer.Flub( gestureManager.m_CurrentPosture );

                    if ( gestureManager.m_CurrentPosture == SSComboSequence.ComboPosture.GroundToStanding )
                    {
                        // scrap remaining ground tricks only in this event
                        gestureManager.m_CurrentPosture = SSComboSequence.ComboPosture.Ground;
                        // Flubbing during the exit transition puts the manager back in Ground with
                        // a run count one past Ground's maximum. As long as Ground's minimum is
                        // not above that, the next pick is forced to GroundToStanding.
                        gestureManager.m_numComboSequencesPerformedAtCurrentPosture = SSGestureManager.MAX_CONSECUTIVE_TRICKS_PER_POSTURE[ ( int )SSComboSequence.ComboPosture.Ground ] + 1;
                    }

                    m_Phase = Phase.ShouldChargeCombo;

                    hasNextState = true;
                    break;

                case Phase.ShouldDrop:
                    aniPlayer.DropBall();

                    // Dropping measures its wait from this time before relaunching.
                    m_DropStartTime = Time.time;

                    m_Phase = Phase.Dropping;

                    gestureManager.ResetTapStreak();
                    StreetStyle.Instance.Award( StreetStyle.Achievements.TryThatAgain );

                    hasNextState = true;
                    break;

                case Phase.ShouldLaunch:
                    {
                        // Every launch restarts in Standing with a zero run count, so the launch
                        // pick uses the standing rules.
                        gestureManager.resetProgression();

                        gestureManager.m_CurrentPosture = SSComboSequence.ComboPosture.Standing;
                        gestureManager.m_numComboSequencesPerformedAtCurrentPosture = 0;

                        SSComboSequence launchSeq = GetRandomComboSequence( true );

                        m_ComboSequencePlayer.Set( launchSeq );

                        gestureManager.DrainMissStreak();

                        // The launch sequence is advanced by the m_ComboSequencePlayer.Update
                        // calls made in ChargingCombo, not in PlayingCombo.
                        m_Phase = Phase.ChargingCombo;

                        StreetStyle.ssound.Play("LaunchStart", 1f, 1f);

                        hasNextState = true;
                        break;
                    }
                case Phase.Dropping:
                    {
                        float deltaTime = Time.time - m_DropStartTime;
                        // Relaunching needs the drop animation to finish and m_FlubToLaunchTime
                        // seconds to have passed since the drop.
                        if ( aniPlayer.isFinished() && deltaTime >= StreetStyleVariables.Instance.m_FlubToLaunchTime )
                        {
                            aniPlayer.GrabBall();
                            m_Phase = Phase.ShouldLaunch;

                            hasNextState = true;
                        }
                        break;
                    }

                case Phase.ChargingCombo:
                    {
                        // Checks run in order: time running out wins, then a drop request, then a
                        // flub, and only then does the sequence advance. The timeout stamp starts
                        // the outro cap.
                        if ( GetTimeRemaining() <= 0 )
                        {
                            m_Phase = Phase.TimeOver;
                            m_StartOverForceEnd = Time.realtimeSinceStartup;
                            hasNextState = true;
                        }
                        else if ( gestureManager.m_nextProgressionInstruction == SSGestureManager.ProgressionInstruction.DropBallForRelaunch )
                        {
                            m_Phase = Phase.ShouldDrop;
                            gestureManager.m_nextProgressionInstruction = SSGestureManager.ProgressionInstruction.KeepStatusQuo;
                            hasNextState = true;
                        }
                        else
                        {
                            //check for a flub first
                            if
                                (
                                    (
                                        ( aniPlayer.GetEndPosition() == SSAnimation.BodyLocation.Foot && aniPlayer.GetStartPosition() == SSAnimation.BodyLocation.Foot )
                                        || ( aniPlayer.GetEndPosition() == SSAnimation.BodyLocation.Sit && aniPlayer.GetStartPosition() == SSAnimation.BodyLocation.Sit )
                                    )
                                    && gestureManager.QualifyForFlub()
                                )
                            {
                                // Reached when the current animation starts and ends at Foot, or
                                // starts and ends at Sit, and QualifyForFlub holds.
                                m_Phase = Phase.ShouldFlub;
                                hasNextState = true;
                            }
                            else
                            {
                                m_ComboSequencePlayer.Update();
                                // Once trick conditions are fully met (1.0 or more), the next pass
                                // in this same call picks and starts a combo.
                                if ( gestureManager.GetTrickConditionFulfillment() >= 1.0f )
                                {
                                    m_Phase = Phase.ShouldPlayCombo;
                                    hasNextState = true;
                                }
                            }
                        }
                    }
                    break;

                case Phase.ShouldPlayCombo:
                    {
                        gestureManager.DrainMissStreak();
                        // A pending DoTrick instruction is reset here, so one instruction leads to
                        // one combo.
                        if ( gestureManager.m_nextProgressionInstruction == SSGestureManager.ProgressionInstruction.DoTrick )
                            gestureManager.m_nextProgressionInstruction = SSGestureManager.ProgressionInstruction.KeepStatusQuo;

                        aniPlayer.ClearAnimations();
                        SSComboSequence seq = GetRandomComboSequence();

                        m_ComboSequencePlayer.Set( seq );

                        m_Phase = Phase.PlayingCombo;
                    }
                    hasNextState = true;
                    break;

                case Phase.PlayingCombo:
                    {
                        if ( GetTimeRemaining() <= 0 )
                        {
                            m_Phase = Phase.TimeOver;
                            m_StartOverForceEnd = Time.realtimeSinceStartup;
                            hasNextState = true;
                        }
                        else
                        {
                            m_ComboSequencePlayer.Update();

                            // On a combo failure the manager aborts, and the player is updated
                            // once more before ShouldFlub clears its sequence.
                            if ( gestureManager.QualifyForComboFail() )
                            {
                                gestureManager.Abort();
                                m_Phase = Phase.ShouldFlub;
                                m_ComboSequencePlayer.Update();
                                hasNextState = true;
                            }
                            else if ( m_ComboSequencePlayer.isFinished() )
                            {
                                //subtle: we don't know if the trick conditions are fulfilled yet, because the completion-detect
                                //  might be evaluating with state from the combo just completed OR as it has changed during the
                                //  last combos' acheivement, so evaluate once more NOW and set the next state
                                if ( gestureManager.GetTrickConditionFulfillment() >= 1.0f )
                                {
                                    m_Phase = Phase.ShouldPlayCombo;
                                }
                                else
                                {
                                    m_Phase = Phase.ShouldChargeCombo;
                                }

                                // Success is reported after the next phase is chosen, while the
                                // player still holds the sequence that just finished.
                                StreetStyle.Instance.OnComboSuccess( m_ComboSequencePlayer.currentComboSequence );

                                hasNextState = true;
                            }
                        }
                    }
                    break;

                case Phase.StopShow:
                    // Runs once: shuts the manager down, starts the replay, and hands over to
                    // Replay.
                    gestureManager.ShutDown();
                    m_ComboSequencePlayer.StartReplay();
                    m_Phase = Phase.Replay;
                    hasNextState = true;
                    break;

                case Phase.Replay:
                    // The replay advances one animation at a time, each time the animation player
                    // reports it has finished.
                    if ( aniPlayer.isFinished() )
                    {
                        m_ComboSequencePlayer.ReplayNextAnimation();
                    }

                    // The only phase in which Update returns false while a track is loaded.
                    return false;
            }
        }
        while ( hasNextState == true );

        return true;
    }

    /// <summary>
    /// Loading a track always rewinds to StartShow; pools, posture and timer are set up on the next
    /// Update.
    /// </summary>
    public void Set( SSTrack obj )
    {
        m_CurrentSequence = 0;
        m_Instance = obj;
        m_Phase = Phase.StartShow;
    }

    public bool IsJuggling()
    {
        // Juggling means charging between combos with no launch sequence still playing.
        return m_Phase == Phase.ChargingCombo && IsLaunching(true) == false;
    }

    public bool IsLaunching( bool launchSequenceMustBePlaying )
    {
        // When launchSequenceMustBePlaying is false, this is true whenever the loaded sequence is
        // a launch sequence, finished or not. When it is true, the sequence must also be
        // unfinished.
        return ( m_ComboSequencePlayer != null && ( launchSequenceMustBePlaying == false || m_ComboSequencePlayer.isFinished() == false ) && m_ComboSequencePlayer.IsPlayingLaunchSequence() );
    }

    // Support SSGestureManager.Update
    public bool isFinishedComboSequenceLastGesture()
    {
        return ( m_ComboSequencePlayer != null && m_ComboSequencePlayer.isFinishedLastGesture() );
    }
}
