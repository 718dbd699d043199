/*
 * Shows the achievements of the selected game type in a three-slot UIArray, one page at a time,
 * with page buttons and a two-entry game-mode radio selector. Init is called until it succeeds. It
 * waits for the array to exist and be initialised, and resizes it to PER_PAGE slots if needed,
 * returning in that case. A later call fills the first page. The achievements property loads the
 * list for gameType and slices out the current page. UpdatePage copies that slice into the slots,
 * and the mode and page handlers change gameType or page before calling it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIAchievements : UISubscreen {
	#region MonoBehaviour
	public ScoreManager.GameType _cachedGameType;

	ScoreManager _scoreManager;
	public ScoreManager scoreManager {
		get {
			if (_scoreManager == null) {
				_scoreManager = ScoreManager.Instance;
			}
			return _scoreManager; 
		}
	}
	#endregion
	
	#region AchievementLists
    public ScoreManager.GameType gameType = ScoreManager.GameType.BalconyShot;
    
    List<ScoreManager.AchievementInfo> _achievements;
    /// <summary>
    /// A change of gameType reloads the list from ScoreManager and resets to page 0. Page p covers
    /// indexes 3p to 3p+2, clamped to the list, so with 7 achievements page 2 holds only index 6.
    /// </summary>
    List<ScoreManager.AchievementInfo> achievements {
    	get {
    		if (_cachedGameType != gameType) {
				_achievements = scoreManager.GetAchievements(gameType, false);
				_cachedGameType = gameType;
				page = 0;
				_cachedPage = -1;
			}
			
			// use page
			if (_cachedPage != page) {
				int start = page*PER_PAGE;
				int end = (page+1)*PER_PAGE - 1;
				
				if (end >= _achievements.Count)
					end = _achievements.Count - 1;
				
				_achievementpage = new List<ScoreManager.AchievementInfo>();
				for (int i = start; i <= end; ++i) {
					_achievementpage.Add(_achievements[i]);
				}
			}
			
			return _achievementpage; 
    	}
    }
    #endregion
	
	#region Item Update
 	const int PER_PAGE = 3;
	int _cachedPage = -1;
 	public int page = 0;
    List<ScoreManager.AchievementInfo> _achievementpage;
    
    /// <summary>
    /// Rounds up, so 7 achievements give (7+2)/3 = 3 pages. It reads _achievements, which the
    /// achievements property must have loaded first.
    /// </summary>
    int pageCount
    {
    	get {
			return (_achievements.Count + PER_PAGE - 1) / PER_PAGE;
    	}
    }
    
    bool canPageUp
    {
    	get { 
	    	return page > 0; 
    	}
    }
    
    bool canPageDown 
    {
    	get { 
	    	return page < (pageCount-1); 
    	}
	}
	
   	#endregion

	#region GameModes
    UIArray _GameModes;
    public UIArray GameModes {        
	    get { 
	    	if (_GameModes == null) {
				string name = "Achievements";
				GameObject obj = GameObject.Find(name);
				
				name = "Gamemode_Selection";
				obj = obj.FindChildByName(name);
				
				_GameModes = obj.GetComponent<UIArray>(); 
			}
	    		
	    return _GameModes; }
    }
    #endregion

   	void Start() {
	}

	bool achievementsList_inited = false;
	void Update()
	{
		if (!IsInited) {
		}
	}


	public override void Init()
	{
		if (!achievementsList_inited && AchievementsList != null && AchievementsList.arrayInited) {
			
			
			// An array without exactly PER_PAGE slots is resized and reset, and this call stops so
			// that a later Init fills it.
			if (AchievementsList.items.Length != PER_PAGE) {
				AchievementsList.itemCount = PER_PAGE;
				AchievementsList.Reset();
				return;
			}
			
			// array inited, init the page and achievements
			loadAchievements();
			UpdatePage();
			
			achievementsList_inited = true;
		}
		
		// after the list has been inited, do the following stuff
		if (achievementsList_inited) {
			UIGameModeSelection ui = null;
			ui = GameModes.items[0].GetComponent<UIGameModeSelection>();
			ui.SetTitle("[Balcony Shot]");
			ui = GameModes.items[1].GetComponent<UIGameModeSelection>();
			ui.SetTitle("[StreetStyle]");
			ui.RadioPanel.ChangeCurrentRadioBtn(0, true);
			ui.RadioPanel.onRadioToggle += this.OnGameModeChanged;
			base.Init();
			
			// Both page buttons are hidden again here, after UpdatePage has set them.
			PageDown.Hide(true, true);
			PageUp.Hide(true, true);
		}
	}
	
	UIArray _AchievementsList;
	public UIArray AchievementsList
	{
		get 
		{ 
			if (_AchievementsList == null)
			{
				GameObject obj = GameObject.Find("AchievementsList");
				if (obj != null) {
					_AchievementsList = obj.GetComponent<UIArray>();
				}
			}
			return _AchievementsList;
		}
	}
	
	UIElementGO _PageDown;
	public UIElementGO PageDown
	{
		get 
		{
			if (_PageDown == null)
			{
				GameObject obj = GameObject.Find("AchievementsList");
				if (obj != null) {
					GameObject obj2 = obj.FindImmediateChildByName("PageDown");
					if (obj2 != null) {
						_PageDown = obj2.GetComponent<UIElementGO>();
					}
				}
			}
			return _PageDown;
		}
	}

	UIElementGO _PageUp;
	public UIElementGO PageUp
	{
		get 
		{ 
			if (_PageUp == null)
			{
				GameObject obj = GameObject.Find("AchievementsList");
				if (obj != null) {
					GameObject obj2 = obj.FindImmediateChildByName("PageUp");
					if (obj2 != null) {
						_PageUp = obj2.GetComponent<UIElementGO>();
					}
				}
			}
			return _PageUp;
		}
	}

	public void UpdatePage() 
	{	
		// fill in the items
		for(int i = 0; i < AchievementsList.items.Length; i++) {
			GameObject item = AchievementsList.items[i];
			UIAchievementItem ui = item.GetComponent<UIAchievementItem>();
			// Slots past the page's items are blanked and marked not achieved. Icons are named as
			// the achievement id plus ".png".
			if (i < achievements.Count) {
				string id = achievements[i].id.ToString();
				string name = scoreManager.GetAchievementName(id);
				string descr = scoreManager.GetAchievementDescription(id);
				ui.SetPoints(achievements[i].points);
				ui.SetText(name + "\n" + descr);
				ui.SetIcon(achievements[i].id + ".png");
				ui.SetAchieved(achievements[i].achieved);
			}
			else {
				ui.SetAchieved(false);
				ui.Blank();
			}
		}
		
		// update the page buttons
		PageDown.Hide(!canPageDown);
		PageUp.Hide(!canPageUp);
		
		Utility.UpdateTransformInChildren(this.gameObject, true);
	}
	
	public void OnGameModeChanged(UIRadioPanel sender, int selected)
	{
		// Index 0 selects Balcony Shot and 1 selects Street Style, and other indexes keep the
		// current type. UpdatePage then sees the changed type and returns to page 0.
		if (selected == 0)
		{
			gameType = ScoreManager.GameType.BalconyShot;
		}
		else if (selected == 1)
		{
			gameType = ScoreManager.GameType.StreetStyle;
		}

		UpdatePage();
	}
	
	public void OnClickPageUp(ITouchable sender)
	{
		if (canPageUp) {
			page--;
			UpdatePage();
		}
	}
	
	public void OnClickPageDown(ITouchable sender)
	{
		if (canPageDown) {
			page++;
			UpdatePage();
		}
	}
	
	public void loadAchievements()
	{
		Utility.UpdateTransformInChildren(this.gameObject, true);
	}
}
