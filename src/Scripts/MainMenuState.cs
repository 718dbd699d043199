/*
 * Drives the game's main menu as a GameState. OnAdd runs addMainScene: it loads the "common" and
 * "mainmenu" resource lists and the UI toolkits, then finds or requests MainMenuRoot, NewsFeedBar
 * and four subscreens, and polls AllSubscreenLoaded until every subscreen is loaded and inited.
 * Only then does it reveal the quick links and news feed and set up the special-event button.
 * While skipUpdate is false, Update either pushes a forced level select or plays the "coming soon"
 * badge animation. UpdateSpin turns SubscreenRoot on drag and snaps it to the nearest subscreen
 * angle. OnRemove, OnSuspend and OnResume tear down, animate out and animate back in.
 */
#define PLAY_AUDIO

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuState : GameState
{
	/// <summary>
	/// Values for m_forceLevelSelectOnLoad. Update turns 1 or 2 into a level select push and then
	/// writes 3, so the push happens once. The badge animation only runs while the value is 0.
	/// </summary>
	public const int NO_LEVEL_SELECT_FORCE_ON_LOAD = 0;
	public const int FORCE_BALCONYSHOT_LEVEL_SELECT_ON_LOAD = 1;
	public const int FORCE_STREETSTYLE_LEVEL_SELECT_ON_LOAD = 2;
	public const int FORCING_LEVEL_SELECT_LOAD = 3;

	private GameObject m_CommonResources;
	private GameObject m_Resources;

	/// <summary>
	/// Toolkits for every layer the menu draws on. Several entries share one texture file ("fe",
	/// "panel", "splashes") but get a distinct name and layer. addMainScene loads them, and
	/// OnRemoveRoutine does not unload them.
	/// </summary>
	UIToolKitLoader m_GeneralUIToolkitLoader = new UIToolKitLoader(new UIToolKitLoader.ToolkitInfo[] {
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkitLayer"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE1", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkitLayer+1"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE2", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkitLayer+2"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE3", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkitLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE4", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkitLayer+4"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE3D", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkit3DLayer"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE3Ditems", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkit3DLayer+1"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "panel", m_Filename = "panel", m_Alpha = true, m_Layer = "UIToolkit3DLayer+1"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "panel2", m_Filename = "panel", m_Alpha = true, m_Layer = "UIToolkit3DLayer+2"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "splashes", m_Filename = "splashes", m_Alpha = true, m_Layer = "UIToolkit3DLayer+2"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "splashes2", m_Filename = "splashes", m_Alpha = true, m_Layer = "UIToolkit3DLayer+4"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE3Ditems2", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkit3DLayer+2"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE3Ditems3", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkit3DLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE3Ditems4", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkit3DLayer+4"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "CommonFE3Ditems5", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkit3DLayer+5"},

		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit", m_FontName = "MenuMedium", m_Layer = "UIToolkitLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit1", m_FontName = "MenuMedium", m_Layer = "UIToolkitLayer+1"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit4", m_FontName = "MenuMedium", m_Layer = "UIToolkitLayer+4"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkitSmall", m_FontName = "MenuSmall", m_Layer = "UIToolkitLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DSmal", m_FontName = "MenuSmall", m_Layer = "UIToolkit3DLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DMedium", m_FontName = "MenuMedium", m_Layer = "UIToolkit3DLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DBig", m_FontName = "MenuLarge", m_Layer = "UIToolkit3DLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DBig2shadow", m_FontName = "MenuLarge2", m_Layer = "UIToolkit3DLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DSmall2", m_FontName = "MenuSmall2", m_Layer = "UIToolkit3DLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DMedium2", m_FontName = "MenuMedium2", m_Layer = "UIToolkit3DLayer+3"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DBig2", m_FontName = "MenuLarge2", m_Layer = "UIToolkit3DLayer+6"},		
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DPopupLarge", m_FontName = "MenuLarge", m_Layer = "UIToolkit3DLayer+6"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DPopupMedium", m_FontName = "MenuMedium", m_Layer = "UIToolkit3DLayer+6"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DPopupSmall5", m_FontName = "MenuSmall", m_Layer = "UIToolkit3DLayer+5"},
		new UIToolKitLoader.ToolkitInfo(){m_Name = "TextToolkit3DPopupSmall6", m_FontName = "MenuSmall", m_Layer = "UIToolkit3DLayer+6"},

		new UIToolKitLoader.ToolkitInfo(){m_Name = "FrontEndForeground3Ditems", m_Filename = "fe", m_Alpha = true, m_Layer = "UIToolkit3DLayer+2"},

		new UIToolKitLoader.ToolkitInfo(){m_Name = "AchievementIcons", m_Filename = "achievements", m_Alpha = true, m_Layer = "UIToolkit3DLayer+2"},	
	});

	/// <summary>
	/// Background toolkit owned by this state. It is loaded in addMainScene and unloaded in
	/// OnRemoveRoutine.
	/// </summary>
	UIToolKitLoader m_StateUIToolkitLoader = new UIToolKitLoader(new UIToolKitLoader.ToolkitInfo[] {
		new UIToolKitLoader.ToolkitInfo(){m_Name = "FrontendBackground", m_Filename = "FrontendBackground", m_Layer ="UIToolkit3DLayer"},
	});

	// UI OBJECT
	private static GameObject m_MainMenuRoot = null;
	/// <summary>
	/// These are static, so every MainMenuState instance shares them. The two arrays are indexed by
	/// eUISubscreen and sized SUBSCREEN_MAX, which gives four slots.
	/// </summary>
	private static GameObject m_SubscreenRoot = null;
	private static GameObject m_NewsFeedBar = null;
	private static UISubscreen[] m_Subscreens = new UISubscreen[(int)eUISubscreen.SUBSCREEN_MAX];
	private static GameObject[] m_SubscreenPanels = new GameObject[(int)eUISubscreen.SUBSCREEN_MAX];

	// subscreen reference
	public UISubscreen Quicklinks 
	{
		// The value is cached lazily. It returns null until OnLoadSubscreen fills the QUICKLINKS
		// slot, and a null result is not cached, so the next call looks again.
		get 
		{ 
			if(_Quicklinks == null)
				_Quicklinks = m_Subscreens[(int)eUISubscreen.QUICKLINKS];
			return _Quicklinks; 
		}
	}
	
	/// <summary>
	/// Caches for the subscreen properties. Once set, each one keeps its reference even if the
	/// array slot changes later.
	/// </summary>
	private UISubscreen _Quicklinks;
	private UILeaderboard _Leaderboard;
	private UIAchievements _Achievements;
	private UIUserAccount _UserAccount;
	private RSSNewsFeed _NewsFeed;

	private GameObject PlayBtnPrefab;

	private bool m_SubscreensLoaded;

	public UILeaderboard Leaderboard
	{
		// The `as` cast gives null if the slot holds a different component type. That null is not
		// cached.
		get { if (_Leaderboard == null) { _Leaderboard = m_Subscreens[(int)eUISubscreen.LEADERBOARD] as UILeaderboard; } return _Leaderboard; }
	}

	public UIAchievements Achievements
	{
		get { if (_Achievements == null) { _Achievements = m_Subscreens[(int)eUISubscreen.ACHIEVEMENTS] as UIAchievements; } return _Achievements; }
	}

	public UIUserAccount UserAccount
	{
		get { if (_UserAccount == null) { _UserAccount = m_Subscreens[(int)eUISubscreen.USER_ACCOUNT] as UIUserAccount; } return _UserAccount; }
	}

	// The RSS ticker bar
	public RSSNewsFeed NewsFeed
	{
		get
		{
			// Needs m_NewsFeedBar, so OnLoadNewsFeedBarCoroutine assigns that field before it
			// first reads NewsFeed.
			if (_NewsFeed == null && m_NewsFeedBar != null)
			{
				GameObject obj = m_NewsFeedBar.FindImmediateChildByName("NewsFeedTickerBar");
				_NewsFeed = obj.GetComponent<RSSNewsFeed>();
			}
			return _NewsFeed;
		}
	}

	// SINGLETON
	private static GameObject obj = null;
	public static GameObject Obj
	{
		get
		{
			if (obj == null)
			{
				// Reuses a scene object named "MainMenuState" if one exists, otherwise creates it.
				// On first resolution it is parented under the GameStateManager.
				obj = GameObject.Find("MainMenuState");
				if(obj == null){
					obj = new GameObject("MainMenuState");
				}

				obj.transform.parent = GameStateManager.Instance.transform;
			}
			return obj;
		}
	}

	private static MainMenuState instance = null;

	public static MainMenuState Instance
	{
		get
		{
			if (instance == null)
			{
				// The component is looked up on Obj and added only if it is missing. That gives
				// one MainMenuState per Obj.
				instance = MainMenuState.Obj.GetComponent<MainMenuState>();
				if (instance == null)
				{
					instance = MainMenuState.Obj.AddComponent<MainMenuState>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Button callback. The sender is ignored and the singleton is pushed.
	/// </summary>
	public static void PushMe(UIButton sender)
	{
		GameStateManager.Instance.pushState(Instance);
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void Activate()
	{
		this.enabled = true;
		GameStateManager.Instance.pushState(this);
	}

	public void OnLoadMainMenuRoot(GameObject obj)
	{
		// Started by name as a string, so the coroutine can also be stopped by that name.
		StartCoroutine("OnLoadMainMenuRootCoroutine", obj);
	}

	IEnumerator OnLoadMainMenuRootCoroutine(GameObject obj)
	{
		// SubscreenRoot has to be set here before any subscreen is loaded, because OnLoadSubscreen
		// reparents each subscreen under it.
		m_MainMenuRoot = obj;
		m_SubscreenRoot = m_MainMenuRoot.FindChildByName("SubscreenRoot");
		
		// Waits two frames before it reads the 3D UI camera aspect and rescales the background.
		yield return null; yield return null;		
		GameObject bg = m_MainMenuRoot.FindChildByName("Background");
		if ( bg != null)
		{
			// Stretches the background by how much wider the camera is than 4:3 and keeps z at 1.
			// Example: a 16:9 camera has aspect 1.7778, and 1.7778 / 1.3333 = 1.3333, so x and y
			// grow by a third.
			Vector3 scale = bg.transform.localScale * (UI.instance.UICamera3d.aspect / baseAspect); 
			scale.z = 1f;
			bg.transform.localScale = scale;
		}
		
		yield return null;
		Utility.SetAnchorInChildren(obj, true);
	}

	public void OnLoadNewsFeedBar(GameObject obj)
	{
		StartCoroutine(OnLoadNewsFeedBarCoroutine(obj));
	}

	/// <summary>
	/// The bar is anchored and then disabled. AllSubscreenLoaded re-enables NewsFeed once all
	/// subscreens are ready.
	/// </summary>
	IEnumerator OnLoadNewsFeedBarCoroutine(GameObject obj)
	{
		m_NewsFeedBar = obj;
		NewsFeed.InitBarPos();
		yield return null;

		Utility.SetAnchorInChildren(obj, true);
		yield return null;

		NewsFeed.enabled = false;
	}

	public void OnLoadSubscreen(GameObject obj)
	{
		// obj.name must be exactly one of the names from GetSubScreenName. Any other name maps to
		// SUBSCREEN_MAX, which is one past the last array slot.
		eUISubscreen type = GetSubScreenType(obj.name);
		int index = (int)type;
		// The panel is the child named after the subscreen plus "Panel". For example, "QuickLinks"
		// looks for "QuickLinksPanel".
		m_SubscreenPanels[index] = obj.FindImmediateChildByName(obj.name + "Panel");

		obj.transform.parent = m_SubscreenRoot.transform;

		switch(type) {
		case eUISubscreen.LEADERBOARD:
		    m_Subscreens[index] = obj.GetComponent<UILeaderboard>();
		    if (m_Subscreens[index] == null)
			    m_Subscreens[index] = obj.AddComponent<UILeaderboard>();
		    break;
		case eUISubscreen.ACHIEVEMENTS:
		    m_Subscreens[index] = obj.GetComponent<UIAchievements>();
		    if (m_Subscreens[index] == null)
			    m_Subscreens[index] = obj.AddComponent<UIAchievements>();
		    break;
		case eUISubscreen.USER_ACCOUNT:
		    m_Subscreens[index] = obj.GetComponent<UIUserAccount>();
		    if (m_Subscreens[index] == null)
			    m_Subscreens[index] = obj.AddComponent<UIUserAccount>();
		    break;
        // Only QUICKLINKS reaches this case. It always adds a new base UISubscreen rather than
        // looking for an existing one.
        default:
 		   m_Subscreens[index] = obj.AddComponent<UISubscreen>();
		   break;
		}

		if (type == eUISubscreen.QUICKLINKS)
		{
			// Quick links stays active after its init. For German, the info text is switched to
			// word wrap and rebuilt.
			m_Subscreens[index].disableOnInitDone = false;
			if (StringManager.currentLanguage == SystemLanguage.German) 
			{
				UITouchTextGO go = m_Subscreens[index].GetUIGOByName<UITouchTextGO>("InfoTxt");
				go.textWrapMode = UITextLineWrapMode.WORDWRAP;
				go.resetUIText();
				go.resetText();
			}
		}

		// Starts the subscreen's own init. AllSubscreenLoaded later polls its IsInited.
		m_Subscreens[index].InitCoroutine(false);
		
		// Records the subscreen as loaded and visible. HideOtherSubscreens relies on these flags
		// to hide or restore each subscreen only once.
		m_SubscreenLoaded[index] = true;
		m_SubscreenHidden[index] = false;
	}

	static private string GetSubScreenName(eUISubscreen subscreen)
	{
		switch (subscreen)
		{
		case eUISubscreen.QUICKLINKS:
			return "QuickLinks";
		case eUISubscreen.ACHIEVEMENTS:
			return "Achievements";
		case eUISubscreen.LEADERBOARD:
			return "LeaderBoard";
		case eUISubscreen.USER_ACCOUNT:
			return "UserAccount";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Linear search over the enum. An unknown name returns SUBSCREEN_MAX.
	/// </summary>
	static private eUISubscreen GetSubScreenType(string name)
	{
		for (int i = 0; i < (int)eUISubscreen.SUBSCREEN_MAX; i++)
		{
			eUISubscreen type = (eUISubscreen)i;
			if (GetSubScreenName(type) == name)
				return type;
		}
		return eUISubscreen.SUBSCREEN_MAX;
	}

	/// <summary>
	/// Polled every frame by addMainScene. It does nothing until every slot is both loaded and
	/// reports IsInited, and the loop exits at the first slot that fails.
	/// </summary>
	private void AllSubscreenLoaded()
	{
		if (m_SubscreensLoaded)
			return;

		bool allLoaded = true;
		for (int i = 0; i < (int)eUISubscreen.SUBSCREEN_MAX && allLoaded; i++)
		{
			allLoaded &= m_SubscreenLoaded[i];
			allLoaded &= m_Subscreens[i].IsInited;
		}

		if (allLoaded && !m_SubscreensLoaded)
		{
			// Un-hides and re-enables the quick links, news bar and main menu root that stayed
			// hidden during loading, then turns the ticker on.
			Utility.RestoreDisabledUIElementInChildren(Quicklinks.gameObject);
			Utility.RestoreDisabledUIElementInChildren(m_NewsFeedBar);
			Utility.RestoreHiddenUIElementInChildren(m_MainMenuRoot);
			Utility.RestoreHiddenUIElementInChildren(m_NewsFeedBar);
			NewsFeed.enabled = true;

			SubscreenFrustumCulling();

			// The subscreen width comes from the leaderboard's UIElement. UpdateMove uses it to
			// clamp how far SubscreenRoot can slide.
			UIElement element = m_Subscreens[(int)eUISubscreen.LEADERBOARD].gameObject.GetComponent<UIElement>();
			if (element != null)
			{
				subscreenSize = element.uiObject.width;
			}

			// Starts on quick links and hides the other three subscreens.
			targetSubscreen = (int)eUISubscreen.QUICKLINKS;
			Utility.UpdateTransformInChildren(m_SubscreenRoot, true);
			HideOtherSubscreens();

			m_SubscreensLoaded = true;
		}
	}

	/// <summary>
	/// The declaration order fixes the array indices: LEADERBOARD is 0 and QUICKLINKS is 3.
	/// SUBSCREEN_MAX is the count, 4.
	/// </summary>
	public enum eUISubscreen
	{
		LEADERBOARD,
		ACHIEVEMENTS,
		USER_ACCOUNT,
		QUICKLINKS,
		SUBSCREEN_MAX,
	}

	[HideInInspector]
	public bool subscreenTouched = false;
	[HideInInspector]
	public float subscreenSize = 0f;
	[HideInInspector]
	public int targetSubscreen = 0;
	
	/// <summary>
	/// Drag state for UpdateSpin: the current per-frame yaw drive, the flick latch, the lock set
	/// after snapping, and the angles being snapped between.
	/// </summary>
	private float deltaInputPosition = 0f;	
	private float deltaTimeThreshold = 0f;
	private bool isflicking = false;
	private bool isPageLocked = false;
	private float targetAngle;
	private float currentAngle;
	private float maxAngle;
	private float minAngle;

	// CAMERA ORIG. ASPECT RATIO
	float baseAspect = 1.3333334f;

	/// <summary>
	/// Yaw angle of each subscreen, indexed by eUISubscreen. UpdateSpin snaps to these values, and
	/// InitSpin takes its bounds from the QUICKLINKS and LEADERBOARD entries.
	/// </summary>
	private float[] m_SubscreenAngles = new float[(int)eUISubscreen.SUBSCREEN_MAX];
	private bool[] m_SubscreenLoaded = new bool[(int)eUISubscreen.SUBSCREEN_MAX]; // has the corresponding subscreen been loaded ?
	private bool[] m_SubscreenHidden = new bool[(int)eUISubscreen.SUBSCREEN_MAX]; // is the corresponding subscreen hidden ?

	public bool spinLayout = true; 
	/// <summary>
	/// The default 0.04 equals what InitSpin computes for a screen 1024 pixels wide.
	/// </summary>
	private float rotationMultiplier = 0.04f;
	private float deltaInputDragging = 0.05f;
	private float deltaPositionMin = 30;
	private float flickTimeThreshold = 0.5f;
	private float flickDPosThreshold = 10;
	private float angleTreshold = 2;
	private bool stayInRange = true;

	private bool skipUpdate;
	private bool justAdded = true;

	private Vector3 newsFeedOrigin;

	
	/// <summary>
	/// skipUpdate stays true from the start of addMainScene until after its startup delay, so
	/// nothing here runs while the menu is being built.
	/// </summary>
	private void Update()
	{
		if (skipUpdate) 
		{
			return;
		}
		
		if ( m_forceLevelSelectOnLoad == FORCE_BALCONYSHOT_LEVEL_SELECT_ON_LOAD )
		{
			LaunchBalconyShot(null);
			m_forceLevelSelectOnLoad = FORCING_LEVEL_SELECT_LOAD; 
		}
		else if ( m_forceLevelSelectOnLoad == FORCE_STREETSTYLE_LEVEL_SELECT_ON_LOAD )
		{
			LaunchFreeStyle(null);
			m_forceLevelSelectOnLoad = FORCING_LEVEL_SELECT_LOAD; 
		}
		else if ( m_forceLevelSelectOnLoad == NO_LEVEL_SELECT_FORCE_ON_LOAD && Quicklinks != null && comingSoonVisible)
		{
			// Badge timeline in seconds. From 0 to 1 it fades in, with alpha eased quintically and
			// scale eased elastically. From 1 to 2.5 it holds. From 2.5 to 3.5 it fades and
			// shrinks. After 3.5 it is hidden and stops. Example: at 3.0 both alpha and scale
			// equal 1 − easeOut(0.5).
			comingSoonFadeTime += Time.deltaTime;
			
			UITextureGO badge = Quicklinks.GetUIGO<UITextureGO>("ComingSoonImg");
			UITextGO text = Quicklinks.GetUIGO<UITextGO>("ComingSoonImg/Txt");
			// The badge starts hidden from addMainScene, so it is unhidden the first frame it
			// animates.
			if (badge.texture.hidden)
			{
				badge.gameObject.HideUIElementInChildren(false, true);
			}
			
			float alpha;
			float scale;
			
			if (comingSoonFadeTime < 1.0f)
			{
				alpha = Easing.Quintic.easeOut(comingSoonFadeTime);
				scale = Tweens.rpElasticEaseOut(comingSoonFadeTime);
			}
			else if (comingSoonFadeTime < 2.5f)
			{
				alpha = 1f;
				scale = 1f;
			}
			else if (comingSoonFadeTime < 3.5f)
			{
				alpha = 1f - Easing.Quintic.easeOut((comingSoonFadeTime-2.5f));
				scale = 1f - Easing.Quintic.easeOut((comingSoonFadeTime-2.5f));
			}
			else
			{
				alpha = 0f;
				scale = 0f;
				// Ends the animation. The next showComingSoonBadge call restarts it from 0.
				comingSoonVisible = false;
				badge.gameObject.RestoreHiddenUIElementInChildren();
			}
			
			Color color = badge.texture.color;
			color.a = alpha;
			badge.texture.color = color;
			color = text.uitextI.color;
			color.a = alpha;
			text.uitextI.color = color;
			
			badge.transform.localScale = Vector3.one * scale;
			text.transform.localScale = Vector3.one * scale;
			
			text.resetText();
			
		}
		else
		{
		}
	}

	/// <summary>
	/// Slides SubscreenRoot horizontally by the frame's touch delta. It is clamped between 0 and
	/// −subscreenSize × 3. Example: a width of 400 gives a left bound of −1200, which shows the
	/// last of the four subscreens.
	/// </summary>
	private void UpdateMove()
	{
		if (!m_SubscreensLoaded)
			return;

		if (!Utility.I.IsInputTouched)
			return;

		deltaInputPosition = Utility.I.InputDeltaPosition.x;

		if (deltaInputPosition == 0 || m_SubscreenRoot == null)
			return;

		Vector3 position = m_SubscreenRoot.transform.localPosition;
		position.x += (deltaInputPosition);

		float leftBound = -subscreenSize * ((float)eUISubscreen.SUBSCREEN_MAX - 1.0f);
		float rightBound = 0f;

		if (position.x < leftBound)
			position.x = leftBound;
		if (position.x > rightBound)
			position.x = rightBound;

		m_SubscreenRoot.transform.localPosition = position;

		SubscreenFrustumCulling();
		UpdateTransformInChildren();
	}

	public void SubscreenFrustumCulling()
	{
	}

	/// <summary>
	/// Shows only targetSubscreen. The hidden flags make sure a subscreen is hidden or restored
	/// only when its state actually changes.
	/// </summary>
	public void HideOtherSubscreens()
	{
		for (int subscreenID = 0; subscreenID < (int)eUISubscreen.SUBSCREEN_MAX; subscreenID++)
		{
			if (subscreenID != targetSubscreen && !m_SubscreenHidden[subscreenID])
			{
				m_Subscreens[subscreenID].gameObject.HideUIElementInChildren(true, true);
				m_SubscreenHidden[subscreenID] = true;
			}
			else if (subscreenID == targetSubscreen && m_SubscreenHidden[subscreenID])
			{
				m_Subscreens[subscreenID].gameObject.RestoreHiddenUIElementInChildren();
				m_SubscreenHidden[subscreenID] = false;
			}
		}
	}

	private void InitSpin()
	{		
		maxAngle = Mathf.Max(m_SubscreenAngles[(int)eUISubscreen.QUICKLINKS], m_SubscreenAngles[(int)eUISubscreen.LEADERBOARD]);
		minAngle = Mathf.Min(m_SubscreenAngles[(int)eUISubscreen.QUICKLINKS], m_SubscreenAngles[(int)eUISubscreen.LEADERBOARD]);
		// Scales the drag-to-rotation factor to the screen width. Example: 40.96 / 1024 = 0.04
		// degrees per unit of drag.
		rotationMultiplier = 40.96f / (float)UI.instance.Screen_width;
		targetSubscreen = (int)eUISubscreen.QUICKLINKS;
		
		Utility.UpdateTransformInChildren(m_SubscreenRoot, true);
	}

	/// <summary>
	/// Rotates SubscreenRoot about y while dragging. Flicks step to the next subscreen, and
	/// releasing lets it snap to the nearest one. It does nothing until all subscreens are loaded.
	/// </summary>
	private void UpdateSpin()
	{
		if (!m_SubscreensLoaded) return;

		if (m_SubscreenRoot != null)
		{
			currentAngle = m_SubscreenRoot.transform.localEulerAngles.y;
			// Moves the yaw into the range 180 to 540 so it can be compared with the stored
			// angles. Example: 10° becomes 370°.
			if (currentAngle < 180.0f)
				currentAngle += 360.0f;
		}
		
		int count = UI.instance.SpriteSelectedCount();
		// Input only counts when the screen is touched with no sprite selected, or when a
		// subscreen is touched with exactly one sprite selected.
		if ((Utility.I.IsInputTouched && (count == 0)) || (subscreenTouched && (count == 1)))
		{
	
			float delta = Utility.I.InputDeltaPosition.x;
			float time = Utility.I.InputDeltaTime;
			
			// If the frame took longer than the threshold, this frame's delta replaces the drive.
			// Otherwise the delta is added at 10% (0.05 × 2).
			if (time > deltaTimeThreshold)
			{
				deltaInputPosition = delta;
			}
			else
			{
				if ((deltaInputPosition != 0) && (delta != 0))
				{
					deltaInputPosition += (deltaInputDragging * delta * 2f);
				}
			}
			if (deltaInputPosition != 0) 
			{
				isPageLocked = false;
			}
			
			// A fast, large move steps the target by one subscreen, clamped to 0 through 3. A
			// negative delta moves to the lower index. isflicking blocks further steps until the
			// snap finishes.
			if (time < flickTimeThreshold && Mathf.Abs(deltaInputPosition) > flickDPosThreshold && !isflicking)
			{
				targetSubscreen = (deltaInputPosition < 0) ? targetSubscreen - 1 : targetSubscreen + 1;
				if (targetSubscreen < 0) targetSubscreen = 0;
				if (targetSubscreen >= (int)eUISubscreen.SUBSCREEN_MAX) targetSubscreen = (int)eUISubscreen.SUBSCREEN_MAX - 1;
				targetAngle = m_SubscreenAngles[targetSubscreen];
				isflicking = true;
			}
			else
			{
				if (!isflicking)
				{
					// Picks the stored angle closest to the current yaw. It starts from the
					// current target's distance, so a tie keeps the current target.
					float newtarget = targetAngle;
					float minDist = Mathf.Abs(newtarget - currentAngle);
					int subscreeensCounter = 0;
					foreach (float subscreenAngle in m_SubscreenAngles)
					{
						float dist = Mathf.Abs(subscreenAngle - currentAngle);
						if (dist < minDist)
						{
							minDist = dist;
							newtarget = subscreenAngle;
							targetSubscreen = subscreeensCounter;
						}
						subscreeensCounter++;
					}
					
					
					targetAngle = newtarget;
				}
			}
		}
		
		// This branch only runs when stayInRange is false. The drive then decays by 5% per frame,
		// for example 40 becomes 38.
		if (Mathf.Abs(deltaInputPosition) > deltaPositionMin && !stayInRange)
		{
			deltaInputPosition -= (deltaInputDragging * deltaInputPosition);
		}
		else if (currentAngle != targetAngle && !Utility.I.IsInputTouched && !isPageLocked)
		{
			
			// Past maxAngle while moving positive, or past minAngle while moving negative, counts
			// as out of range. The target is then set to the bound that is nearer going around the
			// circle, and the drive is pushed back toward it.
			bool outsideBounderies1 = (currentAngle > maxAngle && deltaInputPosition >= 0);
			bool outsideBounderies2 = (currentAngle < minAngle && deltaInputPosition <= 0);
			bool outsideBounderies = outsideBounderies1 || outsideBounderies2;
			
			if (stayInRange && outsideBounderies)
			{
				float distMaxmin = Utility.angleFrom0To360(currentAngle - maxAngle);
				float distMinmax = Utility.angleFrom0To360(minAngle - currentAngle);
				targetAngle = (distMaxmin > distMinmax) ? minAngle : maxAngle;
				// The max bound is treated as quick links and the min bound as the leaderboard.
				targetSubscreen = (targetAngle == maxAngle) ? (int)eUISubscreen.QUICKLINKS : (int)eUISubscreen.LEADERBOARD;
				
				if (outsideBounderies1)
					deltaInputPosition = -deltaPositionMin;
				if (outsideBounderies2)
					deltaInputPosition = deltaPositionMin;
			}
			
			// Within 2° the yaw is set exactly to the target, the other subscreens are hidden, and
			// the page is locked until the next touch moves it.
			if (Mathf.Abs(targetAngle - currentAngle) < angleTreshold)
			{
				deltaInputPosition = 0f;
				currentAngle = targetAngle;
				
				m_SubscreenRoot.transform.localEulerAngles = new Vector3(0.0f, targetAngle, 0.0f);
				HideOtherSubscreens();
				UpdateTransformInChildren();
				isflicking = false;
				isPageLocked = true;
			}
			else
			{
				// Turns toward the target at a constant 30 units per frame. With a multiplier of
				// 0.04 that is 1.2° per frame.
				deltaInputPosition = deltaPositionMin * Mathf.Sign(targetAngle - currentAngle);
			}
			
		}
		
		if (m_SubscreenRoot != null && deltaInputPosition != 0)
		{
			m_SubscreenRoot.transform.Rotate(new Vector3(0.0f, rotationMultiplier * deltaInputPosition, 0.0f));
			
			SubscreenFrustumCulling();
			
			UpdateTransformInChildren();
		}
	}

	/// <summary>
	/// Waits the given number of seconds, then calls the callback.
	/// </summary>
	private IEnumerator delay(float time, System.Action callback)
	{
		yield return new WaitForSeconds(time);
		callback();
	}

	/// <summary>
	/// Only visible subscreens have their child transforms refreshed.
	/// </summary>
	private void UpdateTransformInChildren()
	{
		for (int subscreenID = 0; subscreenID < (int)eUISubscreen.SUBSCREEN_MAX; subscreenID++)
		{
			if (!m_SubscreenHidden[subscreenID])
			{
				Utility.UpdateTransformInChildren(m_Subscreens[subscreenID].gameObject, true);
			}
		}
	}

	public override YieldInstruction OnAdd()
	{
		// APP_RETURN acts as a first-run marker, so the install event is logged only when no value
		// is saved yet.
		if (StringExtensions.Load("APP_RETURN") == null)
		{
			StringExtensions.Save("T", "APP_RETURN");
			PluginManager.logEvent("Install", "Timestamp", System.DateTime.Now.ToString());
		}

		// Returns the coroutine so the state manager can wait until the menu is fully built.
		return StartCoroutine(addMainScene());
	}

	/// <summary>
	/// Keeps the loaded resource object and registers its ResourceList.
	/// </summary>
	public void onCommonResourceLoad(GameObject loadedResourceObject)
	{
		m_CommonResources = loadedResourceObject;
		var resourceList = m_CommonResources.GetComponent<ResourceList>();
		resourceList.Register();
	}

	public void onResourceLoad(GameObject loadedResourceObject)
	{
		m_Resources = loadedResourceObject;
		var resourceList = m_Resources.GetComponent<ResourceList>();
		resourceList.Register();
	}

	private IEnumerator addMainScene()
	{
		skipUpdate = true;

		AudioManager.Instance.clear();

		InputManager.isTouchEnabled = false;
			
		// Clears the asset cache once per install, tracked by the "cache-cleaned" save.
		if (!StringExtensions.SaveExists("cache-cleaned"))
		{
			Caching.CleanCache();
			StringExtensions.Save("true", "cache-cleaned");
		}

		// Resource objects that are still in the scene from an earlier visit are reused. Only the
		// missing ones are loaded, and both loads run at the same time before either is awaited.
		m_CommonResources = GameObject.Find("/" + GameManager.GetAssetName("common"));
		m_Resources = GameObject.Find("/" + GameManager.GetAssetName("mainmenu"));

		YieldInstruction resWait1 = null;
		YieldInstruction resWait2 = null;
		if (m_CommonResources == null)
		{
			resWait1 = ResourceList.LoadAssets("common", new LoadFromScene.OnLoad(onCommonResourceLoad), false, true);
		}

		if( m_Resources == null )
		{
			resWait2 = ResourceList.LoadAssets("mainmenu", new LoadFromScene.OnLoad(onResourceLoad), false, true);
		}

		if(resWait1 != null) yield return resWait1;
		if(resWait2 != null) yield return resWait2;

		m_GeneralUIToolkitLoader.LoadToolkits();
		m_StateUIToolkitLoader.LoadToolkits();
		
		Camera current = UI.instance.UICamera3d;
		current.backgroundColor = Color.black;
		// Turns the main camera half-way round to face the menu and blacks out both camera
		// backgrounds.
		Camera.main.transform.eulerAngles = new Vector3(0.0f, 180.0f, 0);
		Camera.main.backgroundColor = Color.black;

		yield return null;

		#region CREATE THE MAIN MENU
		// Resets the load flags so AllSubscreenLoaded has to see every subscreen again.
		for (int i = 0; i < (int)eUISubscreen.SUBSCREEN_MAX; i++)
		{
			m_SubscreenLoaded[i] = false;
		}
		m_SubscreensLoaded = false;	
		UILvlSelectScreen.use_Black_panel = true;
		// The level select screen loads in parallel and is not waited on.
		StartCoroutine(LvlSelectState.Instance.Load());

		// Objects that are still in the scene are passed straight to the same handlers that
		// LoadFromScene would call.
		m_MainMenuRoot = GameObject.Find("/MainMenuRoot");
		if (m_MainMenuRoot != null)
		{
			OnLoadMainMenuRoot(m_MainMenuRoot);
		}

		m_NewsFeedBar = GameObject.Find("/NewsFeedBar");
		if (m_NewsFeedBar != null)
		{
			OnLoadNewsFeedBar(m_NewsFeedBar);
		}

		for (int i = 0; i < (int)eUISubscreen.SUBSCREEN_MAX; i++)
		{
			eUISubscreen subscreenType = (eUISubscreen)i;
			string subscreenName = GetSubScreenName(subscreenType);
			GameObject subscreen = GameObject.Find("/Subscreens/" + subscreenName);
			if (subscreen != null)
			{
				OnLoadSubscreen(subscreen);
			}
		}

		// MainMenuRoot, NewsFeedBar and Subscreens are only requested if they are not already there.
		if (m_MainMenuRoot == null)
		{
			yield return LoadFromScene.Request("MainMenuRoot", "MainMenuRoot", new LoadFromScene.OnLoad(OnLoadMainMenuRoot), false, true);
		}

		yield return null;

		if (m_NewsFeedBar == null)
		{
			yield return LoadFromScene.Request("NewsFeedBar", "NewsFeedBar", new LoadFromScene.OnLoad(OnLoadNewsFeedBar), false, true);
		}
		
		yield return null;

		for (int i = 0; i < (int)eUISubscreen.SUBSCREEN_MAX; i++)
		{
			eUISubscreen subscreenType = (eUISubscreen)i;
			string subscreenName = GetSubScreenName(subscreenType);
			// Only subscreens still missing from the static array are requested.
			if (m_Subscreens[i] == null)
			{
				yield return LoadFromScene.Request(subscreenName, subscreenName, new LoadFromScene.OnLoad(OnLoadSubscreen), false, true);
			}
		}

		yield return null;
		#endregion

		// Holds the menu until 5.3 s after the level loaded. Example: at 2.0 s it waits 3.3 s.
		// Past 5.3 s it does not wait.
		float delay = 5.3f; // don't rush it

		if (Time.timeSinceLevelLoad < delay)
		{
			yield return new WaitForSeconds(delay - Time.timeSinceLevelLoad);
		}
		AudioManager.PlayMusic("MainMenu");

		// Touch and Update resume here, before the subscreens are known to be ready.
		InputManager.isTouchEnabled = true;
		skipUpdate = false;

		// Wait for all subscreen loaded.
		// It includes waiting for loading all subscreens completed by LoadFromScene and initing each subscreen.
		while (!m_SubscreensLoaded)
		{
			AllSubscreenLoaded();
			yield return null;
		}

		#region SET UP QUICKLINKS BUTTONS
		justAdded = true;
		
		// The GameCenter and Itunes quick links are hidden and disabled.
		GameObject gameCenter = Quicklinks.gameObject.FindChildByName("GameCenter");
		gameCenter.HideUIElementInChildren(true, false);
		gameCenter.DisableUIElementInChildren(true, false);
		
		GameObject music = Quicklinks.gameObject.FindChildByName("Itunes");
		music.HideUIElementInChildren(true, false);
		music.DisableUIElementInChildren(true, false);
		
		comingSoonVisible = false;
		UITextureGO comingSoonImg = Quicklinks.GetUIGO<UITextureGO>("ComingSoonImg");
		comingSoonImg.gameObject.HideUIElementInChildren(true, true);
		comingSoonImg.gameObject.HideUIElementInChildren(true, true);
		#endregion

		#region LOAD STORE PURCHASE MENU
		StartCoroutine(StorePurchaseState.Instance.LoadStorePurchaseMenu());

		#endregion

		
		// UpdateSpecialEvent runs whenever special event data loads, and refreshes the quick links
		// button.
		SpecialEventManager.Instance.callback = UpdateSpecialEvent;			
		SpecialEventManager.Instance.Load();
		
		// The loading view stays up in special event mode or when a level select is being forced.
		if ( !GameBase.specialEventMode && m_forceLevelSelectOnLoad == NO_LEVEL_SELECT_FORCE_ON_LOAD )
		{
			yield return LoadingView.Instance.hideView();
		}
		PluginManager.showBannerAd();
	}

	private void UpdateSpecialEvent()
	{
		// The button is only refreshed while the main menu is the top state and quick links
		// exists.
		if(GameStateManager.Instance.isStateOnTop(Instance))
		{
			if (Quicklinks == null)
			{
				return;
			}
			
			UITouchTextGO specialButton = Quicklinks.GetUIGOByName<UITouchTextGO>("PlaySpecialEvent");
			specialButton.resetAnchor();

			if (SpecialEventManager.Instance.SpecialEventOnNow)
			{
				// A live event shows a white, active button. An upcoming event shows a gray but
				// still touchable button. Otherwise the text is hidden and touch is disabled.
				specialButton.uitextI.hidden = false;
				specialButton.ColorUp = Color.white;
				specialButton.text = SpecialEventManager.Instance.eventName;
				specialButton.resetText();	
				specialButton.GetComponent<UITouchableGO>().enabled = true;
			}
			else if (SpecialEventManager.Instance.SpecialEventUpcoming)
			{
				specialButton.uitextI.hidden = false;
				specialButton.ColorUp = Color.gray;
				specialButton.text = SpecialEventManager.Instance.eventName;
				specialButton.resetText();	
				specialButton.GetComponent<UITouchableGO>().enabled = true;
			}
			else
			{
				specialButton.uitextI.hidden = true;
				specialButton.resetText();				
				specialButton.GetComponent<UITouchableGO>().enabled = false;
			}
		}
	}	
	

	public override YieldInstruction OnRemove()
	{
		return StartCoroutine(OnRemoveRoutine());
	}

	/// <summary>
	/// Shows the loading transition first, so the menu is torn down behind it.
	/// </summary>
	private IEnumerator OnRemoveRoutine()
	{
		// Hide banner
		PluginManager.hideBannerAd();

		// show transition
		yield return LoadingView.Instance.showView();
		// remove all instantiated game objects

		// DESTROY UI'S UIStage
		Destroy(m_MainMenuRoot); m_MainMenuRoot = null;
		Destroy(m_NewsFeedBar); m_NewsFeedBar = null;
		Destroy(CreditsState.Instance);

		if (m_Resources != null)
		{
			Destroy(m_Resources);
			m_Resources = null;
		}	

		// Only the reference to the common resources is dropped and the object is left in place,
		// so the next addMainScene finds it by name instead of loading it again.
		m_CommonResources = null;
		
		m_StateUIToolkitLoader.UnloadToolkits();

		AudioManager.Instance.clear();

	}

	public override YieldInstruction OnSuspend()
	{
		return StartCoroutine(OnSuspendRoutine());
	}

	/// <summary>
	/// The quick links animate out, and the returned coroutine lasts as long as their fade time.
	/// </summary>
	private IEnumerator OnSuspendRoutine()
	{
		if (m_MainMenuRoot != null)
		{
			comingSoonVisible = false;
			UITextureGO comingSoonImg = Quicklinks.GetUIGO<UITextureGO>("ComingSoonImg");
			comingSoonImg.gameObject.HideUIElementInChildren(true, true);
			comingSoonImg.gameObject.HideUIElementInChildren(true, true);
			
			Quicklinks.RequestAnimateOut();
			yield return new WaitForSeconds(Quicklinks.fadingAnimTime);
		}
	}

	public override YieldInstruction OnResume()
	{

		if (m_MainMenuRoot != null)
		{
			comingSoonVisible = false;
			UITextureGO comingSoonImg = Quicklinks.GetUIGO<UITextureGO>("ComingSoonImg");
			comingSoonImg.gameObject.HideUIElementInChildren(true, true);
			comingSoonImg.gameObject.HideUIElementInChildren(true, true);

			// justAdded is set in addMainScene, so the first resume does not animate in. Clearing
			// it makes every later resume slide the quick links and news feed back in.
			if ( !justAdded )
			{
				Quicklinks.RequestAnimateIn();
				NewsFeed.SlideIn();
			}
		}

		SpecialEventManager.Instance.callback = UpdateSpecialEvent;			
		SpecialEventManager.Instance.Load();

		justAdded = false;
		return null;
	}

	public void OnApplicationPause(bool paused)
	{
		if (paused)
		{
		}
		else
		{
			// On returning from pause, special events are reloaded. Music only restarts if it is
			// the menu or StreetStyleAnthem track and has stopped.
			SpecialEventManager.Instance.callback = UpdateSpecialEvent;			
			SpecialEventManager.Instance.Load();

			if ( !MusicPlayer.Instance.IsCurrent("MainMenu") && !MusicPlayer.Instance.IsCurrent("StreetStyleAnthem") )
				return;

			if ( !MusicPlayer.Instance.isPlaying() )
			{
				MusicPlayer.Instance.Play();
			}
		}
	}

	/// <summary>
	/// Records where the level select was opened from and which game type it is for, then pushes
	/// it. Update also calls this with a null sender.
	/// </summary>
	public static void LaunchBalconyShot(ITouchable sender)
	{
		LvlSelectState.source = LvlSelectState.Source.MAIN_MENU;
		LvlSelectState.gameType = PluginManager.eGameType.BALCONY_SHOT;
		LvlSelectState.PushMe(sender);
	}

	/// <summary>
	/// Always shows the coming soon badge.
	/// </summary>
	public static void LaunchTrickShot(ITouchable sender)
	{
		Instance.showComingSoonBadge();
	}
	
	public static void LaunchFreeStyle( ITouchable sender )
	{
		LvlSelectState.source = LvlSelectState.Source.MAIN_MENU;
		LvlSelectState.gameType = PluginManager.eGameType.STREET_STYLE;
		LvlSelectState.PushMe(sender);
	}

	public static void LaunchSpecialEvent(ITouchable sender)
	{
		// With a live event, the status screen is pushed if the user has already accepted,
		// otherwise the terms screen. If the manager is not inited or no event is live, the badge
		// is shown.
		if (SpecialEventManager.Instance.isInited)
		{
			if (SpecialEventManager.Instance.SpecialEventOnNow)
			{
				if (SpecialEventManager.Instance.UserAccepted)
				{
					SpecialEventStatusState.PushMe(null);
				}
				else
				{
					SpecialEventTermsState.PushMe(null);
				}
				
				Instance.NewsFeed.SlideOut();
			}
			else
			{
				Instance.showComingSoonBadge();
			}
		}
		else
		{
			Instance.showComingSoonBadge();
		}
	}

	public static void GotoUserPage(ITouchable sender)
	{
		UserPageState.PushMe(sender);
		Instance.NewsFeed.SlideOut();
	}

	/// <summary>
	/// Restarts or extends the badge timeline without a visible jump. During the fade-out the time
	/// is mirrored, so 3.0 becomes 0.5 inside the fade-in. During the hold the time returns to 1.0.
	/// During the fade-in nothing changes. When the badge is not showing, it starts from 0 with
	/// live transform updates turned on.
	/// </summary>
	public void showComingSoonBadge()
	{
		if (Instance.comingSoonVisible)
		{
			if (Instance.comingSoonFadeTime > 2.5f)
			{
				Instance.comingSoonFadeTime = (3.5f - Instance.comingSoonFadeTime);
			}
			else if (Instance.comingSoonFadeTime > 1.0f)
			{
				Instance.comingSoonFadeTime = 1.0f;
			}
		}
		else
		{
			Instance.comingSoonFadeTime = 0f;
			Instance.Quicklinks.GetUIGO<UIElementGO>("ComingSoonImg").liveUpdateTransform = true;
			Instance.Quicklinks.GetUIGO<UIElementGO>("ComingSoonImg/Txt").liveUpdateTransform = true;
		}
	
		Instance.comingSoonVisible = true;
	}

	/// <summary>
	/// Static, so it can be set before the menu state exists. Update reads it once skipUpdate is
	/// cleared.
	/// </summary>
	[HideInInspector]
	public static int m_forceLevelSelectOnLoad = NO_LEVEL_SELECT_FORCE_ON_LOAD;

	/// <summary>
	/// Seconds into the badge timeline. Update advances it while comingSoonVisible is true.
	/// </summary>
	protected float comingSoonFadeTime = 0;
	protected bool comingSoonVisible = false;
}
