/*
 * Singleton HUD found by the object name "BalconyShotHUD". Load uses the object already in the
 * scene or loads it with LoadFromScene, and OnLoad then starts the OnInit coroutine on the
 * instance. After OnInit sets isInited, each Update copies the BallFlapControl's current height
 * into the streak bar and tints the bar by the flap's pulse. SetStreakBar sets the flap's target
 * height, so the bar follows the flap.
 */
using UnityEngine;
using System.Collections;

public class UIBalconyShotHUD : UIAccessors
{
    #region consts

    public const string UIName = "BalconyShotHUD";

    #endregion


    #region instance creation

    static UIBalconyShotHUD _Instance = null;
    public static UIBalconyShotHUD Instance
    {
        get
        {
            // Each access searches by name until the object is found, returning null while it is
            // absent. The component is added if the object lacks it, and OnDestroy clears the
            // cache.
            if (_Instance == null)
            {
                GameObject gameObject = GameObject.Find(UIName);
                if (gameObject == null)
                    return null;

                _Instance = gameObject.GetComponent<UIBalconyShotHUD>();
                if (_Instance == null)
                {
                    _Instance = gameObject.AddComponent<UIBalconyShotHUD>();
                }
        
            }
            return _Instance;
        }
    }

    public static bool IsReady
    {
        get { return Instance != null && Instance.isInited; }
    }

    public static IEnumerator Load()
   	{
		GameObject uiObj = GameObject.Find(UIName);
		if (uiObj != null)
		{
            OnLoad(uiObj);
		}
		else
		{
   	        yield return LoadFromScene.Request(UIName, UIName, OnLoad, false, true);
   		}
   	}

   	public static void Unload()
   	{
   	    if (_Instance != null)
   	    {
   	        Destroy(_Instance.gameObject);
   	        _Instance = null;
   	    }
   	}

   	public static void OnLoad(GameObject obj)
   	{
        Instance.StartCoroutine(Instance.OnInit());
   	}

    public bool isInited = false;
    /// <summary>
    /// A one-frame yield separates each setup step, and the isInited check makes later starts do
    /// nothing. UI elements are created before the bar event is hooked and anchors are set, and
    /// hidden or disabled elements are restored last.
    /// </summary>
    public System.Collections.IEnumerator OnInit()
    {
        if (isInited)
            yield break;
        yield return null;

        gameObject.CreateUIInChildren();
        yield return null;

        StreakBar.onProgressBarChanged += OnStreakBarChanged;

        gameObject.SetAnchorInChildren(true);
        yield return null;

        gameObject.RestoreHiddenUIElementInChildren();
        gameObject.RestoreDisabledUIElementInChildren();

        isInited = true;
    }

    #endregion


    #region exposed

    public void SetStreakBar(float amount)
    {
        ballFlap.m_DesiredHeight = amount;
    }

    #endregion


    #region accessors

    public UIProgressBarGO StreakBar
    {
        get { return GetUIGOByName<UIProgressBarGO>("StreakBar"); }
    }
    public UIAnchor StreakBall
    {
        get { return GetUIGOByName<UIAnchor>("StreakBall"); }
    }
    public UITextureGO StreakBarEmpty
    {
        get { return GetUIGO<UITextureGO>("StreakBarEmpty"); }
    }
    public UIButtonGO PauseBtn
    {
        get { return GetUIGO<UIButtonGO>("PauseBtn"); }
    }
    public UITextGO PointsTxt
    {
        get { return GetUIGO<UITextGO>("PointsTxt"); }
    }
    public UITextGO TimeTxt
    {
        get { return GetUIGO<UITextGO>("ClockImg/TimeTxt"); }
    }
    public UITextureGO TimeFace
    {
        get { return GetUIGO<UITextureGO>("ClockImg"); }
    }

    BallFlapControl _bfc;
    public BallFlapControl ballFlap
    {
        get
        {
            if (_bfc == null)
            {
                // Found by a scene search and cached. While none exists the property is null, and
                // Update, Hide and HideStreakBar skip the flap.
                _bfc = FindObjectOfType(typeof(BallFlapControl)) as BallFlapControl;
            }
            return _bfc;
        }
    }

    #endregion

    #region bar logic

    public float StreakThreshold = 0.9f;

    private void OnStreakBarChanged(UIProgressBarGO sender, float fillValue)
    {
        StreakBall.resetAnchor();
    }

    public void HideStreakBar(bool hide)
    {
        Utility.HideUIElementInChildren(StreakBarEmpty.gameObject, hide);
        if (ballFlap != null)
            ballFlap.Hide(hide);
    }

    #endregion

    #region hide

    public void Hide(bool hide)
    {
        Utility.HideUIElementInChildren(gameObject, hide);
        // Deactivating the object when hiding also stops its Update.
        gameObject.active = !hide;

        if (ballFlap != null)
            ballFlap.Hide(hide);
    }

    #endregion

    #region Unity Methods
    private void Update()
    {
        if (!isInited)
            return;

        if (ballFlap == null)
            return;
        
        ballFlap.m_CanUpdate = true;

        float ballHeight = ballFlap.GetCurrentHeight();

        if (ballHeight != StreakBar.fillValue)
        {
            StreakBar.fillValue = ballHeight;
        }
        
        float pulse = ballFlap.GetPulse();
        // The grey level is pulse squared times height: pulse 0.5 and height 0.8 give 0.2, so an
        // empty bar is dark.
        float pulseVal = pulse * pulse * ballHeight;
        StreakBar.progressBar.color = new Color(pulseVal, pulseVal, pulseVal, 1.0f);
    }

    protected override void OnDestroy()
    {
        _Instance = null;
        base.OnDestroy();
    }
    #endregion
}
