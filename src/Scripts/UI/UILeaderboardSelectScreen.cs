/*
 * Sets up a subscreen whose level list must hold five entries before the panel image and base
 * initialisation are applied. Init can take several calls: it only finishes once the list reports
 * five items and arrayInited.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class UILeaderboardSelectScreen : UIIngameSubscreen 
{
	private const int LVL_MAX = 5;
	
	private UIArray _Level_list;
    private bool level_List_inited = false;

    public UILeaderboardSelectScreen() {
    }

    public UIArray Level_list
    {
        get {
            // The search by scene object name runs again on each access until it succeeds, so the
            // getter returns null while no object named Level_list exists.
            if(_Level_list == null)
            {
                GameObject obj = GameObject.Find("Level_list");
                if(obj != null)
                    _Level_list = obj.GetComponent<UIArray>();
            }
            return _Level_list;
        }
    }

    public UIElementGO PageDown { get{ return this.GetUIGOByName<UIElementGO>("PageDown");}}
    public UIElementGO PageUp { get{return this.GetUIGOByName<UIElementGO>("PageUp");}}
    public UITextureGO Panel{get{return this.GetComponent<UITextureGO>();}}
	
	public override void Init()
	{
	    if(!level_List_inited && this.Level_list != null)
        {
            // After a resize, level_List_inited stays false, so this call skips the panel and
            // base.Init; a later Init call takes the else branch once the item count matches.
            if(this.Level_list.items.Length != LVL_MAX)
            {
                this.Level_list.itemCount = LVL_MAX;
                this.Level_list.Reset();
            }
            else
            {
                if(PageUp != null) PageUp.gameObject.active = false;
                if(PageDown != null) PageDown.gameObject.active = false;

                // Returning here leaves the flag false, so the panel setup below is skipped until
                // the array reports itself built.
                if(!this.Level_list.arrayInited)
	                return;

                this.level_List_inited = true;
            }
	    }
        if(this.level_List_inited)
        {
            Panel.setImage("subscreenPanel.png");
            base.Init();
        }
	}
}
