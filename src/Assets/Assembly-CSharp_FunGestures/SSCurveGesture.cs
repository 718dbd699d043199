/*
 * Schedules one curve (spline) gesture, shows it at its time and scores it. Set copies the timing
 * data, moves the begin time earlier by the speed-scaled lead-in phases and calls Register. Each
 * Update waits for that begin time, then instantiates the spline and copies durations divided by
 * speed into its SplineRenderer. It also applies any pending wait-for-touch or launch flags,
 * shifts the spline by the offset and tells SSGestureManager the gesture has started. After that,
 * Update polls the renderer each frame; when it reports done, it plays a win or lose sound,
 * reports the score and destroys both the spline and this object.
 */
using UnityEngine;

public class SSCurveGesture : SSGesturePlayer
{
  private SplineData m_Instance;                          // The 'null gameobject' which holds the spline data.
  private GameObject m_SplineStuff;                 // The actual result of instantiation.
  private SplineRenderer m_SplineRenderer;                  // Just to save the step of calling component. Not registered with destroy.

  private bool m_Telegraphed;
  private bool m_ChargesStars;

  private float m_StartTime;                      // The actual start time of the direction.
  private float m_InitTime;
  private Vector2 m_Offset = Vector2.zero;
  private float m_Speed = 1f;

  private int m_Points = 100;                                 // The amount of points this gesture is worth.

  private bool m_bStarted = false;
  private bool m_WaitUntilTouch = false;
  private bool m_UseAsLaunchGesture = false;

  public void Set(SSSubSequence.GestureTiming timing, float startTime)
  {
    m_InitTime = startTime;
    m_Instance = timing.m_Gesture;
    // The begin time moves earlier by the three lead-in durations, divided by speed just as the
    // renderer's durations are in Update. Example: timing start 4, lead-ins totalling 2 and speed
    // 2 give m_StartTime 3, so the spline appears 3 seconds after m_InitTime.
    m_StartTime = timing.m_StartTime - (m_Instance.m_PrepareDuration + m_Instance.m_ShowDuration + m_Instance.m_TransparentDuration) / timing.m_Speed;
    m_Offset = timing.m_Offset;
    m_Speed = timing.m_Speed;
    m_Points = timing.m_Points;
    m_Telegraphed = timing.m_Telegraph;
    m_ChargesStars = timing.m_ChargesStars;

    Register();
  }

  public override bool isDone()
  {
    // A gesture that has not been created yet never counts as finished; once it has started, a
    // missing renderer counts as done.
    if (!m_bStarted) return false;

    if (m_SplineRenderer == null) return true;

    return m_SplineRenderer.isDone();
  }

  // This can be called before Start() is called, which is where the gesture is actually created.
  // In case we want to create it to show that it is coming up, in which case we don't want it
  // to move until we're ready to test it.
  public void WaitUntilTouch()
  {
    // The flag is kept so Update can pass it on when the renderer is created later; if the
    // renderer already exists, it is passed on now.
    m_WaitUntilTouch = true;
    if (m_SplineRenderer)
    {
      m_SplineRenderer.WaitUntilTouch();
    }
  }

  // Just to make it easy to configure special gestures.
  public void UseAsLaunchGesture()
  {
    m_UseAsLaunchGesture = true;
    if (m_SplineRenderer)
    {
      m_SplineRenderer.UseAsLaunchGesture();
      m_UseAsLaunchGesture = false;
    }
  }

  public void Update()
  {
    if (!m_bStarted)
    {
      // m_StartTime is relative to m_InitTime, and this check repeats every frame until it is
      // reached.
      if (m_InitTime + m_StartTime <= Time.time)
      {
        // How far this frame is past the begin time, handed to the renderer negated: begin 10.0
        // and Time.time 10.03 give timeOffset 0.03 and m_TimeOffset -0.03.
        float timeOffset = Time.time - (m_InitTime + m_StartTime);

        Camera cam = SSGestureManager.GestureCam;
        if (cam != null)
        {
          cam = null;
        }
        m_SplineStuff = m_Instance.CreateSplineInstance(m_Instance.name, false);

        m_SplineRenderer = m_SplineStuff.GetComponent<SplineRenderer>();
        // Every phase duration is divided by speed, matching the lead-in used in Set, and the
        // animated triangle speed is multiplied by density.
        m_SplineRenderer.m_TransparentDuration = m_Instance.m_TransparentDuration / m_Speed;
        m_SplineRenderer.m_ShowDuration = m_Instance.m_ShowDuration / m_Speed;
        m_SplineRenderer.m_ActionDuration = m_Instance.m_ActionDuration / m_Speed;
        m_SplineRenderer.m_PrepareDuration = m_Instance.m_PrepareDuration / m_Speed;
        m_SplineRenderer.m_AnimatedTriDensity = m_Instance.m_AnimatedTriDensity;
        m_SplineRenderer.m_AnimatedTriSpeed = m_Instance.m_AnimatedTriSpeed * m_SplineRenderer.m_AnimatedTriDensity;

        m_SplineRenderer.m_PossiblePoints = m_Points;

        m_SplineRenderer.m_TimeOffset = -timeOffset;
        // Flags requested before the renderer existed are applied now and then cleared.
        if (m_WaitUntilTouch)
        {
          m_SplineRenderer.WaitUntilTouch();
          m_WaitUntilTouch = false;
        }
        if (m_UseAsLaunchGesture)
        {
          m_SplineRenderer.UseAsLaunchGesture();
          m_UseAsLaunchGesture = false;
        }

        // The spline is parented to this object and shifted in x and y by the timing offset; z
        // stays as instantiated.
        m_SplineStuff.transform.parent = transform;
        Vector3 pos = m_SplineStuff.transform.position;
        pos.x += m_Offset.x;
        pos.y += m_Offset.y;
        m_SplineStuff.transform.position = pos;
        m_SplineStuff.active = true;

        SSGestureManager.Instance.OnGestureStart(this);

        m_bStarted = true;
      }
    }
    else
    {
      // If the spline has been destroyed elsewhere, this player removes itself.
      if (m_SplineStuff == null)
      {
        GameObject.Destroy(gameObject);
        return;
      }

      if (m_SplineRenderer.isDone())
      {
        float score = m_SplineRenderer.getScore();
        int bonus = 0;
        // With zero possible points nothing is played or reported, but both objects are still
        // destroyed. A ratio of 0.5 or more wins: 60 of 100 gives 0.6, and the manager's bonus is
        // added to both the earned and the possible points.
        if (m_SplineRenderer.m_PossiblePoints > 0)
        {
          float ratio = score / m_SplineRenderer.m_PossiblePoints;
          if (ratio >= .5f)
          {
            StreetStyle.ssound.Play("CurveWin");
            if (!GameManager.UseLowEndAssets())
            {
              fx.Fetch("SpreadCircle2", m_SplineRenderer.GetEndPosition() + new Vector3(0f, 0f, -1f));
            }
            bonus = SSGestureManager.Instance.Success(this, ratio);
          }
          else
          {
            StreetStyle.ssound.Play("CurveLose");
            SSGestureManager.Instance.MissedRing();
          }
          // The last argument marks a perfect result, meaning the score is at least the possible
          // points truncated to int.
          SSGestureManager.Instance.ReportScore((int)score + bonus, (int)m_SplineRenderer.m_PossiblePoints + bonus, m_SplineRenderer.GetEndPosition(), (score >= (int)m_SplineRenderer.m_PossiblePoints));
        }
        GameObject.Destroy(m_SplineStuff);
        GameObject.Destroy(gameObject);
      }
    }
  }

  public override bool WaitingForTouch()
  {
    // Before the renderer exists, the pending flag gives the answer.
    if (m_SplineRenderer != null)
    {
      return m_SplineRenderer.WaitingForTouch();
    }
    return m_WaitUntilTouch;
  }

  public override Vector3 GetStartPosition()
  {
    // Both position getters read m_SplineRenderer, which is set only once Update has started the
    // gesture.
    return m_SplineRenderer.GetStartPosition();
  }

  public override Vector3 GetEndPosition()
  {
    return m_SplineRenderer.GetEndPosition();
  }

  public override float GetBeginTime()
  {
    // The begin time is when the spline appears; GetStartTime returns m_InitTime itself, and
    // GetEndTime adds the speed-scaled action duration to it.
    return m_InitTime + m_StartTime;
  }

  public override float GetStartTime()
  {
    return m_InitTime;
  }

  public override float GetEndTime()
  {
    return m_InitTime + m_Instance.m_ActionDuration / m_Speed;
  }

  public override bool ShouldBeTelegraphed()
  {
    return m_Telegraphed;
  }

  protected override void OnDestroy()
  {
    m_Instance = null;

    // The spline object and then the renderer component are destroyed if they still exist, and
    // both references are cleared.
    if (m_SplineStuff != null)
    {
      GameObject.Destroy(m_SplineStuff);
      m_SplineStuff = null;
    }
    if (m_SplineRenderer != null)
    {
      GameObject.Destroy(m_SplineRenderer);
      m_SplineRenderer = null;
    }

    base.OnDestroy();
  }
}
