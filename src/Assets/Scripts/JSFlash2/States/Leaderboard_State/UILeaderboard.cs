/*
 * Runs a leaderboard screen: it finds its UI objects in the scene by name and caches them, fills
 * three radio lists (time filter, right-hand filter, level selection) plus a game mode list, and
 * turns the current radio choices into a query sent through PluginManager. Radio events reach
 * OnRadioButtonChanged or OnGameModeChanged, which call UpdateLeaderboard, then loadLeaderboard,
 * which resets paging and stores the query in m_Type. The response arrives in refreshLeaderboard,
 * which drops replies whose queryType does not match m_Type, fills the list rows, inserts the
 * player's own highlighted row, and shows or hides the paging buttons. Paging methods change
 * m_StartOffset and reload with the same m_Type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Subscreen that overrides Init, Shutdown and DoAnimateIn; all list contents come from
/// PluginManager callbacks, not from data held here.
/// </summary>
public class UILeaderboard : UISubscreen
{
    #region UIGameObjects

    /// <summary>
    /// Looks the object up with GameObject.Find on first access and caches the UIArray; if nothing
    /// is found the getter returns null and searches again on the next access, which Init relies on
    /// by skipping a stage while its array is null.
    /// </summary>
    public UIArray LeaderBoard_left_filter_Array
    {
        get
        {
            if (_LeaderBoard_left_filter_Array == null)
            {
                GameObject go = GameObject.Find("LeaderBoard_left_filters");
                if (go != null) _LeaderBoard_left_filter_Array = go.GetComponent<UIArray>();
            }
            return _LeaderBoard_left_filter_Array;
        }
    }

    public UIArray LeaderBoard_right_filter_Array
    {
        get
        {
            if (_LeaderBoard_right_filter_Array == null)
            {
                GameObject go = GameObject.Find("LeaderBoard_right_filters");
                if (go != null) _LeaderBoard_right_filter_Array = go.GetComponent<UIArray>();
            }
            return _LeaderBoard_right_filter_Array;
        }
    }

    public UIArray LeaderBoard_GameMode_Array
    {
        get
        {
            if (_LeaderBoard_GameMode_Array == null)
            {
                GameObject go = GameObject.Find("Gamemode_Selection");
                if (go != null) _LeaderBoard_GameMode_Array = go.GetComponent<UIArray>();
            }
            return _LeaderBoard_GameMode_Array;
        }
    }

    public UIArray LeaderBoard_list
    {
        get
        {
            if (_LeaderBoard_list == null)
            {
                GameObject go = GameObject.Find("LeaderBoard_list");
                if (go != null) _LeaderBoard_list = go.GetComponent<UIArray>();
            }
            return _LeaderBoard_list;
        }
    }

    /// <summary>
    /// Unlike the cached getters above, each access to the paging buttons calls GetUIGOByName again
    /// with no local field.
    /// </summary>
    public UIButtonGO TopPage
    {
        get
        {
            return GetUIGOByName<UIButtonGO>("TopPage");
        }
    }

    public UIButtonGO PageUp
    {
        get
        {
            return GetUIGOByName<UIButtonGO>("PageUp");
        }
    }

    public UIButtonGO MidPage
    {
        get
        {
            return GetUIGOByName<UIButtonGO>("MidPage");
        }
    }

    public UIButtonGO PageDown
    {
        get
        {
            return GetUIGOByName<UIButtonGO>("PageDown");
        }
    }

    public UIButtonGO BtmPage
    {
        get
        {
            return GetUIGOByName<UIButtonGO>("BtmPage");
        }
    }

    /// <summary>
    /// Searches the same scene name as LeaderBoard_Selection_Root below, so the selection list's
    /// UIArray and the UIAnchor that slides it in and out are read from one object.
    /// </summary>
    public UIArray LeaderBoard_Selection_Array
    {
        get
        {
            if (_LeaderBoard_Selection_Array == null)
            {
                GameObject go = GameObject.Find("LeaderBoard_Selection");
                if (go != null) _LeaderBoard_Selection_Array = go.GetComponent<UIArray>();
            }
            return _LeaderBoard_Selection_Array;
        }
    }

    public UIAnchor LeaderBoard_Filters_Root
    {
        get
        {
            if (_LeaderBoard_Filters_Root == null)
            {
                GameObject go = GameObject.Find("LeaderBoard_filters");
                if (go != null) _LeaderBoard_Filters_Root = go.GetComponent<UIAnchor>();
            }
            return _LeaderBoard_Filters_Root;
        }
    }

    public UIAnchor LeaderBoard_Selection_Root
    {
        get
        {
            if (_LeaderBoard_Selection_Root == null)
            {
                GameObject go = GameObject.Find("LeaderBoard_Selection");
                if (go != null) _LeaderBoard_Selection_Root = go.GetComponent<UIAnchor>();
            }
            return _LeaderBoard_Selection_Root;
        }
    }

    #endregion


    #region Array helpers

    /// <summary>
    /// These helpers index items directly, so an index outside the array throws; callers pass 0 to
    /// 4 at most, matching the item counts Init enforces.
    /// </summary>
    private UILeaderboardFilter GetGameModeFilter(int itemIndex)
    {
        return LeaderBoard_GameMode_Array.items[itemIndex].GetComponent<UILeaderboardFilter>();
    }

    private UILeaderboardFilter GetLeftFilter(int itemIndex)
    {
        return LeaderBoard_left_filter_Array.items[itemIndex].GetComponent<UILeaderboardFilter>();
    }

    private UILeaderboardFilter GetRightFilter(int itemIndex)
    {
        return LeaderBoard_right_filter_Array.items[itemIndex].GetComponent<UILeaderboardFilter>();
    }

    private UILeaderboardSelection GetLeaderboardSelectionItem(int itemIndex)
    {
        return LeaderBoard_Selection_Array.items[itemIndex].GetComponent<UILeaderboardSelection>();
    }
    #endregion


    #region UIGameObject getters
    /// <summary>
    /// GetComponentInChildren also searches the found object itself, so the button component may
    /// sit on the root or on any child.
    /// </summary>
    public UIButtonGO LeaderBoard_SelectionBtn
    {
        get
        {
            if (_LeaderBoard_SelectionBtn == null)
            {
                string leaderboardSelectionBtnName = "LeaderBoard_SelectionBtn";
                GameObject leaderboardSelectionBtnRoot = GameObject.Find(leaderboardSelectionBtnName);
                if (leaderboardSelectionBtnRoot != null)
                    _LeaderBoard_SelectionBtn = leaderboardSelectionBtnRoot.GetComponentInChildren<UIButtonGO>();
            }
            return _LeaderBoard_SelectionBtn;
        }
    }

    /// <summary>
    /// Reaches through LeaderBoard_SelectionBtn, so that button must have been found before its
    /// title is first read.
    /// </summary>
    public UITextGO LeaderBoard_SelectionBtnTitle
    {
        get
        {
            if (_LeaderBoard_SelectionBtnTitle == null)
            {
                _LeaderBoard_SelectionBtnTitle = LeaderBoard_SelectionBtn.GetComponentInChildren<UITextGO>();
            }
            return _LeaderBoard_SelectionBtnTitle;
        }
    }

    public UIButtonGO LeaderBoard_LeftFilterBtn
    {
        get
        {
            if (_LeaderBoard_LeftFilterBtn == null)
            {
                string leaderboardLeftFilterBtnName = "LeaderBoard_LeftFilterBtn";
                GameObject leaderboardLeftFilterBtnRoot = GameObject.Find(leaderboardLeftFilterBtnName);
                if (leaderboardLeftFilterBtnRoot != null)
                    _LeaderBoard_LeftFilterBtn = leaderboardLeftFilterBtnRoot.GetComponentInChildren<UIButtonGO>();
            }
            return _LeaderBoard_LeftFilterBtn;
        }
    }

    public UITextGO LeaderBoard_LeftFilterBtnTitle
    {
        get
        {
            if (_LeaderBoard_LeftFilterBtnTitle == null)
            {
                _LeaderBoard_LeftFilterBtnTitle = LeaderBoard_LeftFilterBtn.GetComponentInChildren<UITextGO>();
            }
            return _LeaderBoard_LeftFilterBtnTitle;
        }
    }
    public UIButtonGO LeaderBoard_RightFilterBtn
    {
        get
        {
            if (_LeaderBoard_RightFilterBtn == null)
            {
                string leaderboardRightFilterBtnName = "LeaderBoard_RightFilterBtn";
                GameObject leaderboardRightFilterBtnRoot = GameObject.Find(leaderboardRightFilterBtnName);
                if (leaderboardRightFilterBtnRoot != null)
                    _LeaderBoard_RightFilterBtn = leaderboardRightFilterBtnRoot.GetComponentInChildren<UIButtonGO>();
            }
            return _LeaderBoard_RightFilterBtn;
        }
    }
    public UITextGO LeaderBoard_RightFilterBtnTitle
    {
        get
        {
            if (_LeaderBoard_RightFilterBtnTitle == null)
            {
                _LeaderBoard_RightFilterBtnTitle = LeaderBoard_RightFilterBtn.GetComponentInChildren<UITextGO>();
            }
            return _LeaderBoard_RightFilterBtnTitle;
        }
    }

    /// <summary>
    /// Finds the "LeaderBoard" root and then its "Gamemode_Selection" child, with no null checks,
    /// so both must exist when this is first read.
    /// </summary>
    public UIArray GameModes
    {
        get
        {
            if (_GameModes == null)
            {
                GameObject root = GameObject.Find("LeaderBoard");
                GameObject gameModeSelection = root.FindChildByName("Gamemode_Selection");
                _GameModes = gameModeSelection.GetComponent<UIArray>();
            }
            return _GameModes;
        }
    }

    /// <summary>
    /// The panel is read from filter item 0 and cached; OnRadioButtonChanged tells the three lists
    /// apart by comparing its sender with these cached panels.
    /// </summary>
    public UIRadioPanel LeftFilterRadioPanel
    {
        get
        {
            if (_LeftFilterRadioPanel == null)
            {
                _LeftFilterRadioPanel = GetLeftFilter(0).RadioPanel;
            }
            return _LeftFilterRadioPanel;
        }
    }

    public UIRadioPanel RightFilterRadioPanel
    {
        get
        {
            if (_RightFilterRadioPanel == null)
            {
                _RightFilterRadioPanel = GetRightFilter(0).RadioPanel;
            }
            return _RightFilterRadioPanel;
        }
    }

    public UIRadioPanel LeaderboardSelectionRadioPanel
    {
        get
        {
            if (_LeaderboardSelectionRadioPanel == null)
            {
                _LeaderboardSelectionRadioPanel = GetLeaderboardSelectionItem(0).RadioPanel;
            }
            return _LeaderboardSelectionRadioPanel;
        }
    }

    #endregion


    #region Variable Fields
    /// <summary>
    /// Both values drive every slide of the filter and selection panels, in and out.
    /// </summary>
    public float FilterAnimDuration = 0.5F;
    private Utility.EasingFunc FilterAnimEasingFunc = Easing.Exponential.easeOut;
    #endregion
    #region Private UIGameObjects


    /// <summary>
    /// Each inited flag marks a finished stage of Init; a stage whose flag is still false is
    /// retried on the next Init call.
    /// </summary>
    private UIArray _LeaderBoard_left_filter_Array = null;
    private bool leaderBoard_left_filter_inited = false;

    private UIArray _LeaderBoard_right_filter_Array = null;
    private UIArray _LeaderBoard_GameMode_Array = null;

    private bool leaderBoard_right_filter_inited = false;

    private UIArray _LeaderBoard_list = null;
    private bool leaderBoard_List_inited = false;

    private UIArray _LeaderBoard_Selection_Array = null;
    private bool leaderBoard_SelectionArray_inited = false;

    private UIAnchor _LeaderBoard_Filters_Root = null;
    private UIAnchor _LeaderBoard_Selection_Root = null;
    private UIButtonGO _LeaderBoard_SelectionBtn = null;
    private UITextGO _LeaderBoard_SelectionBtnTitle = null;
    private UIButtonGO _LeaderBoard_LeftFilterBtn = null;
    private UITextGO _LeaderBoard_LeftFilterBtnTitle = null;
    private UIButtonGO _LeaderBoard_RightFilterBtn = null;
    private UITextGO _LeaderBoard_RightFilterBtnTitle = null;
    private UIArray _GameModes = null;
    private UIRadioPanel _LeftFilterRadioPanel = null;
    private UIRadioPanel _RightFilterRadioPanel = null;
    private UIRadioPanel _LeaderboardSelectionRadioPanel = null;
    #endregion


    #region Init/Shut Down
    /// <summary>
    /// Init runs in four guarded stages and returns early whenever an array had to be resized, so
    /// later stages wait and a later call resumes at the first unfinished one. The final block runs
    /// only once all four flags are true.
    /// </summary>
    public override void Init()
    {
        if (!leaderBoard_left_filter_inited && LeaderBoard_left_filter_Array != null)
        {
            // The array is forced to exactly 3 rows; after Reset the method returns, and the next
            // call checks the count again before touching the rows.
            if (LeaderBoard_left_filter_Array.items.Length != 3)
            {
                LeaderBoard_left_filter_Array.itemCount = 3;
                LeaderBoard_left_filter_Array.Reset();
                return;
            }
            // The left filter also waits for arrayInited before setting titles; the right filter
            // stage has no such wait.
            if (!LeaderBoard_left_filter_Array.arrayInited)
            {
                return;
            }

            // Row i gets the title for eLeftFilter value i, so row order follows the enum order 0,
            // 1, 2.
            for (int i = 0; i < 3; ++i)
            {
                GetLeftFilter(i).SetTitle(PluginManager.getLeftFilterTitle((PluginManager.eLeftFilter)i));
            }

            int firstTime = 0;
            // Button 0 is chosen before OnRadioButtonChanged is attached, so this first selection
            // does not reach that handler.
            LeftFilterRadioPanel.ChangeCurrentRadioBtn(firstTime, true);
            LeftFilterRadioPanel.onRadioToggle += OnRadioButtonChanged;

            // The button that opens the filter panel shows the chosen filter's title, here the one
            // for value 0.
            LeaderBoard_LeftFilterBtnTitle.text = PluginManager.getLeftFilterTitle((PluginManager.eLeftFilter)firstTime);
            LeaderBoard_LeftFilterBtnTitle.resetUIText();
            LeaderBoard_LeftFilterBtnTitle.resetText();

            leaderBoard_left_filter_inited = true;
        }

        if (!leaderBoard_right_filter_inited && LeaderBoard_right_filter_Array != null)
        {
            if (LeaderBoard_right_filter_Array.items.Length != 3)
            {
                LeaderBoard_right_filter_Array.itemCount = 3;
                LeaderBoard_right_filter_Array.Reset();
                return;
            }

            for (int i = 0; i < 3; ++i)
            {
                GetRightFilter(i).SetTitle(PluginManager.getRightFilterTitle((PluginManager.eRightFilter)i));
            }
            int firstTime = 0;
            RightFilterRadioPanel.ChangeCurrentRadioBtn(firstTime, true);
            RightFilterRadioPanel.onRadioToggle += OnRadioButtonChanged;

            LeaderBoard_RightFilterBtnTitle.text = PluginManager.getRightFilterTitle((PluginManager.eRightFilter)firstTime);
            LeaderBoard_RightFilterBtnTitle.resetUIText();
            LeaderBoard_RightFilterBtnTitle.resetText();

            leaderBoard_right_filter_inited = true;
        }

        if (!leaderBoard_List_inited && LeaderBoard_list != null)
        {
            int offset = GetLevelOffsetStart();
            int count = GetLevelCount();

            // The radio index is reduced by one before use here and in UpdateLeaderboard; when the
            // result exceeds GetLevelCount the selection panel is put back to button 0.
            int level = LeaderboardSelectionRadioPanel.GetCurrentRadioBtnIndex() - 1;
            if (level > count)
            {
                LeaderboardSelectionRadioPanel.ChangeCurrentRadioBtn(0, true);
            }
            level += offset;

            int time = LeftFilterRadioPanel.GetCurrentRadioBtnIndex() - 1;
            time = (int)PluginManager.getScoreloopTimeType((PluginManager.eLeftFilter)time);

            int country = RightFilterRadioPanel.GetCurrentRadioBtnIndex() - 1;
            if (country == 3)
            {
                country = 0;
            }

            // positionType is reset to a zeroed query for BALCONY_SHOT_STAGE_1; refreshLeaderboard
            // later overwrites it whenever a response contains the player's rank.
            positionType._time = 0;
            positionType._country = 0;
            positionType._social = 0;
            positionType._mode = PluginManager.eScoreMode.BALCONY_SHOT_STAGE_1;
            leaderBoard_List_inited = true;
        }

        if (!leaderBoard_SelectionArray_inited && LeaderBoard_Selection_Array != null)
        {
            int count = 5;
            // loading is still in progress
            if (LeaderBoard_Selection_Array.items.Length != count)
            {
                LeaderBoard_Selection_Array.itemCount = count;
                LeaderBoard_Selection_Array.Reset();
                return;
            }

            // m_Mode is still 0 here, so the selection rows are filled with the names for score
            // modes 0 to 4.
            UpdateLevelSelectPanel();
            LeaderBoard_SelectionBtnTitle.text = PluginManager.getScoreModeName(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_1);
            LeaderBoard_SelectionBtnTitle.resetText();
            leaderBoard_SelectionArray_inited = true;
        }

        if (leaderBoard_left_filter_inited && leaderBoard_right_filter_inited && leaderBoard_List_inited && leaderBoard_SelectionArray_inited)
        {
            // OnLeaderboardInitDone is attached before base.Init, which is what raises onInitDone
            // for subscribers.
            onInitDone += OnLeaderboardInitDone;

            UIGameModeSelection gameModeSelection = null;
            // Only items 0 and 1 of the game mode list get titles; the radio calls below act on
            // item 1's panel, the last component fetched.
            gameModeSelection = GameModes.items[0].GetComponent<UIGameModeSelection>();
            gameModeSelection.SetTitle("[Balcony Shot]");
            gameModeSelection = GameModes.items[1].GetComponent<UIGameModeSelection>();
            gameModeSelection.SetTitle("[StreetStyle]");

            // Mode button 0 is selected before OnGameModeChanged is attached, so m_Mode stays at
            // its initial 0.
            gameModeSelection.RadioPanel.ChangeCurrentRadioBtn(0, true);
            gameModeSelection.RadioPanel.onRadioToggle += OnGameModeChanged;

            base.Init();
            
            // The NoNetwork message is handled by a different Utility call depending on whether
            // the leaderboard state is on top of the state stack.
            if (GameStateManager.Instance.isStateOnTop(LeaderboardState.Instance))
            {
                Utility.HideUIElementInChildren(gameObject.FindChildByName("NoNetwork"), true);
            }
            else
            {
                Utility.WasHideUIElementInChildren(gameObject.FindChildByName("NoNetwork"), true);
            }
            // All five paging buttons start hidden; refreshLeaderboard shows them once a response
            // says which moves are possible.
            Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, PageUp.gameObject, true);
            Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, PageDown.gameObject, true);
            Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, TopPage.gameObject, true);
            Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, BtmPage.gameObject, true);
            Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, MidPage.gameObject, true);
        }
    }
    /// <summary>
    /// Once base initialisation completes, the end-of-animation callback is attached and both
    /// panels are snapped out without animation, so the screen opens with them closed.
    /// </summary>
    private void OnLeaderboardInitDone(UISubscreen subscreen)
    {
        LeaderBoard_Filters_Root.onEndCallback += FiltersEndCallback;

        MoveOutFilters(true);
        MoveOutSelection(true);
    }

    /// <summary>
    /// Shutdown closes both panels at once but leaves the inited flags and event subscriptions in
    /// place.
    /// </summary>
    public override void Shutdown()
    {
        MoveOutFilters(true);
        MoveOutSelection(true);
    }
    #endregion


    #region Mode Selection
    /// <summary>
    /// m_Mode is the index chosen in the game mode list and selects the level offset and level
    /// count below.
    /// </summary>
    private int m_Mode = 0;
    private PluginManager.eScoreMode m_Leaderboard = 0;
    private PluginManager.LeaderboardType m_Type;
    private bool currentlyLoading = false;

    /// <summary>
    /// The offset is added to a selection row index to form an eScoreMode value; for example m_Mode
    /// 2 maps row 3 to value 53. Any mode other than 0, 1 or 2 gives 0.
    /// </summary>
    private int GetLevelOffsetStart()
    {
        switch (m_Mode)
        {
            case 0:
                return 0;
            case 2:
                return 50;
            case 1:
                return 100;
        }
        return 0;
    }

    /// <summary>
    /// Every known mode has 5 levels; any other mode gives 0, which makes UpdateLevelSelectPanel
    /// blank all five rows.
    /// </summary>
    private int GetLevelCount()
    {
        switch (m_Mode)
        {
            case 0:
                return 5;
            case 1:
                return 5;
            case 2:
                return 5;
        }
        return 0;
    }

    /// <summary>
    /// Writes all five selection rows for the current mode, blanking rows past GetLevelCount; with
    /// m_Mode 1 the rows show score modes 100 to 104 and the button label shows mode 100. It then
    /// selects button 0 and attaches OnRadioButtonChanged.
    /// </summary>
    private void UpdateLevelSelectPanel()
    {
        int count = 5;
        int offset = GetLevelOffsetStart();
        int levels_row = GetLevelCount();
        for (int i = 0; i < count; ++i)
        {
            if (i < levels_row)
            {
                GetLeaderboardSelectionItem(i).SetTitle(PluginManager.getScoreModeName((PluginManager.eScoreMode)(i + offset)));
            }
            else
            {
                GetLeaderboardSelectionItem(i).SetTitle(" ");
            }
        }
        LeaderBoard_SelectionBtnTitle.text = PluginManager.getScoreModeName((PluginManager.eScoreMode)GetLevelOffsetStart());
        LeaderBoard_SelectionBtnTitle.resetText();

        int firstTime = 0;
        LeaderboardSelectionRadioPanel.ChangeCurrentRadioBtn(firstTime, true);
        // Removing the handler before adding it keeps exactly one subscription from this method,
        // however often it runs, since delegate removal takes out one matching instance and does
        // nothing when none is present.
        LeaderboardSelectionRadioPanel.onRadioToggle -= OnRadioButtonChanged;
        LeaderboardSelectionRadioPanel.onRadioToggle += OnRadioButtonChanged;
    }

    /// <summary>
    /// Shared by all three radio panels: it first reloads the leaderboard from the panels' current
    /// state, then closes the panel that raised the event and updates that panel's button label.
    /// </summary>
    private void OnRadioButtonChanged(UIRadioPanel sender, int selected)
    {
        UpdateLeaderboard();
        if (sender == LeaderboardSelectionRadioPanel)
        {
            MoveOutSelection(false);
            // The label adds the mode's offset to the chosen row; with m_Mode 2 and row 3 it shows
            // the name for score mode 53.
            LeaderBoard_SelectionBtnTitle.text = PluginManager.getScoreModeName((PluginManager.eScoreMode)(selected + GetLevelOffsetStart()));
            LeaderBoard_SelectionBtnTitle.resetText();
        }
        else if (sender == LeftFilterRadioPanel)
        {
            MoveOutFilters(false);
            LeaderBoard_LeftFilterBtnTitle.text = PluginManager.getLeftFilterTitle((PluginManager.eLeftFilter)selected);
            LeaderBoard_LeftFilterBtnTitle.resetUIText();
            LeaderBoard_LeftFilterBtnTitle.resetText();
        }
        else if (sender == RightFilterRadioPanel)
        {
            MoveOutFilters(false);
            LeaderBoard_RightFilterBtnTitle.text = PluginManager.getRightFilterTitle((PluginManager.eRightFilter)selected);
            LeaderBoard_RightFilterBtnTitle.resetUIText();
            LeaderBoard_RightFilterBtnTitle.resetText();
        }
    }

    /// <summary>
    /// Builds a query from the current state of all three panels and starts a load; loading through
    /// the four-argument loadLeaderboard also resets paging to the first page.
    /// </summary>
    private void UpdateLeaderboard()
    {
        int offset = GetLevelOffsetStart();
        int count = GetLevelCount();

        int level = LeaderboardSelectionRadioPanel.GetCurrentRadioBtnIndex() - 1;
        // An out-of-range level puts the panel back to button 0 and returns without loading
        // anything.
        if (level > count)
        {
            LeaderboardSelectionRadioPanel.ChangeCurrentRadioBtn(0, true);
            return;
        }
        // Example: m_Mode 1 and radio index 3 give level 2, then 102 after the offset.
        level += offset;

        int time = LeftFilterRadioPanel.GetCurrentRadioBtnIndex() - 1;
        // The left filter row is translated by PluginManager into the time value the query
        // expects.
        time = (int)PluginManager.getScoreloopTimeType((PluginManager.eLeftFilter)time);

        int country = RightFilterRadioPanel.GetCurrentRadioBtnIndex() - 1;
        // UpdateLeaderboard passes 0 for social, and the right filter index minus one goes in as
        // country without the remapping Init applies.
        loadLeaderboard((PluginManager.eScoreMode)level, time, country, 0);
        Utility.UpdateTransformInChildren(gameObject, true);
    }

    /// <summary>
    /// Switching game mode rebuilds the selection rows, which resets the selection to button 0, and
    /// then reloads with the new mode's offset.
    /// </summary>
    public void OnGameModeChanged(UIRadioPanel sender, int selected)
    {
        this.m_Mode = selected;

        UpdateLevelSelectPanel();
        UpdateLeaderboard();
    }


    /// <summary>
    /// The click handlers take no action of their own; each forwards to the paging method of the
    /// same name.
    /// </summary>
    public void OnClickPageUp(ITouchable sender)
    {
        LeaderboardPageUp();
    }
    public void OnClickPageDown(ITouchable sender)
    {
        LeaderboardPageDown();
    }

    public void OnClickTopPage(ITouchable sender)
    {
        LeaderboardPageTop();
    }
    public void OnClickBtmPage(ITouchable sender)
    {
        LeaderboardPageBtm();
    }
    public void OnClickMidPage(ITouchable sender)
    {
        LeaderboardPageCenter();
    }

    /// <summary>
    /// Puts the filter panel in its alternate position, instantly or animated, and re-enables the
    /// two filter buttons that MoveInFilters disabled; if the root is missing, nothing changes, not
    /// even the buttons.
    /// </summary>
    public void MoveOutFilters(bool skipAnim)
    {
        if (LeaderBoard_Filters_Root == null) return;

        LeaderBoard_LeftFilterBtn.btn.disabled = false;
        LeaderBoard_RightFilterBtn.btn.disabled = false;
        if (skipAnim)
        {
            LeaderBoard_Filters_Root.transform.position = LeaderBoard_Filters_Root.Alternate.GetPosition();
        }
        else
        {
            LeaderBoard_Filters_Root.animatePosition(FilterAnimDuration, FilterAnimEasingFunc, true);
        }
    }
    public void MoveOutSelection(bool skipAnim)
    {
        if (LeaderBoard_Selection_Root == null) return;

        LeaderBoard_SelectionBtn.btn.disabled = false;
        if (skipAnim)
        {
            LeaderBoard_Selection_Root.transform.position = LeaderBoard_Selection_Root.Alternate.GetPosition();
        }
        else
        {
            LeaderBoard_Selection_Root.animatePosition(FilterAnimDuration, FilterAnimEasingFunc, true);
        }
    }
    /// <summary>
    /// Disables the filter buttons while the panel slides in, so they cannot be pressed again until
    /// MoveOutFilters re-enables them; unlike the move-out methods this one has no null check on
    /// the root.
    /// </summary>
    public void MoveInFilters(ITouchable sender)
    {
        LeaderBoard_LeftFilterBtn.btn.disabled = true;
        LeaderBoard_RightFilterBtn.btn.disabled = true;
        LeaderBoard_Filters_Root.animatePosition(FilterAnimDuration, FilterAnimEasingFunc, false);
    }
    /// <summary>
    /// Same pattern as MoveInFilters for the level selection panel and its single button.
    /// </summary>
    public void MoveInSelection(ITouchable sender)
    {
        LeaderBoard_SelectionBtn.btn.disabled = true;
        LeaderBoard_Selection_Root.animatePosition(FilterAnimDuration, FilterAnimEasingFunc, false);
    }

    /// <summary>
    /// Attached to the filters anchor in OnLeaderboardInitDone; its body has no effect whichever
    /// way the anchor moved.
    /// </summary>
    public void FiltersEndCallback(UIAnchor anchor)
    {
        if (!anchor.toAlternate)
        {
            //Do nothing
        }
    }

    /// <summary>
    /// Returns the mode of the query last built in the four-argument loadLeaderboard.
    /// </summary>
    public PluginManager.eScoreMode GetScoreMode()
    {
    	return m_Type._mode;
    }

    /// <summary>
    /// Hides every row, all paging buttons and both messages, shows the loading text, and then
    /// requests entries starting at m_StartOffset, one page of itemCount rows.
    /// </summary>
    public void loadLeaderboard()
    {
        foreach (GameObject item in LeaderBoard_list.items)
        {
            UILeaderboardItem listItem = item.GetComponent<UILeaderboardItem>();
            Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, listItem.gameObject, true);
        }
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, PageUp.gameObject, true);
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, PageDown.gameObject, true);
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, TopPage.gameObject, true);
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, BtmPage.gameObject, true);
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, MidPage.gameObject, true);

        GetUIGO<UIElementGO>("LeaderBoardPanel/LoadingTxt").Hide(false);

        GameObject networkErrorMsg = gameObject.FindChildByName("NoNetwork");
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, networkErrorMsg, true);
        GameObject emptyMsg = gameObject.FindChildByName("EmptyMsg");
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, emptyMsg, true);

        // The offset and count are copied into locals, so the delayed network callback requests
        // the page that was current when this call was made.
        int offset = m_StartOffset;
        // Reads the cached field directly, so LeaderBoard_list must have been resolved earlier, as
        // Init does.
        int count = _LeaderBoard_list.itemCount;

    	// With cached data the load starts at once and currentlyLoading is left unchanged;
    	// otherwise the network is checked first and only its success callback starts the request.
    	if (PluginManager.haveCached(m_Type, offset))
    	{
            PluginManager.Instance.loadLeaderboard(m_Type, offset, count, refreshLeaderboard);
            Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, networkErrorMsg, true);
    	}
    	else
    	{
    		PluginManager.checkNetworkStatus(delegate() 
            { 
		        PluginManager.Instance.loadLeaderboard(m_Type, offset, count, refreshLeaderboard);
                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, networkErrorMsg, true);
                // currentlyLoading tells refreshLeaderboard that a null response ended a real
                // request and that the NoNetwork message should show.
                currentlyLoading = true;
            }, delegate() 
            {
                // On network failure the loading text is hidden only while the leaderboard state
                // is on top, then the NoNetwork message is shown.
                if( networkErrorMsg == null )
                    return;

                if (GameStateManager.Instance.isStateOnTop(LeaderboardState.Instance))
                {
                    GetUIGO<UIElementGO>("LeaderBoardPanel/LoadingTxt").Hide(true);
                }

                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, networkErrorMsg, false);
            });
    	}
    }

    /// <summary>
    /// Every new query starts at the top of the ranking; m_Type is replaced by a new object holding
    /// these four values, and refreshLeaderboard drops any response whose queryType does not
    /// compare equal to it.
    /// </summary>
    public void loadLeaderboard(PluginManager.eScoreMode leaderboard, int time, int country, int social)
    {
    	m_StartOffset = 0;
    	m_Leaderboard = leaderboard;

    	m_Type = new PluginManager.LeaderboardType();
		m_Type._time = time;
		m_Type._country = country;
		m_Type._social = social;
    	m_Type._mode = m_Leaderboard;
    	
    	loadLeaderboard();
    }

    #region leaderboardControl

    /// <summary>
    /// m_StartOffset is the index into the full ranking of the first entry requested; m_EndOfList
    /// is recomputed on every refreshLeaderboard.
    /// </summary>
    public int m_StartOffset = 0;
    private PluginManager.Scores latestScores = null;
    public bool m_EndOfList = false;

    /// <summary>
    /// These record the query and the rank from the last response that contained the player's
    /// position; positionRank stays -1 until one does.
    /// </summary>
    private PluginManager.LeaderboardType positionType = new PluginManager.LeaderboardType();
    private int positionRank = -1;

    /// <summary>
    /// Where the player's own row was placed on the current page: not placed, pinned at the top, in
    /// its real place, or pinned at the bottom.
    /// </summary>
    private enum PlayerEntryPos
    {
        NO_ENTRY = 0,
        ABOVE,
        ON_SCREEN,
        BELOW,
    };

    /// <summary>
    /// Set by refreshLeaderboard and read by the paging methods to decide whether a row of the page
    /// is taken by the player.
    /// </summary>
    private PlayerEntryPos playerEntryPosition;

    /// <summary>
    /// Both paging checks need a response: latestScores is null until one arrives and is set back
    /// to null when a response is dropped.
    /// </summary>
    public bool canLeaderboardPageDown()
    {
        return latestScores != null && !m_EndOfList;
    }

    public bool canLeaderboardPageUp()
    {
        return latestScores != null && m_StartOffset > 0;
    }

    /// <summary>
    /// Centering needs the FACEBOOK social network login and the player's row pinned above or below
    /// the page, which means the real rank lies off it.
    /// </summary>
    public bool canLeaderboardPageCenter()
    {
        return latestScores != null && PluginManager.isLoggedInSN(PluginManager.eSNType.FACEBOOK) && (playerEntryPosition == PlayerEntryPos.ABOVE || playerEntryPosition == PlayerEntryPos.BELOW);
    }

    /// <summary>
    /// Pages are refused while the loading text is visible, so only one request moves the offset at
    /// a time. With 10 rows the offset grows by 10, or by 9 when one row is taken by the pinned
    /// player entry.
    /// </summary>
    public void LeaderboardPageDown()
    {
        if (canLeaderboardPageDown() && GetUIGO<UIElementGO>("LeaderBoardPanel/LoadingTxt").isHidden())
        {
            if (playerEntryPosition == PlayerEntryPos.BELOW || playerEntryPosition == PlayerEntryPos.ABOVE)
            {
                m_StartOffset += LeaderBoard_list.itemCount - 1; // Sometimes this jumps over one entry
            }
            else
            {
                m_StartOffset += LeaderBoard_list.itemCount;
            }

            loadLeaderboard();
        }
    }

    /// <summary>
    /// Jumps to the last full page step using integer division. With 10 rows and size 25 and no
    /// player entry: 10 * (24 / 10) = 20. With an entry: 9 * (23 / 9) + 1 = 19, then 18 if
    /// myPosition is between 19 and 25.
    /// </summary>
    public void LeaderboardPageBtm()
    {
        if (canLeaderboardPageDown() && GetUIGO<UIElementGO>("LeaderBoardPanel/LoadingTxt").isHidden())
        {
            if (playerEntryPosition == PlayerEntryPos.NO_ENTRY)
            {
                m_StartOffset = Mathf.Max(0, LeaderBoard_list.itemCount * ((latestScores.size - 1) / LeaderBoard_list.itemCount));
            }
            else
            {
                m_StartOffset = Mathf.Max(0, (LeaderBoard_list.itemCount - 1) * ((latestScores.size - 2) / (LeaderBoard_list.itemCount - 1)) + 1);
                // If it is at the bottom AND on screen, this kick it off screen
                if (latestScores.myPosition <= latestScores.size && latestScores.myPosition >= m_StartOffset)
                {
                    m_StartOffset -= 1;
                }
            }

            loadLeaderboard();
        }
    }

    /// <summary>
    /// Steps back by a page, using 9 instead of 10 (for 10 rows) when a row is taken by the player.
    /// Example: player above, offset 30, positionRank 5 gives 5 &lt; 20, so the offset becomes 21.
    /// </summary>
    public void LeaderboardPageUp()
    {
        if (canLeaderboardPageUp() && GetUIGO<UIElementGO>("LeaderBoardPanel/LoadingTxt").isHidden())
        {
            if (playerEntryPosition == PlayerEntryPos.ABOVE)
            {
                if (positionRank < m_StartOffset - LeaderBoard_list.itemCount)
                {
                    m_StartOffset -= (LeaderBoard_list.itemCount - 1); // Sometimes this jumps over one entry
                }
                else
                {
                    m_StartOffset -= LeaderBoard_list.itemCount;
                }
            }
            else if (playerEntryPosition == PlayerEntryPos.BELOW || playerEntryPosition == PlayerEntryPos.ON_SCREEN)
            {
                m_StartOffset -= (LeaderBoard_list.itemCount - 1); // Sometimes this jumps over one entry
            }
            else
            {
                m_StartOffset -= LeaderBoard_list.itemCount;
            }

            loadLeaderboard();
        }
    }

    /// <summary>
    /// Returns to offset 0 under the same checks as PageUp.
    /// </summary>
    public void LeaderboardPageTop()
    {
        if (canLeaderboardPageUp() && GetUIGO<UIElementGO>("LeaderBoardPanel/LoadingTxt").isHidden())
        {
            m_StartOffset = 0;
            loadLeaderboard();
        }
    }

    /// <summary>
    /// Rounds the player's rank down to a multiple of itemCount - 1. With 10 rows and positionRank
    /// 40: 9 * (38 / 9) = 36. Unlike the other paging methods this one does not check the loading
    /// text or canLeaderboardPageCenter; its button is hidden by refreshLeaderboard when centering
    /// is not possible.
    /// </summary>
    public void LeaderboardPageCenter()
    {
        m_StartOffset = Mathf.Max(0, (LeaderBoard_list.itemCount - 1) * ((positionRank - 2) / (LeaderBoard_list.itemCount - 1)));
        loadLeaderboard();
    }
    #endregion

    #endregion

    #region Animations
    /// <summary>
    /// Returning the coroutine lets the caller wait until the fade and the refresh that follows it
    /// have started.
    /// </summary>
    protected override YieldInstruction DoAnimateIn()
    {
        return StartCoroutine(FadeInThenRefresh());
    }
    /// <summary>
    /// After the fade, the third right-hand filter row is hidden unless the FACEBOOK login is
    /// active, and then the leaderboard is loaded from the current panel choices.
    /// </summary>
    protected IEnumerator FadeInThenRefresh()
    {
        yield return StartCoroutine(FadeIn());
        GameObject friendsFilter = LeaderBoard_right_filter_Array.items[2];
        Utility.HideNDisableUIElementInChildren(friendsFilter, !PluginManager.isLoggedInSN(PluginManager.eSNType.FACEBOOK));
        UpdateLeaderboard();
    }
    #endregion

    /// <summary>
    /// Callback given to PluginManager.loadLeaderboard. It does nothing while another state is on
    /// top, not even storing the scores; a null argument means the request ended with an error.
    /// </summary>
    public void refreshLeaderboard(PluginManager.Scores scores)
    {
        if (!GameStateManager.Instance.isStateOnTop(LeaderboardState.Instance))
        {
            return;
        }

        latestScores = scores;

        // The request is in progress
        if (scores != null)
        {
            // A response for a different query is discarded and the method returns before the
            // paging buttons are updated.
            if (scores.queryType == m_Type)
            {
                currentlyLoading = false;
                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, GetUIGO<UIElementGO>("LeaderBoardPanel/LoadingTxt").gameObject, true);
                GameObject networkErrorMsg = gameObject.FindChildByName("NoNetwork");
                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, networkErrorMsg, true);
                GameObject emptyMsg = gameObject.FindChildByName("EmptyMsg");
                // EmptyMsg is shown only when the matching response has size 0.
                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, emptyMsg, scores.size != 0);
            }
            else
            {
                latestScores = null;
                return;
            }
        }

        // An error has cause the request to end
        else
        {
            // The error UI appears only if a network-checked request set currentlyLoading;
            // otherwise the loading text and messages are left as they were.
            if (currentlyLoading)
            {
                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, GetUIGO<UIElementGO>("LeaderBoardPanel/LoadingTxt").gameObject, true);
                GameObject networkErrorMsg = gameObject.FindChildByName("NoNetwork");
                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, networkErrorMsg, false);
                GameObject emptyMsg = gameObject.FindChildByName("EmptyMsg");
                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, emptyMsg, true);
            }
        }

        // The list ends when the ranking does not go past this page; size 25, offset 20 and 10
        // rows gives 25 > 30 false, so paging down is disabled.
        m_EndOfList = scores == null || scores.size <= 0 || !(scores.size > m_StartOffset + _LeaderBoard_list.itemCount);

        if (scores != null && scores.queryType == m_Type)
        {
            int entryOffset = 0;
            int endIndex = LeaderBoard_list.items.Length;

            // For our entry!
            int indexOfMyEntry = -1;
            string myName = PluginManager.myUserInfo.name;

            // myPosition is treated as a 1-based rank, and a value of 0 or less means the player
            // is not ranked.
            indexOfMyEntry = scores.myPosition;
            int offsetToHere = -1;

            // Entry was found!
            if (indexOfMyEntry > 0)
            {
                positionType = m_Type;
                positionRank = indexOfMyEntry;

                // The entry is above the current rankings
                if (indexOfMyEntry < scores.entries[0].position)
                {
                    offsetToHere = 0; // Put the entry at index 0
                    entryOffset = 1; // Start filling from index 1
                    playerEntryPosition = PlayerEntryPos.ABOVE;
                }
                // The entry is below the current rankings
                else if (indexOfMyEntry >= ((scores.entries[0].position) + (LeaderBoard_list.itemCount)))
                {
                    offsetToHere = LeaderBoard_list.itemCount - 1; // Put the entry at the last index
                    endIndex = offsetToHere; // Stop filling at the last index
                    playerEntryPosition = PlayerEntryPos.BELOW;
                }
                // The entry is within rankings we're displaying
                else
                {
                    // Example: m_StartOffset 20 and rank 23 place the player's row at slot 2.
                    offsetToHere = indexOfMyEntry - 1 - m_StartOffset; // Put the entry in place (with offset)
                    playerEntryPosition = PlayerEntryPos.ON_SCREEN;
                }

                // Setup the entry with our details
                UILeaderboardItem listItem = LeaderBoard_list.items[offsetToHere].GetComponent<UILeaderboardItem>();
                Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, listItem.gameObject, false);
                listItem.SetPlayerPos(indexOfMyEntry.ToString());
                listItem.SetScore(scores.myScore.ToString());
                listItem.SetPlayerName(myName);
                listItem.SetPlayerRank(ScoreManager.Instance.GetRankTitle());
                // This row is marked as the player's own; every row filled by the loop below is
                // set back to unhighlighted.
                listItem.highlighted = true;
            }
            else
            {
                playerEntryPosition = PlayerEntryPos.NO_ENTRY;
            }

            // skipCount indexes scores.entries while i indexes rows. When the player's row is on
            // screen, reaching its slot advances skipCount, so the entry for that rank is not
            // shown again in another row. When pinned above, filling starts at row 1; when pinned
            // below, it stops before the last row.
            int skipCount = 0;

            for (int i = entryOffset; i < endIndex; ++i)
            {
                if (i == offsetToHere)
                {
                    skipCount++;
                    continue;
                }
                GameObject item = LeaderBoard_list.items[i];
                UILeaderboardItem listItem = item.GetComponent<UILeaderboardItem>();

                // Only populate what we have entries for!
                if (i < entryOffset + scores.entries.Count)
                {
                    Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, listItem.gameObject, false);
                    listItem.SetPlayerPos(scores.entries[skipCount].position.ToString());
                    listItem.SetScore(scores.entries[skipCount].score.ToString());
                    listItem.SetPlayerName(scores.entries[skipCount].name);
                    listItem.SetPlayerRank(ScoreManager.Instance.GetRankTitle(scores.entries[skipCount].xp));
                    listItem.highlighted = false;

                    skipCount++;
                }
                else
                {
                    Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, listItem.gameObject, true);
                }
            }
        }

        // The paging buttons are updated after every accepted or failed response; with
        // latestScores null after an error, the four paging checks all fail and those buttons stay
        // hidden.
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, PageUp.gameObject, !canLeaderboardPageUp());
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, TopPage.gameObject, !canLeaderboardPageUp());
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, PageDown.gameObject, !canLeaderboardPageDown());
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, BtmPage.gameObject, !canLeaderboardPageDown());
        Utility.HideNDisableUIElementInChildren(LeaderboardState.Instance, MidPage.gameObject, !canLeaderboardPageCenter());

        // Refreshes the transforms under the list after rows were shown, hidden or rewritten.
        Utility.UpdateTransformInChildren(LeaderBoard_list.gameObject, true);
    }
}
