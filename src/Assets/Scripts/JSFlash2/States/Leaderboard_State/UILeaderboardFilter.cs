/*
 * Backs one filter entry in a leaderboard filter list. It positions itself as an array item,
 * writes its title into the first child text element it finds, and exposes the radio panel on its
 * parent that groups it with its sibling entries.
 */
using UnityEngine;

public class UILeaderboardFilter : MonoBehaviour
{
    public float anchorOffsetSpacing = 0.0f; 

	private UIAnchor _Anchor = null;
    private UITextGO _FilterTitle = null;
    private UIRadioPanel _RadioPanel;

	void Start()
	{
    }


    void Update()
    {
    }
	
	protected UIAnchor Anchor
	{
		get
		{
			if (_Anchor == null)
				_Anchor = gameObject.GetComponent<UIAnchor>();
			return _Anchor;
		}
	}

	protected UITextGO FilterTitle
	{
		get
		{
            if (_FilterTitle == null)
            {
                _FilterTitle = gameObject.GetComponentInChildren<UITextGO>();
            }
            return _FilterTitle;
		}
	}

    public UIRadioPanel RadioPanel 
    {
        get
        {
            if (_RadioPanel == null)
            {
                // The panel lives on the parent, so every sibling shares it. A panel that already
                // exists keeps its settings, while one created here gets ignoreSameSelection set
                // to false.
                _RadioPanel = transform.parent.gameObject.GetComponent<UIRadioPanel>();
                if (_RadioPanel == null)
                {
                    _RadioPanel = transform.parent.gameObject.AddComponent<UIRadioPanel>();
                    _RadioPanel.ignoreSameSelection = false;
                }
            }
            return _RadioPanel;
        }
    }

    void InitArrayItem(UIArray.UIItem item)
	{
		switch (Anchor.AnchorPrecision)
		{
			case UIPrecision.Pixels:
				break;
            case UIPrecision.RateOfParent:
				// With a count of 5, item 3 has 3 × 0.2 = 0.6 added to its y offset.
				anchorOffsetSpacing = 1.0f/item.count;
				Anchor.AnchorOffset.y += item.index*anchorOffsetSpacing;
				break;
		}
	}

    public void SetTitle(string title)
    {
        FilterTitle.text = title;
        FilterTitle.resetText();
    }

    protected void OnDestroy()
    {
        _Anchor = null;
        _FilterTitle = null;
        _RadioPanel = null;
    }
}
