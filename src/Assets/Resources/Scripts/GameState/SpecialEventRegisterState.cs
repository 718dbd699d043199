/*
 * Drives a registration screen for the current special event, with a name field, an email field,
 * an OK button that stays grey until the input passes checks, and Later and Facebook buttons.
 * OnGUI captures typing into invisText through a hidden text field. Each frame, Update copies that
 * text into the field named by kbFocus and recolours the fields and the OK button. OK stores the
 * email, marks the user registered, closes the screen and runs continueRoutine, whose action the
 * caller picks through continueAction before pushing this state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class SpecialEventRegisterState : GameState
{
	const string uiScreenName = "SpecialEventRegisterMenu"; 
	static SpecialEventRegisterState instance = null;
	static UISpecialEventRegisterScreen _uiScreen;
	static GameObject _stateObj;
	static GameObject _screenObj;			// prefab object that holds ui screen

	/// <summary>
	/// Finds the state's GameObject by class name, or creates it, then parents it under
	/// GameStateManager and caches it in _stateObj.
	/// </summary>
	public static GameObject Obj
	{
		get
		{
			string className = "SpecialEventRegisterState";
			if (_stateObj == null)
			{
				_stateObj = GameObject.Find( className );
				if (_stateObj == null)
				{
					_stateObj = new GameObject( className );
				}
				
				_stateObj.transform.parent = GameStateManager.Instance.transform;
			}
			return _stateObj;
		}
	}
	
	/// <summary>
	/// Gets the component from Obj, adding one on first use, so the static button handlers have an
	/// instance to start coroutines on.
	/// </summary>
	public static	SpecialEventRegisterState	Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Obj.GetComponent<SpecialEventRegisterState>();
				if (instance == null)
				{
					instance = Obj.AddComponent<SpecialEventRegisterState>();
				}
			}
			return instance;
		}
	}
	
	public static GameObject UIScreenObj
	{
		get
		{
			if (_screenObj == null)
			{
				_screenObj = GameObject.Find(uiScreenName);
			}
			
			return _screenObj;
		}
	}
	
	public static UISpecialEventRegisterScreen UIScreen
	{
		get
		{
			if (_uiScreen == null && UIScreenObj != null)
			{
				_uiScreen = UIScreenObj.GetComponent<UISpecialEventRegisterScreen>();
			}
			return _uiScreen;
		}
	}

	/// <summary>
	/// Set before PushMe: "RetryGame" or "ExitGame" make continueRoutine act after OK or Later,
	/// while null or any other value does nothing.
	/// </summary>
	public static string continueAction;
	enum KBFocus{
		NONE,
		NAME,
		EMAIL,
	};
	/// <summary>
	/// Names the field that receives keyboard text; NONE stops OnGUI from capturing keys.
	/// </summary>
	static KBFocus kbFocus = KBFocus.NONE;
	
	/// <summary>
	/// Holds the text typed since the last field touch; OnGUI writes it and Update copies it into
	/// the focused field.
	/// </summary>
	static string invisText = string.Empty;

	public static void OnFBBtn(ITouchable sender)
	{
		PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, null);
	}

	public static  void OnOKBtn(ITouchable sender)
	{
		kbFocus = KBFocus.NONE;
		// send info to server
		PluginManager.Instance.setEmail(UIScreen.EmailField.text);
		SpecialEventManager.Instance.UserRegistered = true;
		// A score is submitted only if a best entry for this event was saved, under the same key
		// format the status screen reads.
		if(StringExtensions.SaveExists("SE-BestEntry-" + SpecialEventManager.Instance.eventName))
		{
			ScoreManager.Instance.SubmitForSpecialEvent();
		}
		PopMe(sender);
		Instance.StartCoroutine(Instance.continueRoutine());
	}
	
	/// <summary>
	/// For RetryGame the loading view is shown before the message is sent down and hidden after it,
	/// so the restart happens behind it.
	/// </summary>
	public System.Collections.IEnumerator continueRoutine()
	{
		if (continueAction != null)
		{
			if (continueAction == "RetryGame")
			{
				yield return LoadingView.Instance.showView();
				sendGameMessageDown("RetryGame");
				yield return LoadingView.Instance.hideView();
			}
			else if (continueAction == "ExitGame")
			{
				Instance.sendGameMessageDown("ExitGame");
			}
		}
	}
	
	public static void OnLaterBtn(ITouchable sender)
	{
		PopMe(sender);
		Instance.StartCoroutine(Instance.continueRoutine());
	}

	public static void OnNameFieldTouched(ITouchable sender)
	{
		// Clearing the buffer makes the next Update show the field as a single space, so touching
		// a field discards what it held.
		invisText = string.Empty;
		kbFocus = KBFocus.NAME;
	}

	public static void OnEmailFieldTouched(ITouchable sender)
	{
		invisText = string.Empty;
		kbFocus = KBFocus.EMAIL;
	}

	string getKeyboardString()
	{
		return invisText;
	}
	
	/// <summary>
	/// call to free memory associated with this ctrler
	/// </summary>
	public void Destroy()
	{
		// destroy what we instantiated
		if (_screenObj != null)
		{
			Destroy(_screenObj);
        }
		
		// Clearing the reference makes UIScreenObj search the scene again on its next use.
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
	
	public void Update()
	{
		if (UIScreen == null || !UIScreen.IsInited)
		{
			return;
		}
		
		// Only enable OK button if name and email are valid.
		if (UIScreen.NameField.text.Length > 2 && IsValidEmail(UIScreen.EmailField.text))
		{
			UIScreen.OKBtn.btn.color = Color.white;
			UIScreen.OKBtn.gameObject.DisableUIElementInChildren(false);  // sets wasDisabled to false in UIElementGO
		}
		else
		{
			UIScreen.OKBtn.btn.color = Color.gray;
			UIScreen.OKBtn.gameObject.DisableUIElementInChildren(true);   // sets wasDisabled to true in UIElementGO
		}

		// Fields are recoloured only when both sit under a UIButtonGO; an unfocused field still
		// holding the single-space placeholder is switched to "--" here.
		if(UIScreen.NameField.Parent().GetComponent<UIButtonGO>() != null &&
			UIScreen.EmailField.Parent().GetComponent<UIButtonGO>() != null)
		{
			if(kbFocus == KBFocus.NAME){
				UIScreen.NameField.Parent().GetComponent<UIButtonGO>().btn.color = UIScreen.focusedColor;
			} else {
				if(UIScreen.NameField.text == " "){
					UIScreen.NameField.text = "--";
					UIScreen.NameField.resetText();
				}
				
				UIScreen.NameField.Parent().GetComponent<UIButtonGO>().btn.color = UIScreen.unfocusedColor;
			}
			
			if(kbFocus == KBFocus.EMAIL){
				UIScreen.EmailField.Parent().GetComponent<UIButtonGO>().btn.color = UIScreen.focusedColor;
			} else {
				if(UIScreen.EmailField.text == " "){
					UIScreen.EmailField.text = "--";
					UIScreen.EmailField.resetText();
				}
				
				UIScreen.EmailField.Parent().GetComponent<UIButtonGO>().btn.color = UIScreen.unfocusedColor;
			}
		}
		
		// An empty buffer is shown as a single space, which marks the field as untouched once
		// focus moves away.
		if(kbFocus == KBFocus.NAME){
			if(getKeyboardString().Length == 0){
				UIScreen.NameField.text = " ";
			} else {
				UIScreen.NameField.text = getKeyboardString();
			}
			
			UIScreen.NameField.resetText();
		}
		
		if(kbFocus == KBFocus.EMAIL){
			if(getKeyboardString().Length == 0){
				UIScreen.EmailField.text = " ";
			} else {
				UIScreen.EmailField.text = getKeyboardString();
			}

			UIScreen.EmailField.resetText();
		}
	}

	void OnGUI()
	{
		// If neither text field is clicked, then do not check for key input.
		if(kbFocus == KBFocus.NONE)
			return;

		Event e = Event.current;
		// Return submits only if OK is enabled, and Tab moves from name to email, clearing the
		// buffer. Other keys go to a 1x1 text field with clear text that is refocused on every GUI
		// event so it keeps receiving input.
		if(e.keyCode == KeyCode.Return)
		{	
			if(UIScreen.OKBtn.enabled)
				OnOKBtn(null);
		}
		else if(e.keyCode == KeyCode.Tab && kbFocus == KBFocus.NAME)
		{
			OnEmailFieldTouched(null);
		}
		else
		{
			GUIStyle myNewStyle = new GUIStyle();
			myNewStyle.onFocused.background = null; 
			myNewStyle.onFocused.textColor = Color.clear; 
			GUI.SetNextControlName("InvisTextField");
			invisText = GUI.TextField ( new Rect (0, 0, 1, 1 ), invisText, myNewStyle);
			GUI.FocusControl ("InvisTextField");
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override YieldInstruction OnAdd()
	{
		return StartCoroutine(Load());
	}

	/// <summary>
	/// If the screen object is already in the scene it is initialised at once; otherwise it is
	/// loaded from a scene of the same name, with OnLoad as the callback.
	/// </summary>
	public System.Collections.IEnumerator Load()
	{
		if (UIScreenObj != null)
		{
			OnLoad(UIScreenObj);
		}
		else
		{
			yield return LoadFromScene.Request(uiScreenName, uiScreenName, OnLoad);
		}
	}
	
	public void OnLoad(GameObject obj)
	{
		UIScreen.InitCoroutine();
	}
	
	public override YieldInstruction OnRemove()
	{
		return StartCoroutine(OnRemoveRoutine());
	}
	
	public System.Collections.IEnumerator OnRemoveRoutine()
	{
		// Restores normal time scale on removal, then waits one frame.
		Time.timeScale = 1.0f;
		yield return null;
	}
	
	public override YieldInstruction OnSuspend()
	{
		if (UIScreen == null)
		{
			return null;
		}
		
		return UIScreen.RequestAnimateOut();
	}

	public override YieldInstruction OnResume()
	{
		if (UIScreen == null)
		{
			return null;
		}
		
		// Each resume starts with no field focused and OK disabled until Update checks the input
		// again.
		kbFocus = KBFocus.NONE;
		
		// sets wasDisabled to true in UIElementGO
		UIScreen.OKBtn.gameObject.DisableUIElementInChildren(true);   
		return UIScreen.RequestAnimateIn();
	}
	
	public bool IsValidEmail(string strIn)
	{
		if (string.IsNullOrEmpty(strIn))
		{
			return false;
		}

		// Return true if strIn is in valid e-mail format.
		return Regex.IsMatch(strIn, @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" + 
			@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase);
	}
}
