/*
 * Drives the news ticker. Once the network is online it creates a shared RSS object from a
 * locale-specific URL and advances it every frame. After loading, it shows one title at a time and
 * swaps titles every ANIMATION_TIME seconds with a slide-in, hold and slide-out. ToggleBar slides
 * the whole bar off and back on. Taps open or reload the news page, or open an article link, and
 * some of them log an event and grant XP. Child UI pieces are found lazily by name under the root
 * and cached until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RSSNewsFeed : UIAccessors {
	
	private float m_NextChange = -1.0f;
	private const float ANIMATION_TIME = 6.0f;

	private string m_URL;
	
	private string getLocalURL()
	{
		// The base URL and site come from StringManager, and any leading '#' is trimmed from the
		// locale code.
		m_URL = StringManager.Get("FEED_URL")  + "assetTypes=RB_Video%2CRB_Gallery%2CRB_Article%2CRB_AudioCollection&c=SiteEntry&cid=1243025654264&locale=" + StringManager.Get("FEED_LOCALE_CODE").TrimStart('#') + "&maxRows=20&p=1242745950125&pageCount=1&pagename=BrireRo%2FFeed%2FFeedSubscription&searchPageName=HomePage&searchPageType=ALL&searchSortBy=DATE&searchString=HomePage&searchType=All&site=" + StringManager.Get("FEED_SITE") + "&sortOrder=Desc";
		return m_URL;
	}
	
	/// <summary>
	/// Static, so every instance shares one feed: LoadRSS replaces it and OnDestroy clears it.
	/// </summary>
	public static RSS m_RSS = null;

	Vector3 m_StartingPosition;
	Vector3 m_CenterPosition;
	
	public int mostChars = 20;
	
	Vector3 oldPos;
	bool isUp;
	public bool isVisible;
	#region Unity Methods
	/// <summary>
	/// If the network check passes the feed loads at once. Otherwise LoadRSSLater is subscribed to
	/// the online event and removes itself after its one load.
	/// </summary>
	void Start() {
		isVisible = true;

		// the plugin won't work until after initialization is complete and we have a valid network
		PluginManager.checkNetworkStatus(LoadRSS, () => { PluginManager.networkConnectionIsOnline += LoadRSSLater; });
	}
	
	private void LoadRSS()
	{
	 	m_RSS = new RSS(getLocalURL());	
	}
	
	private void LoadRSSLater()
	{
		LoadRSS();
		PluginManager.networkConnectionIsOnline -= LoadRSSLater;
	}
	
	void Update() {
		// While the news feed state is absent or not on top, the "NewsFeedPage" children are
		// disabled and hidden again every frame.
		if(NewsFeedState.Instance == null || !GameStateManager.Instance.isStateOnTop(NewsFeedState.Instance))
		{
			GameObject newsFeedPage = GameObject.Find("NewsFeedPage");
			newsFeedPage.DisableUIElementInChildren(true);
			newsFeedPage.HideUIElementInChildren(true);
		}
		
		if (m_RSS != null)
		{
			m_RSS.Update();
			if (!m_RSS.isLoaded())
			{
				return;
			}
			
			if (NewsFeedScrollingTxt == null)
			{
				return;
			}
				


			// The text start point is 10 units above the icon, scaled by screen height over 320,
			// so on a 640-high screen it is 20.
			m_StartingPosition = NewsFeedIcon.position + Vector3.up * (UI.instance.Screen_height / 320.0f) * 10.0f;
			
			// m_NextChange is the title's start time plus ANIMATION_TIME, so ct is seconds since
			// the title started and lerp runs from 0 to 1 over 6 seconds. The initial and reset
			// value of -1 puts lerp above 1, so a new title appears on the next loaded frame.
			float ct = (Time.time - (m_NextChange - ANIMATION_TIME));
			float lerp = ct / ANIMATION_TIME;
			
			if (lerp >= 1.0f)
			{
				m_RSS.Next();
				
				// compute the size of the whole thing
				if (NewsFeedScrollingTxt != null)
				{
					string title = m_RSS.GetTitle();
					while (title != null && title.Length == 0)
					{
						m_RSS.Next();
						title = m_RSS.GetTitle();
					}
					
					// Titles longer than mostChars are cut at the last space within the limit.
					// With 20 and a space at 14, the first 14 characters plus "..." are shown.
					if (title != null && title.Length > mostChars)
					{
						string shortstr = title.Substring(0,mostChars);
						int lastSpace = shortstr.LastIndexOf(' ');
						if (lastSpace >= 0)
							title = shortstr.Substring(0,lastSpace) + "...";
						else
							title = shortstr + "...";		
					}
				
					NewsFeedScrollingTxt.text = title;
					NewsFeedScrollingTxt.resetText();			
					
					float width = NewsFeedScrollingTxt.uitextI.width;
					
					// The new title starts one text width right of the start point. In Performance
					// quality it is placed straight at the centre, and the branch below never
					// animates it.
					Vector3 newpos = m_StartingPosition + Vector3.right * width;
					if (GameManager.GetGameQualitySetting() == GameManager.GameQualitySetting.Performance)
					{
						newpos = m_StartingPosition - new Vector3(UI.instance.Screen_width * 0.5f, 0.0f, 0.0f);
					}
					
					newpos.y = NewsFeedScrollingTxt.uitextI.position.y;
					newpos.z = NewsFeedScrollingTxt.uitextI.position.z;
					
					NewsFeedScrollingTxt.uitextI.position = newpos;
					
					m_NextChange = Time.time + ANIMATION_TIME;
				}
			}
			else
			{
				if (GameManager.GetGameQualitySetting() != GameManager.GameQualitySetting.Performance)
				{
				
				float width = NewsFeedScrollingTxt.uitextI.width;
				float mostX = (UI.instance.Screen_width + width) * 0.5f;
				
				// The first quarter (1.5 s) eases from mostX right of centre to centre: lerp 0.125
				// becomes 0.5, then 1-0.5, then 0.5^5 = 0.03125 of mostX. The last quarter mirrors
				// this out to the left. The middle half returns early and leaves the text centred.
				if (lerp < 0.25f)
				{
					lerp *= 4;
					lerp = 1 - lerp;
					lerp = lerp * lerp * lerp * lerp * lerp;	// quint in
				}
				else if (lerp > 0.75f)
				{
					lerp -= 0.75f;
					lerp *= 4;
					
					lerp = lerp * lerp * lerp * lerp * lerp;	// quint in
					lerp = -lerp;
				}
				else
				{
					// do nothing if between 1/4 and 3/4
					lerp = 0.0f;
					return;
				}
				
				m_CenterPosition = m_StartingPosition - new Vector3(UI.instance.Screen_width * 0.5f, 0.0f, 0.0f);
				
				Vector3 newpos = m_CenterPosition + new Vector3(mostX * lerp, 0f, 0f);
				
				newpos.y = NewsFeedScrollingTxt.uitextI.position.y;
				newpos.z = NewsFeedScrollingTxt.uitextI.position.z;
				
				NewsFeedScrollingTxt.uitextI.position = newpos;
				} // end if not low
				
			}

		}
		
	}
	#endregion
	
	#region NewsFeed Icon & Widget
	
	// root of the news feed this object  is attached to
	GameObject _NewsFeedRoot;
	protected GameObject NewsFeedRoot
	{
		get
		{
			if (_NewsFeedRoot == null)
			{
				_NewsFeedRoot = gameObject.transform.root.gameObject;
			}
			return _NewsFeedRoot;
		}
	}
	
	// the icon
	Transform _NewsFeedIcon;
	protected Transform NewsFeedIcon
	{
		get
		{
			if (_NewsFeedIcon == null)
			{
				string name = "NewsFeedIcon";
				GameObject obj = NewsFeedRoot.FindChildByName(name);
				_NewsFeedIcon = obj.transform;
			}
			return _NewsFeedIcon;
		}
	}
	
	// the scrolling text panel
	UITextGO _NewsFeedScrollingTxt;
	protected UITextGO NewsFeedScrollingTxt
	{
		get
		{
			if (_NewsFeedScrollingTxt == null)
			{
				string name = "NewsFeedScrollingTxt";
				GameObject obj = NewsFeedRoot.FindChildByName(name);
				if (obj != null)
					_NewsFeedScrollingTxt = obj.GetComponent<UITextGO>();
			}
			return _NewsFeedScrollingTxt;
		}
	}
	
	public void ToggleBar(UIButton sender)
	{
		if (isVisible)
		{
			SlideOut();
		}
		else
		{
			SlideIn();
		}
	}
	
	public void SlideOut()
	{
		if (!isVisible)
			return;
		
		isVisible = false;
		
		oldPos = gameObject.GetComponent<UIElementGO>().uiObject.position;
		
		Utility.HideNDisableUIElementInChildren(NewsFeedScrollingTxt.gameObject, true);

		// Saves the position for SlideIn, hides the text and moves the bar left by 90% of the
		// screen width. AnimateGeneric refreshes child transforms over the same 0.7 s.
		gameObject.GetComponent<UIElementGO>().uiObject.positionTo(0.7f, oldPos + Vector3.left*Screen.width*0.9f, Easing.Sinusoidal.easeInOut);
			
		Utility.AnimateGeneric(0.7f, Easing.Linear.easeInOut, (obj)=>{
			Utility.UpdateTransformInChildren(this.gameObject, true);
		},  
		() => {
		}, this);

	}
	
	public void SlideIn()
	{
		if (isVisible)
			return;
		// isVisible becomes true only through setVis after the 0.7 s slide back, so taps on the
		// text are ignored until then. setVis also resets m_NextChange so a fresh title starts at
		// once.
		StartCoroutine(Utility.delay(0.7f, setVis));
		
		
		gameObject.GetComponent<UIElementGO>().uiObject.positionTo(0.7f, oldPos, Easing.Sinusoidal.easeInOut);

		Utility.AnimateGeneric(0.7f, Easing.Linear.easeInOut, (obj)=>{
			Utility.UpdateTransformInChildren(this.gameObject, true);
		},  () => {}, this);
		
	}
	
	public void setVis()
	{
		isVisible = true;
		NewsFeedScrollingTxt.uitextI.text = " ";
		Utility.HideNDisableUIElementInChildren(NewsFeedScrollingTxt.gameObject, false);
		m_NextChange = -1.0f;
	}
	#endregion
	
	public void InitBarPos()
	{
		
		UIAnchor anchor = gameObject.GetComponent<UIAnchor>();
		Vector3 Offset = anchor.AnchorOffset;
		switch(GameManager.GetDeviceUIIdentifierWithIPhone4())
		{
			case GameManager.deviceID.iPhoneOriginal:
				Offset.y = 28f;
			break;
			case GameManager.deviceID.iPhone4:
				Offset.y = 28f * 2f;
				break;
			case GameManager.deviceID.iPhone4S:
				Offset.y = 90f;
				break;
			case GameManager.deviceID.UI_TYPE_IPAD:
				Offset.y = 180f;
			
				NewsFeedScrollingTxt.textLineWrapWidth *= 2f;
				mostChars = (int)(1.4f * (float)mostChars);
				break;
		}
		
		// Device pixel offsets become a fraction of screen height, so 56 on a 960-high screen
		// gives about 0.058. The iPad case also doubles the wrap width and raises mostChars from
		// 20 to 28.
		Offset.y /= (float)UnityEngine.Screen.height;
		anchor.AnchorOffset = Offset;
	}
	
	
	
	public bool TogglePage()
	{
		Utility.UpdateTransformInChildren(NewsFeedRoot, true);
		
		isUp = !isUp;
		return isUp;
	}
	
	public void OpenURL() {
		if (m_RSS != null && m_RSS.GetLink() != null) {
			PluginManager.OpenURL(m_RSS.GetLink());
		}
	}
	
	public void OpenURL(string articleTitle) {
		if (m_RSS != null)
		{
			string url = m_RSS.getURLforTitle(articleTitle) ;

			if (url != null) 
			{
				PluginManager.OpenURL(url);
			}
			else
			{
				Debug.LogError("No url found for " + articleTitle);
			}
		}
	}
	
	public void OnClickNewsFeedTitle(ITouchable sender)
	{
		string articleTitle = NewsFeedState.Instance.NewsFeedTitle.text;
		
		OpenURL(articleTitle);
		ScoreManager.Instance.GrantXP(2, "News Feed Linked");
	}
	
	public void OnClickScrollingTxt(ITouchable sender)
	{
		if (!isVisible)
			return;
		
		// A tap opens the page when it is down, or reloads it when the page shows a different
		// title than the ticker. Only those two cases log the event and grant 1 XP.
		bool fire_event = false;
		// open/close the news feed widget
		if (!isUp)
		{
			TogglePage();
			NewsFeedState.PushMe(sender);
			fire_event = true;
		}
		else if (m_RSS != null && NewsFeedState.Instance.NewsFeedTitle.text != m_RSS.GetTitle()) // new Feed item
		{
			// go to the feed item
			NewsFeedState.Instance.reload();
			fire_event = true;
		}
		
		if (fire_event)
		{
			Dictionary<string,string> data = new Dictionary<string,string>();
		    data.Add("ArticleTitle", m_RSS != null ? m_RSS.GetTitle() : null);
		    data.Add("Timestamp", DateTime.Now.ToString());
		    data.Add("Language", StringManager.currentLanguage.ToString());
		    PluginManager.logEvent("News Feed Clicked", data);
		
			ScoreManager.Instance.GrantXP(1, "News Feed Read");
		}
	}
	
	public void OnClickBack(ITouchable sender)
	{
		NewsFeedState.PopMe(sender);
	}
	
	
	
	
	/// <summary>
	/// Clears the current item's texture, drops the shared feed and unsubscribes LoadRSSLater in
	/// case the network never came online.
	/// </summary>
	protected override void OnDestroy()
	{
		if (m_RSS != null)
		{
			m_RSS.ClearTexture();
			m_RSS = null;
		}
		
		m_URL = null;
		PluginManager.networkConnectionIsOnline -= LoadRSSLater;
		
		_NewsFeedRoot = null;
		_NewsFeedIcon = null;
		_NewsFeedScrollingTxt = null;
		
		base.OnDestroy();
	}
}
