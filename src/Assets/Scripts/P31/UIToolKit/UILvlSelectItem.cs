/*
 * Drives one entry of a level-select list. It positions itself from its array index, fills in the
 * title, flag and score text for the level at that index in the current game type, and, when its
 * button is pressed, either opens the store or starts the level. LoadInfo sets the score mode in
 * _type, which UpdateRank and rankInfoUpdate later read, so LoadInfo must run before them. Lock
 * state lives in locked; LockItem writes it and the static click handler reads it.
 */
using UnityEngine;

public class UILvlSelectItem : UIAccessors
{
	private const int ROW_MAX = 3; // up to 3 items allowed per column
	private const int COL_MAX = 2; // up to 2 items allowed per row
	
	private Color enabledTxtColor = Color.black;
	private Color disabledTxtColor = new Color( 0.0f,0.0f,0.0f,0.8f );
	
	/// <summary>
	/// Holds the score mode for this item. LoadInfo sets _mode, and the rank calls pass the whole
	/// object to PluginManager.
	/// </summary>
	private PluginManager.LeaderboardType _type = new PluginManager.LeaderboardType();
	
	public float anchorOffsetSpacing;
	private bool locked = false;

	private UIAnchor _Anchor = null;
	protected UIAnchor Anchor
	{
		get
		{
			if (_Anchor == null)
			{
				_Anchor = gameObject.GetComponent<UIAnchor>();
			}
			return _Anchor;
		}
	}

	public  UITextGO   Title {       get { return GetUIGOByName<UITextGO>   ("Title"); }}
	public  UITextGO   Info  {       get { return GetUIGOByName<UITextGO>   ("Info" ); }}
	public  UITextureGO Flag {       get { return GetUIGOByName<UITextureGO>("Flag" ); }}
	public  UIElementGO Lock {       get { return GetUIGOByName<UIElementGO>("Lock" ); }}
	public  UIButtonGO LvlBtn {      get { return GetUIGO      <UIButtonGO> ("LvlBtn" ); }}
	
	
	private UIElementGO _Elt = null;
	protected UIElementGO Elt
	{
		get
		{
			if (_Elt == null)
			{
				_Elt = gameObject.GetComponent<UIElementGO>();
			}
			return _Elt;
		}
	}
	
	/// <summary>
	/// Stays -1 until InitArrayItem copies the list index. LoadInfo, UpdateLock, UpdateRank and the
	/// click handler all index level arrays with it.
	/// </summary>
	public int index = -1;
	
	// Now we interpret the index so that it has a lower priority to the row
	// so (0,0)=0, (0,1)=3, (0,2)=6, ..., (1,1)=1, (1,2)=4,... 
	private void InitArrayItem(UIArray.UIItem item)
	{
		index = item.index;
		
		// Items fill columns first. Index 4 gives row 1 and col 1, so its anchor goes Left (col 1
		// is odd) and it moves one spacing step. Index 0 gives row 0 and col 0, so it anchors
		// Right with no offset added.
		int row = item.index % ROW_MAX;
		int col = item.index / ROW_MAX;

		Anchor.UIxAnchor = ( ((col%COL_MAX)==0)? UIxAnchor.Right : UIxAnchor.Left);
		
		switch (Anchor.AnchorPrecision)
		{
		case UIPrecision.Pixels:
			// In pixel mode a row step is half the element's height; in rate-of-parent mode it is
			// a fixed 0.3.
			anchorOffsetSpacing = Elt.Height/2.0f;
			// The step is added to the existing offset, so running this again for the same item
			// moves it by another row*spacing.
			Anchor.AnchorOffset.y += row*anchorOffsetSpacing;
			break;
		case UIPrecision.RateOfParent:
			anchorOffsetSpacing = 0.3f;
			Anchor.AnchorOffset.y += row*anchorOffsetSpacing;
			break;
		}
	}
	
	private static bool kbForceAllLevelUnlocked = false; // use this for debugging purposes

	public void LoadInfo()
	{
		string[] levels = null;
		string[] flags = null;
		switch (LvlSelectState.gameType)
		{
		case PluginManager.eGameType.BALCONY_SHOT:
		{
			levels = BalconyShot.Levels;
			flags = BalconyShot.CountryFlags;
			// Score modes are numbered consecutively from each game's _0 value, so index 2 selects
			// the mode two past BALCONY_SHOT_0.
			_type._mode = (PluginManager.eScoreMode)((int)PluginManager.eScoreMode.BALCONY_SHOT_0 + index);
		}
			break;
		case PluginManager.eGameType.TRICK_SHOT:
		{
			levels = TrickShot.Levels;
			flags = BalconyShot.CountryFlags;
			_type._mode = (PluginManager.eScoreMode)((int)PluginManager.eScoreMode.TRICK_SHOT_0 + index);
		}
			break;
		case PluginManager.eGameType.STREET_STYLE:
		{
			levels = new string[]{"StreetStyle 1", "StreetStyle 2", "StreetStyle 3", "StreetStyle 4", "StreetStyle 5"};
			flags = StreetStyle.CountryFlags;
			_type._mode = (PluginManager.eScoreMode)((int)PluginManager.eScoreMode.STREET_STYLE_0 + index);
		}
			break;
		}
		
		// Items past the end of the level list are hidden and disabled, and they skip all text,
		// lock and rank work. In-range items are shown again in case an earlier call hid them.
		if (index >= levels.Length)
		{ 
			Utility.WasHideNDisableUIElementInChildren( gameObject, true );
			return;
		}
		
		Utility.WasHideNDisableUIElementInChildren( gameObject, false );
		
		// Finding the level info now
		string level = levels[index];
		string flag = flags[index];
		
		Title.text = "[" + level + "]";
		Flag.setImage(flag);
		Title.resetText();
		
		// Determine lock
		UpdateLock();
		rankInfoUpdate();
		UpdateRank();
	}
	
	/// <summary>
	/// For each of the three game types handled here, an in-range item ends up unlocked whether or
	/// not kbForceAllLevelUnlocked is set. An out-of-range index, or any other game type, leaves
	/// the lock state untouched.
	/// </summary>
	public void UpdateLock()
	{
		if (LvlSelectState.gameType == PluginManager.eGameType.BALCONY_SHOT)
		{
			if (index >= BalconyShot.Levels.Length)
			{
				return;
			}
			
			if (kbForceAllLevelUnlocked)
			{
				LockItem(false);
			}
			else
			{
				if (1 < index && index < 5)
				{
					LockItem(false);
				}
				else
				{
					LockItem(false);
				}
			}
		}
		else if (LvlSelectState.gameType == PluginManager.eGameType.TRICK_SHOT)
		{
			if (index >= TrickShot.Levels.Length)
			{
				return;
			}
			LockItem(false);
		}
		else if (LvlSelectState.gameType == PluginManager.eGameType.STREET_STYLE)
		{
			if (index >= StreetStyle.Levels.Length)
			{
				return;
			}
			
			if (kbForceAllLevelUnlocked)
			{
				LockItem(false);
			}
			else
			{
				if (1 < index && index < 5)
				{
					LockItem(false);
				}
				else
				{
					LockItem(false);
				}
			}
		}
	}
			
	public void UpdateRank() {
		// Returns early when the component is disabled, and also for indices beyond the current
		// game's level list.
		if (!enabled) return;
		
		string[] levels = null;
		switch (LvlSelectState.gameType) {
		case PluginManager.eGameType.BALCONY_SHOT: {
			levels = BalconyShot.Levels;
		}
			break;
		case PluginManager.eGameType.TRICK_SHOT: {
			levels = TrickShot.Levels;
		}
			break;
		case PluginManager.eGameType.STREET_STYLE: {
			levels = StreetStyle.Levels;
		}
			break;
		}
		
		if (index >= levels.Length)
		{
			return;
		}

		// update rank info
		PluginManager.checkNetworkStatus( delegate {
			if (ScoreManager.Instance.ShouldUpdateRank(_type._mode)) {
				PluginManager.Instance.loadRank(_type, delegate { rankInfoUpdate(); } );
			}			
		}, delegate { 
			rankInfoUpdate();
		} );
		
	}
	
	private void rankInfoUpdate() {
		// this == null uses Unity's overloaded comparison, which is true once the object is
		// destroyed. A late network callback therefore returns here instead of touching destroyed
		// UI.
		if( this == null || !enabled ) return;
		
		PluginManager.RankInfo info = PluginManager.getRank(_type);
		string score,rank,max;
		// With no plugin rank, the score shows the local high score, or -- when that is below 0.
		// Rank and size both show --.
		if (info == null) {
			int highScore = ScoreManager.Instance.GetHighScore(_type._mode);
			if (highScore > -1) {
				score = highScore.ToString();
			}
			else {
				score = "--";
			}
			rank = "--";
			max = "--";
		}
		else {
			score = info.score.ToString();
			rank = info.rank.ToString();
			max = info.size.ToString();
			
       		if ( score != "-1" )
            	ScoreManager.Instance.UpdateHighScore(_type._mode, info.score);
            else
				score = ScoreManager.Instance.GetHighScore(_type._mode).ToString();
			
			if (score == "-1") score = "--";
			if (rank == "-1") rank = "--";
			if (max == "-1") max = "--";
		}
		
		// Both labels come from StringManager. Rank and size fill the "{1} / {2}" part.
		Info.text = string.Format(StringManager.Get("SCORE") + ": {0}\n" + StringManager.Get("POSITION") + ": {1} / {2}", score, rank, max);
		Info.resetUIText();
		Info.resetText();		
	}
	
	public bool isLocked()
	{
		return locked;
	}

	public void setInfoFont()
	{
	}

	/// <summary>
	/// Locking shows the Lock element, hides Info and draws the title at 0.8 alpha; unlocking
	/// reverses all three.
	/// </summary>
	public void LockItem(bool lockit)
	{
		locked = lockit;
		
		Utility.WasHideNDisableUIElementInChildren( Lock.gameObject, !locked );
		
		Title.setColor(locked? disabledTxtColor: enabledTxtColor);
		Utility.WasHideNDisableUIElementInChildren( Info.gameObject, locked );
	}
	
	public static void OnBtnClick(UIButton sender)
	{
		// The button's client is a child of the item, so the item component is looked up on its
		// parent.
		UILvlSelectItem lvlSelectItem = (sender.client.transform.parent.GetComponent(typeof(UILvlSelectItem))) as UILvlSelectItem;
		
		// A locked item opens the store instead of starting. Balcony shot and street style set
		// their own level pack ID first. The black panel is used only when level select was
		// reached from the main menu.
		if (lvlSelectItem.isLocked())
		{
			if (LvlSelectState.gameType == PluginManager.eGameType.BALCONY_SHOT) {
				StorePurchaseState.purchaseID = "BS_LEVEL_PACK_1";
			} else if (LvlSelectState.gameType == PluginManager.eGameType.STREET_STYLE) {
				StorePurchaseState.purchaseID = "SS_LEVEL_PACK_1";
			}
			UIStorePurchaseScreen.use_Black_panel = (LvlSelectState.source == LvlSelectState.Source.MAIN_MENU);
			StorePurchaseState.PushMe(sender);
			return;
		}
		
		SceneBasedState state = null;
		string[] levels = null;
		string sceneName = null;
		string sceneLevelName = null;
		string sceneGame = null;
		switch(LvlSelectState.gameType) {
		case PluginManager.eGameType.BALCONY_SHOT:
			{
				state = BalconyShotState.Instance;
				levels = BalconyShot.Levels;
				sceneName = levels[lvlSelectItem.index];
				sceneLevelName = BalconyShot.AdjustAssetNameForGameAndDevice(sceneName);
				sceneGame = GameManager.GetAssetName("balconyshot");
			}
			break;
		case PluginManager.eGameType.TRICK_SHOT:
			{
				state = TrickShotState.Instance;
				levels = TrickShot.Levels;
				sceneName = levels[lvlSelectItem.index];
				// sceneLevelName stays null for trick shot. If the DLC block below runs, it skips
				// the availability popup and marks the bundles as downloaded.
				sceneGame = GameManager.GetAssetName("trickshot");
			}
			break;
		case PluginManager.eGameType.STREET_STYLE:
			{
				state = StreetStyleState.Instance;						
				levels = StreetStyle.Levels;
				sceneName = levels[lvlSelectItem.index];
	
				// Stop ambient with loading select is off somehow
				AudioManager.StopAllSFX();
				
				sceneLevelName = StreetStyle.AdjustAssetNameForGameAndDevice(sceneName);
				sceneGame = GameManager.GetAssetName("streetstyle");
			}
			break;
		default:
			return;
		}
		
		GameBase.specialEventMode = false;
			
		var pm = PluginManager.Instance;
		var rm = ResourceManager.Instance;
		
		// The bundle list is cleared on every click, so bundles from an earlier selection are not
		// carried into this one.
		rm.bundlesRequiringDownloadAndInstantiation.Clear();
		
		bool shouldStartGame = true;
		
		// don't do anything if there's nothing to up/download
		if( pm.isDLCGameMode( sceneLevelName, sceneGame ) ) {
			// Both flags are reset first. Only allRequiredBundlesDownloaded is set back to true in
			// this block, and only when no popup is needed.
			rm.allRequiredBundlesDownloaded = false;
			rm.allRequiredBundlesInstantiated = false;
			
			if( rm.isDLCScene( sceneGame ) )
				rm.bundlesRequiringDownloadAndInstantiation.Add( sceneGame );
			if( rm.isDLCScene( sceneLevelName ) )
				rm.bundlesRequiringDownloadAndInstantiation.Add( sceneLevelName );

			// When the level's DLC is not available, the popup receives the scene name, state and
			// bundle names, and this click does not start the game.
			if( sceneLevelName != null && !PluginManager.Instance.isGameModeAvailable( sceneLevelName, sceneGame ) ) {
				PluginManager.Instance.displayGameModeDLCPopup( sceneName, state, sceneLevelName, sceneGame );
				shouldStartGame = false;
			}
			else
				rm.allRequiredBundlesDownloaded = true;
		}
				
		if (lvlSelectItem.index < levels.Length && shouldStartGame)
		{
			LvlSelectState.Instance.startGame(state, sceneName);
		}
	}	
	
	protected override void OnDestroy()
	{
		// Drops the cached component references and the score mode object before the base
		// teardown.
		_Anchor = null;
		_Elt = null;
		_type = null;
		base.OnDestroy();
	}
}
