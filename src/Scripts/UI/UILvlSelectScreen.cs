/*
 * Level-selection subscreen. On each Init it asks every item in the Level_list array to load its
 * info before base initialisation runs, and it animates in with FadeInCustom instead of the base
 * animation.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class UILvlSelectScreen : UIIngameSubscreen
{
    private UIArray _Level_list;
    
    public UILvlSelectScreen() {
    }

    public static bool use_Black_panel = true;

    public UIArray Level_list
    {
        get {
            // Level_list is found by scene object name and cached once found. SetupLevels assumes
            // the list exists and that each of its items carries a UILvlSelectItem.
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
    	SetupLevels();
        base.Init();
    }
	
	
	
	public void SetupLevels()
	{
	    for(int i=0; i < Level_list.items.Length; ++i)
	    {
            Level_list.items[i].GetComponent<UILvlSelectItem>().LoadInfo();
        }
    }
    
    protected override YieldInstruction DoAnimateIn()
    {
        return StartCoroutine(this.FadeInCustom());
    }
}
