/*
 * Shows the credits menu as a game state. Static accessors find or create the "CreditsState" host
 * object and its component, and find the "CreditsMenu" screen and its UICreditsScreen, caching
 * each result. Adding the state either initialises a screen that already exists or loads the
 * CreditsMenu scene, with OnLoad as the callback. Suspend and resume return the screen's
 * animation, so the caller can wait on it. PushMe and PopMe go through the base show and hide,
 * which push and pop the manager's stack.
 */
using UnityEngine;
using System.Collections;

public  class CreditsState : GameState
{
	//***** FIELDS
	
	static UICreditsScreen      _uiScreen;
	static GameObject           _stateObj;
	static GameObject           _screenObj;
	const  string uiScreenName = "CreditsMenu";
	
	static CreditsState instance = null;

	//***** Properties

	// Singleton
	public static  GameObject Obj
	{
		get {
			// Reuses an object already named "CreditsState" before creating one, so a scene that
			// contains the host keeps a single copy.
			if( _stateObj == null ) {
				const string objectName = "CreditsState";
				_stateObj = GameObject.Find( objectName );
				if (_stateObj == null) {
                    _stateObj = new GameObject(objectName);
                }
			} 
			return _stateObj;
		}
	}
	
	public static  CreditsState Instance {
		get {
			if (instance==null) {
                instance = Obj.GetComponent<CreditsState>();
                if (instance==null) {
                    instance = Obj.AddComponent<CreditsState>();
                }
            }
			return instance;
		}
	}

	// Gets the ui screen object
	public static GameObject UIScreenObj {
		get {
			if( _screenObj == null ) {
				_screenObj = GameObject.Find( uiScreenName );
			}
			return _screenObj;
		}
	}

	// ui component Accessor 
	public static UICreditsScreen UIScreen {
		get { 
			// Stays null while the menu object is absent, so callers such as OnSuspend must
			// null-check it.
			if( _uiScreen == null && UIScreenObj != null ) {
				_uiScreen = UIScreenObj.GetComponent<UICreditsScreen>();
			}
			return _uiScreen;
		}
	}
	
	//***** METHODS

	// Unload Scene
	public void Destroy() {
		if( _screenObj != null ) {
			Object.Destroy( _screenObj );
		}
		// The cached object is cleared even if it was already destroyed, so the next UIScreenObj
		// access searches the scene again.
		_screenObj = null;
    }

	public static  void PushMe(ITouchable sender)
	{
		Instance.show();
	}
	
	public static  void PopMe(ITouchable sender)
	{
		Instance.hide();
	}


    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override YieldInstruction OnAdd()
    {
        return StartCoroutine( Load() );
    }

    // Load Scenes
    public IEnumerator Load() {
        if( UIScreenObj != null ) {
            OnLoad( UIScreenObj );
        } else {
            // Yielding the request makes OnAdd's returned coroutine finish only after the scene
            // request completes.
            yield return LoadFromScene.Request ( uiScreenName, uiScreenName, OnLoad, false );
        }
    }

    // On Load Ui
    public void OnLoad( GameObject obj ) {
        // Initialisation is started here rather than in Load, so it runs both when the screen was
        // found and when it arrived through the scene request.
        UIScreen.InitCoroutine(false);
    }

    public override YieldInstruction OnRemove()
    {
        return StartCoroutine(OnRemoveRoutine());
    }

    public IEnumerator OnRemoveRoutine()
    {
        yield return null;
    }

    public override YieldInstruction OnSuspend()
    {
        if (UIScreen == null)
            return null;

        return UIScreen.RequestAnimateOut();
    }

    public override YieldInstruction OnResume()
    {
        if (UIScreen == null)
            return null;

        return UIScreen.RequestAnimateIn();
    }
	
	
	public void Update()
	{
	}
}
