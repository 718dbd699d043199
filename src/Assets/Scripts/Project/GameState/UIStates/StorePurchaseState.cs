/*
 * Runs a store-purchase screen as a game state. Static accessors find or create the state's host
 * object under the GameStateManager, attach the one StorePurchaseState component, and cache the
 * StorePurchaseMenu scene object and its UIStorePurchaseScreen. When the state is added, the
 * screen is initialised if needed, and afterInit then removes the restore button and fills the
 * screen from the static purchaseID, so purchaseID must be set before the state is shown. Suspend
 * and resume pass through to the screen's animations, and PushMe and PopMe show or hide the shared
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StorePurchaseState : GameState
{

	private static UIStorePurchaseScreen _storePurchaseScreen;
	private static GameObject obj;
	private static GameObject _storePurchaseMenu;
	/// <summary>
	/// Finds a scene object named StorePurchaseState or creates one, then parents it under the
	/// GameStateManager. The reparenting only happens when the cached reference is empty.
	/// </summary>
	public static GameObject Obj
	{
		get
		{
			if (obj == null)
			{
				obj = GameObject.Find("StorePurchaseState");
				if (obj == null)
				{
					obj = new GameObject("StorePurchaseState");
				}
				obj.transform.parent = GameStateManager.Instance.transform;
			}
			return obj;
		}
	}
	/// <summary>
	/// Read by afterInit and passed to UpdateUIScreen, so callers set it before the state is added.
	/// </summary>
	public static string purchaseID;
	private static StorePurchaseState instance = null;
	/// <summary>
	/// Returns the component already on Obj, or adds one if there is none, so this accessor yields
	/// a single shared instance.
	/// </summary>
	public static StorePurchaseState Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Obj.GetComponent<StorePurchaseState>();
				if (instance == null)
				{
					instance = Obj.AddComponent<StorePurchaseState>();
				}
			}
			return instance;
		}

	}


	/// <summary>
	/// Returns null while StorePurchaseMenu is not in the scene, and the lookup is tried again on
	/// each access until it succeeds.
	/// </summary>
	public static UIStorePurchaseScreen StorePurchaseScreen
	{
		get
		{
			if (_storePurchaseScreen == null && StorePurchaseMenu != null)
			{
				_storePurchaseScreen = StorePurchaseMenu.GetComponent<UIStorePurchaseScreen>();
			}
			return _storePurchaseScreen;
		}
	}
	public static GameObject StorePurchaseMenu
	{
		get
		{
			if (_storePurchaseMenu == null)
			{
				_storePurchaseMenu = GameObject.Find("StorePurchaseMenu");
			}
			return _storePurchaseMenu;
		}
	}

	UIToolKitLoader m_StateUIToolkitLoader = new UIToolKitLoader();

	/// <summary>
	/// Destroys the cached menu object and clears the cache, so the next StorePurchaseMenu access
	/// searches the scene again.
	/// </summary>
	public void Destroy()
	{
		if (_storePurchaseMenu != null)
		{
			Destroy(_storePurchaseMenu);
		}
		_storePurchaseMenu = null;
	}

	public override void Awake()
	{
		base.Awake();
	}
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	/// <summary>
	/// The StorePurchaseMenu object must already be in the scene, since StorePurchaseScreen is used
	/// directly. If the screen is not initialised yet, afterInit is hooked to onInitDone and runs
	/// when InitCoroutine finishes; otherwise afterInit runs at once.
	/// </summary>
	public override YieldInstruction OnAdd()
	{
		if (!StorePurchaseScreen.IsInited)
		{
			StorePurchaseScreen.onInitDone += afterInit;
			StorePurchaseScreen.InitCoroutine(false);
		}
		else
		{
			afterInit(StorePurchaseScreen);
		}
		return null;
	}

	/// <summary>
	/// Loads the state's toolkits first. It then uses the menu if it is already in the scene, or
	/// asks LoadFromScene for it by name and waits on that request.
	/// </summary>
	public IEnumerator LoadStorePurchaseMenu()
	{
		m_StateUIToolkitLoader.LoadToolkits();
		if (StorePurchaseMenu != null)
		{
			OnLoadStorePurchaseMenu(StorePurchaseMenu);
		}
		else
		{
			yield return LoadFromScene.Request("StorePurchaseMenu", "StorePurchaseMenu", OnLoadStorePurchaseMenu, false, true);

		}
	}


	public void OnLoadStorePurchaseMenu(GameObject obj)
	{
	}
	/// <summary>
	/// Runs once the screen is initialised. The restore button is destroyed before the screen is
	/// filled from purchaseID.
	/// </summary>
	public void afterInit(UISubscreen subscreen)
	{
		if(StorePurchaseScreen.RestoreBtn != null)
		{
			Destroy(StorePurchaseScreen.RestoreBtn.gameObject);
		}
		StorePurchaseScreen.UpdateUIScreen(purchaseID);
	}

	/// <summary>
	/// Unloads the toolkits inside a coroutine, so the state manager can wait on it.
	/// </summary>
	public override YieldInstruction OnRemove()
	{
		return StartCoroutine(OnRemoveRoutine());
	}
	public IEnumerator OnRemoveRoutine()
	{
		m_StateUIToolkitLoader.UnloadToolkits();
		yield return null;
	}


	/// <summary>
	/// Returns null when there is no screen, so the manager does not wait; otherwise it returns the
	/// screen's animate-out instruction.
	/// </summary>
	public override YieldInstruction OnSuspend()
	{
		if (StorePurchaseScreen == null)
			return null;

		return StorePurchaseScreen.RequestAnimateOut();
	}
	public override YieldInstruction OnResume()
	{
		if (StorePurchaseScreen == null)
			return null;

		return StorePurchaseScreen.RequestAnimateIn();
	}

	/// <summary>
	/// Hides this state first, then pushes a notification whose theme flag is the opposite of
	/// UIStorePurchaseScreen.use_Black_panel.
	/// </summary>
	public void onTouchOK(ITouchable sender)
	{
		PopMe(sender);
		PopupState.CreateAndPushNotification(" ", "[NoWebPurchasesDesc]",!(UIStorePurchaseScreen.use_Black_panel));
	}

	/// <summary>
	/// Passing true hides and disables the OK, cancel and back buttons; passing false brings them
	/// back.
	/// </summary>
	void HideControls(bool hide)
	{
		Utility.HideNDisableUIElementInChildren(this, StorePurchaseScreen.OKBtn.gameObject, hide);
		Utility.HideNDisableUIElementInChildren(this, StorePurchaseScreen.CancelBtn.gameObject, hide);
		Utility.HideNDisableUIElementInChildren(this, StorePurchaseScreen.BackBtn.gameObject, hide);
	}

	/// <summary>
	/// Turns the controls back on before hiding the state. The failure handlers only turn the
	/// controls back on and leave the screen open.
	/// </summary>
	void PurchaseSuccessful()
	{
		HideControls(false);
		PopMe(null);
	}

	void PurchaseFailed()
	{
		HideControls(false);
	}

	void RestoreSuccessful()
	{
		HideControls(false);
		PopMe(null);
	}
	void RestoreFailed(string errorMsg)
	{
		HideControls(false);
	}

	public void onTouchCancel(UIButton sender)
	{
		PopMe(sender);
	}

	public static void PushMe(ITouchable sender)
	{
		Instance.show();
	}

	public static void PopMe(ITouchable sender)
	{
		Instance.hide();
	}

	public void Update()
	{
	}

	public void onTouchRestore()
	{
	}
}
