/*
 * Drives the assist for ring gestures: a meter, plus one scaled ring per slot for rings the
 * manager lists, and it turns taps near it into hits or misses. Each Update sets the scale once,
 * then shows the meter only while some ring is in play and no launch is running. It then reads
 * input, refreshes the ring slots and colors the meter. UpdateInput scores the first touchable
 * ring with a positive ratio and otherwise marks a false hit. UpdateRings fills free slots from
 * the manager's list in rotating order, and UpdateState flashes blue or red for 0.3 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

// Helps players tell when a gesture is indicated for them.
public class SSRingAssist : MonoBehaviour 
{
  /// <summary>
  /// The base uniform scale applied in the first Update; METER_SCALE stretches ring sizes above 1.
  /// </summary>
  public const float RING_SIZE = .65f;
  public const float METER_SCALE = 3f;

  // The rings which makes up this assist item.
  public GameObject[] m_Rings;
  
  /// <summary>
  /// The next slot to fill; it persists across frames, so filling rotates through the slots.
  /// </summary>
  private int m_ActiveRingListOffset = 0;
  /// <summary>
  /// One slot per entry in m_Rings, each holding the ring gesture shown by the ring object at the
  /// same index.
  /// </summary>
  private SSRingGesture[] m_ActiveRingList;
  private Transform _transform;
  private MeshRenderer _renderer;
  private MeshRenderer[] _ringRenderer;
  private Transform[] _ringTransform;
	private bool once;
  
  private enum State
  {
    Neutral,
    Hit,
    FalseHit
  }
  private State state;
  private bool success;
  /// <summary>
  /// Starts at negative infinity so the flash timers begin already expired.
  /// </summary>
  private float stateTime = float.NegativeInfinity;
  private float lastHit = float.NegativeInfinity;
  
  public new Transform transform
  {
    get
    {
      if (_transform == null)
      {
        _transform = base.transform;
      }
      return _transform;
    }
  }
  
  public new MeshRenderer renderer
  {
    get
    {
      if (_renderer == null)
      {
        _renderer = GetComponent<MeshRenderer>();
        // The material is copied on first access so color changes affect only this assist;
        // OnDestroy destroys the copy.
        _renderer.sharedMaterial = new Material(_renderer.sharedMaterial);
      }
      return _renderer;
    }
  }
  private MeshRenderer[] ringRenderer
  {
    get
    {
      // Built once on first read; a null entry in m_Rings leaves a null slot.
      if (_ringRenderer == null && m_Rings != null)
      {
        _ringRenderer = new MeshRenderer[m_Rings.Length];
        for (int i = 0; i < m_Rings.Length; i++)
        {
          if (m_Rings[i] != null)
          {
            _ringRenderer[i] = m_Rings[i].GetComponent<MeshRenderer>();
        		_ringRenderer[i].sharedMaterial = new Material(_ringRenderer[i].sharedMaterial);
          }
        }
      }
      return _ringRenderer;
    }
  }
  private Transform[] ringTransform
  {
    get
    {
      if (_ringTransform == null && m_Rings != null)
      {
        _ringTransform = new Transform[m_Rings.Length];
        for (int i = 0; i < m_Rings.Length; i++)
        {
          if (m_Rings[i] != null)
          {
            _ringTransform[i] = m_Rings[i].transform;
          }
        }
      }
      return _ringTransform;
    }
  }

  private Vector2 ScreenPos
  {
    get {return SSGestureManager.GestureCam.WorldToScreenPoint(transform.position);}
  }
  
  private void Start()
  {
    renderer.enabled = false;
    for (int i = 0; i < m_Rings.Length; i++)
    {
      ringTransform[i].localScale = Vector3.zero;
    }
  }
  
  private void Update()
  {
    if (!once)
    {
      Vector3 ringScale = Vector3.one * RING_SIZE;
      // Keeps a negative x scale so that a mirrored assist stays mirrored.
      if (transform.localScale.x < 0)
      {
        ringScale.x *= -1;
      }
      transform.localScale = ringScale;
      once = true;
    }

    // Force invisibility when launching.
    // There's other ways to do this, like registering to a
    // different data structure, or listening for the start of a
    // launch, but this guarantees that the assist will be invisible
    // no matter what, since I call it every update.
    renderer.enabled = HasRingsToPlay() && !StreetStyle.Instance.IsLaunching(true);
    
    UpdateInput();
    UpdateRings();
    UpdateState();
  }
  
  private bool IsClose(Vector2 touchPos)
  {
    Vector2 diff = ScreenPos - touchPos;
    // Distance is measured in screen heights, so on a 1000-pixel-tall screen a touch within 300
    // pixels counts.
    float distance = diff.magnitude / Screen.height;
    if (distance < .3f)
    {
      return true;
    }
    return false;
  }

  // Failure
  public void ClearCurrentRings()
  {
    // Destroys every listed ring that is not yet over.
    List<SSRingGesture> list = SSGestureManager.Instance.GetRingList();
		foreach (SSRingGesture g in list)
		{
			if (g != null && !g.IsOver())
			{
			  GameObject.Destroy(g.gameObject);
			}
		}
  }
  
  private void OnSuccess()
  {
    state = State.Hit;
    stateTime = Time.time;
  }
  
  private void OnFalseHit()
  {
    SSGestureManager.Instance.FalseHit();
    state = State.FalseHit;
    stateTime = Time.time;
    StreetStyle.ssound.Play("RingFalseHit");
  }
  
  public void ShutDown()
  {
    foreach (GameObject g in m_Rings)
    {
      GameObject.Destroy(g);
    }
    GameObject.Destroy(gameObject);
  }
  
  private void UpdateState()
  {
    switch (state)
    {
      case State.Hit:
        renderer.sharedMaterial.color = new Color(0f, .71f, .95f);
        if (Time.time - stateTime > .3f)
        {
          state = State.Neutral;
        }
        break;
      case State.FalseHit:
        renderer.sharedMaterial.color = Color.red;
        if (Time.time - stateTime > .3f)
        {
          state = State.Neutral;
        }
        break;
      default:
        Color meterColor = Color.grey;
        meterColor.a = .8f;
        renderer.sharedMaterial.color = meterColor;
        break;
    }
  }

  void UpdateInput()
  {
    bool touched = false;
    // Only touches that begin this frame count, and one close touch or mouse click is enough.
    for (int i = 0; i < Input.touchCount; i++)
    {
      if (Input.GetTouch(i).phase == TouchPhase.Began)
      {
        Vector2 pos = Input.GetTouch(i).position;
        if (IsClose(pos))
        {
          touched = true;
          break;
        }
      }
    }

    if (Input.GetMouseButtonDown(0))
    {
      Vector2 pos = Input.mousePosition;
      if (IsClose(pos))
      {
        touched = true;
      }
    }

    if (touched)
    {
      List<SSRingGesture> list = SSGestureManager.Instance.GetRingList();

      SSRingGesture failRing = null;


			// Scans in list order: the first touchable ring with ratio above 0 is scored and ends
			// the method. Touchable rings with ratio 0 are remembered, and only the last of them
			// is failed if none scored.
			foreach (SSRingGesture g in list)
			{
			  if (g != null && g.CanTouch())
			  {
				  float ratio = g.GetPointRatio();

				  bool bSuccess = (ratio >= 1);

				  if (ratio > 0)
				  {
            // The same value serves as earned and possible points: 100 juggle points at ratio 0.5
            // plus a bonus of 10 gives 60.
            int bonus = (int)(StreetStyleVariables.Instance.m_JugglePoints * ratio) + SSGestureManager.Instance.Success(g, ratio);
					  SSGestureManager.Instance.ReportScore(bonus, bonus, transform.position, bSuccess);

					  g.SetSuccess(bSuccess);
            if (!GameManager.UseLowEndAssets())
            {
              SSGestureManager.fx.Fetch("SpreadCircle2", SSGestureManager.ringMaster.transform.position + new Vector3(0f, 0f, -1f));
            }
            g.MoveTo(SSGestureManager.Instance.GetScorePosition());
					  OnSuccess();
					  StreetStyle.Instance.OnJuggle(true);
					  return;
				  }
				  else
				  {
					  failRing = g;
				  }
			  }
			}

			if (failRing != null)
			{
			  OnFalseHit();
				failRing.SetFailure();
			}
    }
  }
  
  private void UpdateRings()
  {
    // Slots are allocated on the first call; later calls free any slot whose ring has shrunk to
    // size 0 or less.
    if (m_ActiveRingList == null)
    {
      m_ActiveRingList = new SSRingGesture[m_Rings.Length];
    }
    else
    {
      for (int i = 0; i < m_ActiveRingList.Length; i++)
      {
        if (m_ActiveRingList[i] != null && m_ActiveRingList[i].GetSize() <= 0)
        {
          m_ActiveRingList[i] = null;
        }
      }
    }
    
    int offsetStart = m_ActiveRingListOffset;
    int listIndex = 0;
    List<SSRingGesture> list = SSGestureManager.Instance.GetRingList();
    bool ideaIsNotGreat = false;
    // Walks at most one full cycle of slots starting from the saved offset, and stops early when
    // the manager's list runs out. The flag lets the first pass run even though the offset still
    // equals its start.
    while (m_ActiveRingListOffset != offsetStart || !ideaIsNotGreat)
    {
      if (listIndex >= list.Count)
      {
        break;
      }
      
      // A free slot takes the next listed ring that is non-null, not already in a slot and larger
      // than 0; skipped rings use up list entries without moving the offset.
      if (m_ActiveRingList[m_ActiveRingListOffset] == null)
      {
        SSRingGesture ring = list[listIndex];
        listIndex++;
        
        if (ring == null)
        {
          continue;
        }
        
        bool alreadyHaveRing = false;
        for (int j = 0; j < m_ActiveRingList.Length; j++)
        {
          if (ring == m_ActiveRingList[j])
          {
            alreadyHaveRing = true;
          }
        }
        if (alreadyHaveRing)
        {
          continue;
        }
        
        if (ring.GetSize() <= 0)
        {
          continue;
        }
        
        m_ActiveRingList[m_ActiveRingListOffset] = ring;
      }

      ideaIsNotGreat = true;
      
      m_ActiveRingListOffset++;
      if (m_ActiveRingListOffset >= m_ActiveRingList.Length)
      {
        m_ActiveRingListOffset = 0;
      }
    }
    
    // Note: This shader will work until the entire thing warps around. But
    // We don't generally have more than 2 or 3 rings of the same color
    // So that's what we're doing.
    renderer.sharedMaterial.SetColor("_Color2", Color.white);

    for (int i = 0; i < m_Rings.Length; i++)
    {
			SSRingGesture activeRing = m_ActiveRingList[i];
      if (activeRing != null)
      {
        Color color = activeRing.GetColor();
        float size = activeRing.GetSize();
				// Sizes above 1 are stretched to (size - 1) * 3 + 0.98, so 1.2 gives 1.58. Sizes
				// up to 1 are scaled by 0.98 and set _Color2, so the last such slot wins.
				if (size > 1f)
				{
					size = (size - 1f) * METER_SCALE + .98f;
				}
				else
				{
					size *= .98f;
					// This color is used when the circle is full.
					renderer.sharedMaterial.SetColor("_Color2", color);
				}
        ringTransform[i].localScale = Vector3.one * size;
        ringRenderer[i].sharedMaterial.color = color;
      }
      else
      {
        ringTransform[i].localScale = Vector3.zero;
      }
    }
  }

  // Can play if there's a ring on screen that is not yet done (or not started).
  private bool HasRingsToPlay()
  {
		List<SSRingGesture> rings = SSGestureManager.Instance.GetRingList();
		// At the end (or never) in could be that the list is empty.
		if (rings.Count == 0)
		{
			return false;
		}

		// True once any ring has left WAITING and not yet reached DONE.
		foreach (SSRingGesture ring in rings)
		{
			if (ring.state != SSRingGesture.State.WAITING &&
				  ring.state != SSRingGesture.State.DONE)
			{
				return true;
			}
		}
		return false;
	}
  
  protected void OnDestroy()
  {
    // Arrays and cached references are cleared, and the material copies made by the renderer
    // properties are destroyed.
    if (m_Rings != null)
    {
      for (int i = m_Rings.Length - 1; i >= 0; i--)
      {
        m_Rings[i] = null;
      }
    }
    m_Rings = null;
    m_ActiveRingList = null;
    _transform = null;
    if (_renderer != null)
      Destroy(_renderer.sharedMaterial);
    _renderer = null;
    if (_ringRenderer != null)
    {
    	for (int i = _ringRenderer.Length - 1; i >= 0; i--)
      {
        if (_ringRenderer[i] != null)
          Destroy(_ringRenderer[i].sharedMaterial);
        _ringRenderer[i] = null;
      }
    }
    _ringRenderer = null;
    _ringTransform = null;
  }
}
