/*
 * Gives subscreens a staged init and fades. InitCoroutine runs OnInitSubscreen one at a time: it
 * waits a frame, calls Init every frame until IsInited, raises onInitDone, and disables the child
 * elements when disableOnInitDone is set. RequestAnimateIn waits for init before fading in.
 */
using UnityEngine;
using System.Collections;

public class UISubscreen : UIAccessors 
{
	protected bool initInProgress;
	public bool _IsInited;
	private bool animInRequested;
	public float fadingAnimTime = 0.2f;
	public bool disableOnInitDone = true;
	public event System.Action<UISubscreen> onInitDone;
		
	public bool IsInited { 
		get { return _IsInited; }
	}
		
	/// <summary>
	/// Overrides in this code do their own setup and call this last, so IsInited turns true only
	/// after that setup.
	/// </summary>
	public virtual void Init()
	{
		if(LoadingTxt != null)
			LoadingTxt.Hide(true);
		Utility.SetAnchorInChildren(gameObject);
		_IsInited = true;
	}

	public virtual void Shutdown()
	{
	}
	
	protected UIElementGO LoadingTxt
	{
		get { return GetUIGOByName<UIElementGO>("LoadingTxt"); }
	}

	IEnumerator OnInitSubscreen()
	{
		yield return null; // workaround to simplify initialization order in multiple derived classes

		while(!IsInited) 
		{
			Init();
			yield return null;
		}
		if(onInitDone != null)
			onInitDone(this);
		yield return null;
		if(disableOnInitDone)
		{
			Utility.inChildrenOnly = true;
			Utility.DisableUIElementInChildren(gameObject, true);
			Utility.inChildrenOnly = false;
		}
		initInProgress = false;
	}

	public void InitCoroutine(bool lateInit = false)
	{
		// Blocks a second start while one is running; OnInitSubscreen clears the flag when it
		// finishes.
		if(initInProgress)
			return;
		initInProgress = true;
		StartCoroutine(OnInitSubscreen());
	}
	
	protected override void OnDestroy()
	{
		onInitDone = null;
		base.OnDestroy();
	}

	public Coroutine RequestAnimateIn()
	{
		// A second request made before the pending fade-in starts returns null instead of queuing
		// another fade.
		if(!animInRequested)
		{
			animInRequested = true;
			return StartCoroutine(waitForDoneLoading());
		} else
			return null;
	}

	public Coroutine RequestAnimateOut()
	{
		// Overrides of DoAnimateOut must return a Coroutine for this cast to succeed.
		return (Coroutine)DoAnimateOut();
	}

	IEnumerator waitForDoneLoading()
	{
		while(!IsInited) yield return null;
		if(animInRequested)
		{
			animInRequested = false;
			yield return DoAnimateIn();
		}
	}

	protected virtual YieldInstruction DoAnimateIn()
	{
		return StartCoroutine(FadeIn());
	}
	
	protected virtual YieldInstruction DoAnimateOut()
	{
		return StartCoroutine(FadeOut());
	}
	
	protected IEnumerator FadeIn()
	{
		Utility.inChildrenOnly = true;
		Utility.RestoreDisabledUIElementInChildren(gameObject);
		Utility.RestoreHiddenUIElementInChildren(gameObject);
		// The fade takes fadingAnimTime, or 0.01 s on the Performance quality setting, and the
		// static Utility.inChildrenOnly flag is reset right after. The coroutine ends in the same
		// frame it starts.
		Utility.FadeUIInChildren(gameObject, true, GameManager.GetGameQualitySetting() != GameManager.GameQualitySetting.Performance ? fadingAnimTime : 0.01f);
		Utility.inChildrenOnly = false;
		yield break;
	}
	
	protected IEnumerator FadeOut()
	{
		Utility.inChildrenOnly = true;
		Utility.FadeUIInChildren(gameObject, false, GameManager.GetGameQualitySetting() != GameManager.GameQualitySetting.Performance ? fadingAnimTime : 0.01f);
		Utility.DisableUIElementInChildren(gameObject, true, true);
		Utility.HideUIElementInChildren(gameObject, true, true);
		Utility.inChildrenOnly = false;
		yield break;
	}
}
