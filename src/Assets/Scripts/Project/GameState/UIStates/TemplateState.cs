/*
 * A minimal game-state skeleton. Static accessors find or create the host object under the
 * GameStateManager, attach the single TemplateState component, and cache the TemplateMenu scene
 * object and its UITemplateScreen. Adding the state runs Load as a coroutine, which uses the menu
 * already in the scene or requests it from LoadFromScene; OnLoad then starts the screen's
 * initialisation. Suspend and resume pass through to the screen's animations, and PushMe and PopMe
 * show or hide the shared instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TemplateState : GameState {
	private const string uiScreenName = "TemplateMenu";
	private static UITemplateScreen _uiScreen;
	private static GameObject _stateObj;
	private static GameObject _screenObj;
	
	private static TemplateState instance = null;
	/// <summary>
	/// The host object is parented under the GameStateManager only when the cache is first filled.
	/// </summary>
	public static GameObject Obj {
		get {
			string uiStateName = "TemplateState";
			if (_stateObj == null) {
				_stateObj = GameObject.Find (uiStateName);
				if (_stateObj == null) {
					_stateObj = new GameObject (uiStateName);
				}
				_stateObj.transform.parent = GameStateManager.Instance.transform;
			}
			return _stateObj;
		}
	}
	public static TemplateState Instance {
		get {
			if (instance == null) {
				instance = Obj.GetComponent<TemplateState> ();
				if (instance == null) {
					instance = Obj.AddComponent<TemplateState> ();
				}
			}
			return instance;
		}
	}

	public static GameObject UIScreenObj {
		get {
			
			if(_screenObj == null)
			{
				_screenObj = GameObject.Find(uiScreenName);
			}
			return _screenObj;
		}
	}
	/// <summary>
	/// Returns null until TemplateMenu exists in the scene, and the search is repeated on every
	/// access until then.
	/// </summary>
	public static UITemplateScreen UIScreen 
	{
		get
		{
			if( _uiScreen == null && UIScreenObj != null )
			{
				_uiScreen = UIScreenObj.GetComponent<UITemplateScreen>();
			}
			return _uiScreen;
		}
	}
	
	/// <summary>
	/// Destroys the menu object and clears its cache, so the next UIScreenObj access searches the
	/// scene again.
	/// </summary>
	public void Destroy()
	{
		if(_screenObj != null)
		{
			Destroy(_screenObj);
		}
		_screenObj = null;
		
	}
	
	public static void PushMe(ITouchable sender)
	{
		Instance.show();
	}
	
	
	public static void PopMe(ITouchable sender)
	{
		Instance.hide();
	}
	
	public override void Awake()
	{
		base.Awake();
	}
	public override void OnDestroy() {
		base.OnDestroy();
	}
	/// <summary>
	/// Returning the coroutine lets the state manager wait until the menu has been found or loaded.
	/// </summary>
	public override UnityEngine.YieldInstruction OnAdd() {
		return StartCoroutine(Load());
	}
	
	public IEnumerator Load() {
		if (UIScreenObj != null)
		{
			OnLoad(UIScreenObj);
		}
		else
		{
			yield return LoadFromScene.Request(uiScreenName, uiScreenName, OnLoad, false, true);
		}
	}
	/// <summary>
	/// Called directly or as the LoadFromScene callback. It initialises the screen found through
	/// UIScreen, not the object passed in.
	/// </summary>
	public void OnLoad(GameObject obj)
	{
		UIScreen.InitCoroutine(false);
	}
	
	public override UnityEngine.YieldInstruction OnRemove() {
		return StartCoroutine(OnRemoveRoutine());
	}
	public IEnumerator OnRemoveRoutine()
	{
		
		yield return null;
	}
	
	/// <summary>
	/// Returning null when there is no screen lets the manager go on without waiting.
	/// </summary>
	public override UnityEngine.YieldInstruction OnSuspend() {
		if(UIScreen==null) 
			return null;
		
		return UIScreen.RequestAnimateOut();
		
	}
	public override UnityEngine.YieldInstruction OnResume() {
		if(UIScreen==null) 
			return null;
		
		return UIScreen.RequestAnimateIn();	
	}
	
}
