/*
 * Runs the street-style HUD: a score meter that follows gesture progression, three threshold star
 * markers, a countdown clock and a pause button. Load finds the HUD object or requests it from a
 * scene, and OnLoad starts OnInit. OnInit builds the child UI, caches thresholds and star colors,
 * places the markers and subscribes to the meter's change event before setting isInited. Each
 * frame, Update turns clamped progression into the ball flap's target height and copies the flap's
 * current height into the bar. The bar's change event then recolors the stars.
 */
using UnityEngine;
using System.Collections;

public class UIStreetStyleHUD : UIAccessors 
{
	public const string UIName = "StreetStyleHUD";
	static UIStreetStyleHUD _Instance = null;
	/// <summary>
	/// Looks the HUD up by object name on first use and adds the component if the object lacks it.
	/// It returns null while no such object exists, and OnDestroy clears the cache so the next
	/// access searches again.
	/// </summary>
	public static UIStreetStyleHUD Instance
	{
		get 
		{
			if (_Instance == null)
			{	
				var go = GameObject.Find(UIName);
				if (go == null)
					return null;
				_Instance = go.GetComponent<UIStreetStyleHUD>();
				if (_Instance == null)
					_Instance = go.AddComponent<UIStreetStyleHUD>();
			}
			return _Instance;
		}
	}
	
	// In downscaling order
	static float[] meterFillThresholdRatios = { 0, 2f/9f, 5f/9f, 1 };
	
	public static bool IsReady {  get { return Instance != null && Instance.isInited; } }
	public bool isInited;
	
	/// <summary>
	/// These are the point values of thresholds 1 to 3 from the tweak data; hardThreshold also caps
	/// the progression read in Update.
	/// </summary>
	private float easyThreshold;
	private Color easyStarColor;
	private float medThreshold;
	private Color medStarColor;
	private float hardThreshold;
	private Color hardStarColor;
	
	/// <summary>
	/// Each flag is set while RunThresholdFX pulses that tier's marker. Meanwhile
	/// OnProgressionBarChanged leaves that marker's color alone, and another request for the same
	/// tier returns at once.
	/// </summary>
	private bool runningEasyFX;
	private bool runningMedFX;
	private bool runningHardFX;
	
	/// <summary>
	/// When the object is already in the scene, OnLoad runs immediately. Otherwise the coroutine
	/// waits on the scene request, which is given OnLoad as its callback.
	/// </summary>
	public static IEnumerator Load()
	{
		var uiObj = GameObject.Find(UIName);
		if(uiObj != null)
		{
			OnLoad(uiObj);
		}
		else
		{
			yield return LoadFromScene.Request(UIName, UIName, OnLoad);
		}
	}
	public static void OnLoad(GameObject obj)
	{
		Instance.StartCoroutine(Instance.OnInit());
	}
	
	/// <summary>
	/// Maps points to a 0..1 fill piecewise-linearly. The loop counts how many of the first three
	/// thresholds the points exceed, and the fill is interpolated between the ratios at that
	/// threshold and the one before. With thresholds 0, 90, 180, 270 and 135 points, i is 2 and the
	/// points sit halfway from 90 to 180, so the fill is 2/9 + 0.5 × 3/9 = 7/18 ≈ 0.39. At 270
	/// points, i is 3 and the fill is 1.
	/// </summary>
	private float scaleGamePointValueToMeterFillRatio(int gamePoints)
	{
		StreetStyleVariables ssv = StreetStyle.Instance.m_SSTweak;
		
		float fillValue = 0;
		
		int i = 0;
		for(; i < 3 && gamePoints > ssv.m_trickMeterPointThresholds[i]; ++i);
		
		// If it's past the highest point, make the bar full
		if(i >= meterFillThresholdRatios.Length)
		{
			fillValue = 1;
		}
		// If it's not even primed, the bar should be empty
		else
		if(i > 0)
		{
			float relativePointIntoBracket = ((float)gamePoints - ssv.m_trickMeterPointThresholds[i-1])
				/ (ssv.m_trickMeterPointThresholds[i] - ssv.m_trickMeterPointThresholds[i-1]);
			
			fillValue = meterFillThresholdRatios[i-1] + relativePointIntoBracket*(meterFillThresholdRatios[i]-meterFillThresholdRatios[i-1]);
		}
		
		return fillValue;
	}
	
	public IEnumerator OnInit()
	{
		if(isInited)
			yield break;
		
		yield return null;
		//  initialize all children UI layouts of this node
		Utility.CreateUIInChildren(gameObject);
		yield return null;
		
		StreetStyleVariables ssv = StreetStyle.Instance.m_SSTweak;
		
		easyThreshold = ssv.m_trickMeterPointThresholds[1];
		medThreshold = ssv.m_trickMeterPointThresholds[2];
		hardThreshold = ssv.m_trickMeterPointThresholds[3];
		
		// These are the full-brightness star colors, read before any dimming; later code shows
		// each star at this color or at half of it.
		easyStarColor = GetEasyThresholdMarker().color;
		medStarColor = GetMediumThresholdMarker().color;
		hardStarColor = GetHardThresholdMarker().color;
		
		// Each marker's anchor is offset by minus its fill ratio, the same ratio at which
		// OnProgressionBarChanged lights it.
		GetEasyThresholdMarker().GetComponent<UIAnchor>().AnchorOffset.y = -meterFillThresholdRatios[1];
		GetMediumThresholdMarker().GetComponent<UIAnchor>().AnchorOffset.y = -meterFillThresholdRatios[2];
		GetHardThresholdMarker().GetComponent<UIAnchor>().AnchorOffset.y = -meterFillThresholdRatios[3];
		
		OnProgressionBarChanged(null, 0);
		GetScoreMeter().onProgressBarChanged += OnProgressionBarChanged;
		GetScoreBallFlap().m_CanUpdate = true;
		
		Utility.SetAnchorInChildren(gameObject);
		yield return null;
		
		// isInited is set last, so Update and IsReady treat the HUD as ready only after its
		// elements are restored.
		Utility.RestoreHiddenUIElementInChildren(gameObject);
		Utility.RestoreDisabledUIElementInChildren(gameObject);
		
		isInited = true;
	}
	
	/// <summary>
	/// Formats a count of seconds with a leading space and no minutes when under one minute: 75
	/// gives " 1:15", 5 gives " :05", and a negative time shows " :00". The text turns red below
	/// 10, negatives included.
	/// </summary>
	public void SetClockTime(int currTime)
	{
		UITextGO timeText = GetClockText();
		
		int seconds = currTime % 60;
		int minutes = currTime / 60;
		
		if(currTime < 0)
		{
			seconds = 0;
			minutes = 0;
		}
		
		string fullTime = " ";
		if(minutes > 0)
		{
			fullTime += minutes;
		}
		fullTime += ":";
		if(seconds < 10)
		{
			fullTime += "0";
		}
		fullTime += seconds;
		
		timeText.text = fullTime;
		
		// If time left is less than 10 seconds, paint it red
		if(currTime < 10)
		{
			timeText.textColor = Color.red;
		}
		else
		{
			timeText.textColor = Color.white;
		}
		
		timeText.resetText();
	}
	
	public void ShowClock()
	{
		Utility.HideNDisableUIElementInChildren(GetClock().gameObject, false);
	}
	public void HideClock()
	{
		Utility.HideNDisableUIElementInChildren(GetClock().gameObject, true);
	}
	
	public UIButtonGO PauseBtn { 	get { return GetUIGO<UIButtonGO>("PauseBtn"); } }
	
	public UITextureGO GetClock()
	{
		return GetUIGO<UITextureGO>("ClockImg");
	}
	public UITextGO GetClockText()
	{
		return GetUIGO<UITextGO>("ClockImg/TimeTxt");
	}
	
	public UIProgressBarGO GetScoreMeter()
	{
		return GetUIGOByName<UIProgressBarGO>("ScoreBar");
	}
	public UITextureGO GetScoreMarker()
	{
		return GetUIGO<UITextureGO>("ScoreBarEmpty/ScoreBar/ScoreBall");
	}
	public BallFlapControl GetScoreBallFlap()
	{
		return GameObjectExtensions.FindChildByName(gameObject, "ScoreBall").GetComponent<BallFlapControl>();
	}
	
	public UITextureGO GetEasyThresholdMarker()
	{
		return GetUIGOByName<UITextureGO>("ThresholdMarker_Easy");
	}
	public UITextureGO GetMediumThresholdMarker()
	{
		return GetUIGOByName<UITextureGO>("ThresholdMarker_Medium");
	}
	public UITextureGO GetHardThresholdMarker()
	{
		return GetUIGOByName<UITextureGO>("ThresholdMarker_Hard");
	}
	public UITextureGO GetEasyThresholdMarkerFX()
	{
		return GetUIGOByName<UITextureGO>("ThresholdMarker_Easy_Effect");
	}
	public UITextureGO GetMediumThresholdMarkerFX()
	{
		return GetUIGOByName<UITextureGO>("ThresholdMarker_Medium_Effect");
	}
	public UITextureGO GetHardThresholdMarkerFX()
	{
		return GetUIGOByName<UITextureGO>("ThresholdMarker_Hard_Effect");
	}
	
	public UITextGO PointsTxt { 	get { return GetUIGO<UITextGO>("PointsTxt"); } }
	
	public void Hide(bool hide)
	{
		Utility.HideUIElementInChildren(gameObject, hide);
		
		gameObject.active = !hide;
	}
	
	/// <summary>
	/// Lights each star at full color once the fill reaches its ratio (2/9, 5/9, and 1 for hard)
	/// and at half color otherwise, skipping any star whose pulse is running. It then re-anchors
	/// the score ball so it follows the new fill.
	/// </summary>
	void OnProgressionBarChanged(UIProgressBarGO sender, float fillValue)
	{
		if(!runningEasyFX)
			GetEasyThresholdMarker().texture.color = fillValue >= meterFillThresholdRatios[1] ? easyStarColor : easyStarColor*0.5f;
		if(!runningMedFX)
			GetMediumThresholdMarker().texture.color = fillValue >= meterFillThresholdRatios[2] ? medStarColor : medStarColor*0.5f;
		if(!runningHardFX)
			GetHardThresholdMarker().texture.color = fillValue >= 1 ? hardStarColor : hardStarColor*0.5f;
		
		GetScoreMarker().GetComponent<UIAnchor>().resetAnchor();
	}
	
	void Update()
	{
		if(!isInited)
			return;
		
		UIProgressBarGO ProgressBar = GetScoreMeter();
		// Progression is clamped to 0..hardThreshold and truncated to whole points. The bar takes
		// the flap's current height, not the target, and is written only when the value differs.
		int progress = (int)Mathf.Clamp(SSGestureManager.Instance.m_progression, 0, hardThreshold);
		
		GetScoreBallFlap().m_DesiredHeight = scaleGamePointValueToMeterFillRatio(progress);
		
		float val = GetScoreBallFlap().GetCurrentHeight();
		if(val != ProgressBar.fillValue)
			ProgressBar.fillValue = val;
	}
	
	/// <summary>
	/// EasyTrick and MediumTrick pulse their own markers, and HardTrickOverflow pulses the hard
	/// one; any other tier, or a tier already pulsing, ends at once. The width follows startWidth ×
	/// (1 + 4·sin(πt)·ease(t)²) over 1.5 s of real time. It is back at its start width at t = 1 and
	/// keeps running while the time scale is zero.
	/// </summary>
	public IEnumerator RunThresholdFX(SSGestureManager.ProgressionTier threshold)
	{
		if(	(threshold == SSGestureManager.ProgressionTier.EasyTrick && !runningEasyFX)
			||	(threshold == SSGestureManager.ProgressionTier.MediumTrick  && !runningMedFX)
			||	(threshold == SSGestureManager.ProgressionTier.HardTrickOverflow && !runningHardFX)
		  )
		{
			UITextureGO tex;
			if(threshold == SSGestureManager.ProgressionTier.EasyTrick)
			{
				runningEasyFX = true;
				tex = GetEasyThresholdMarker();
				tex.color = easyStarColor;
			}
			else if(threshold == SSGestureManager.ProgressionTier.MediumTrick)
			{
				runningMedFX = true;
				tex = GetMediumThresholdMarker();
				tex.color = medStarColor;
			}
			else
			{
				runningHardFX = true;
				tex = GetHardThresholdMarker();
				tex.color = hardStarColor;
			}
			
			UIResizer resizer = tex.GetComponent<UIResizer>();
			
			tex.texture.color = tex.color;
			
			float startWidth = resizer.widthEditor;
			float startTime = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup - startTime < 1.5f)
			{
				float t = (Time.realtimeSinceStartup - startTime)/1.5f;
				resizer.widthEditor = startWidth + (Mathf.Sin(Mathf.PI*t)*Mathf.Pow(Tweens.rpElasticEaseOut(t), 2)*4*startWidth);
				
				resizer.RefreshResize();
				yield return null;
			}
			
			resizer.widthEditor = startWidth;
			resizer.RefreshResize();
			
			if(threshold == SSGestureManager.ProgressionTier.EasyTrick)
			{
				runningEasyFX = false;
			}
			else if(threshold == SSGestureManager.ProgressionTier.MediumTrick)
			{
				runningMedFX = false;
			}
			else
			{
				runningHardFX = false;
			}
		}
		else
		{
			yield break;
		}
	}
	
	protected override void OnDestroy()
	{
		_Instance = null;
		
		base.OnDestroy();
	}
}
