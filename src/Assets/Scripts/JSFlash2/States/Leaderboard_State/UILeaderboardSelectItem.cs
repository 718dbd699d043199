/*
 * Lays out one level choice in a grid of three rows per column and fills it with the level title
 * and flag for the current game type. The grid position comes from the array index. The Title,
 * Flag and LvlBtn accessors are resolved by path through the base class.
 */
using UnityEngine;

public class UILeaderboardSelectItem : UIAccessors
{
    const int ROW_MAX = 3;
    const int COL_MAX = 2;
    
    public float anchorOffsetSpacing = 0.0f;
    public int index = -1;

    private UIAnchor _Anchor = null;
    private UIElementGO _Elt = null;
	
    
	protected UIAnchor Anchor
	{
		get
		{
			if (_Anchor == null)
				_Anchor = gameObject.GetComponent<UIAnchor>();
			return _Anchor;
		}
	}

    public UITextGO Title
    {
        get { return GetUIGO<UITextGO>("LvlBtn/Title"); }
    }
    
    public UITextureGO Flag
    {
        get { return GetUIGO<UITextureGO>("Flag"); }
    }
    
    public UIButtonGO LvlBtn
    {
        get { return GetUIGO<UIButtonGO>("LvlBtn"); }
    }

    protected UIElementGO Elt
    {
        get
        {
            if (_Elt == null)
                _Elt =  gameObject.GetComponent<UIElementGO>();

            return _Elt;
        }
    }

    public void InitArrayItem(UIArray.UIItem item)
    {
        index = item.index;
        // The index runs down a column first: index 4 gives row 1, col 1, and index 2 gives row 2,
        // col 0.
        int row = (item.index % ROW_MAX);
        int col = (item.index / ROW_MAX);

        // Even columns anchor right and odd columns anchor left, so indexes 0–2 anchor right and
        // 3–5 anchor left.
        Anchor.UIxAnchor = (col % COL_MAX) == 0 ? UIxAnchor.Right : UIxAnchor.Left;

        switch (Anchor.AnchorPrecision)
        {
            case UIPrecision.Pixels:
                // In pixels each row steps by half the element's height; as a rate of the parent,
                // each row steps by a third.
                anchorOffsetSpacing = Elt.Height / 2;
                Anchor.AnchorOffset.y += row * anchorOffsetSpacing;
                break;
            case UIPrecision.RateOfParent:
                anchorOffsetSpacing = 1.0F / ROW_MAX;                
                Anchor.AnchorOffset.y += row * anchorOffsetSpacing;
                break;
        }
        
        string title = string.Empty;
        string flag = string.Empty;
        
        switch (LvlSelectState.gameType)
        {
            case PluginManager.eGameType.BALCONY_SHOT:
                // The index selects from the game type's arrays, so it must stay below their
                // lengths or the lookup throws.
                title = BalconyShot.Levels[index];
                flag = BalconyShot.CountryFlags[index];
                break;
            case PluginManager.eGameType.TRICK_SHOT:
                title = TrickShot.Levels[index];
                flag = BalconyShot.CountryFlags[index];
                break;            
            case PluginManager.eGameType.STREET_STYLE:
                title = string.Empty;
                flag = BalconyShot.CountryFlags[index];
                break;
        }
        
        // Street style leaves the title empty, so the label gets "[]".
        Title.text = "[" + title + "]";
        Flag.setImage(flag);
		Title.resetText();
        Anchor.resetAnchor();
    }
    protected override void OnDestroy()
    {
        _Anchor = null;
        _Elt = null;
        base.OnDestroy();
    }
}
