using UnityEngine;

public class UILeaderboardSelection : MonoBehaviour
{
    public float anchorOffsetSpacing = 0.0f;

    private UIAnchor _Anchor = null;
    private UITextGO _Title = null;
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

    protected UITextGO Title
    {
        get
        {
            if (_Title == null)
            {
                // The first UITextGO under this object becomes the title.
                _Title = gameObject.GetComponentInChildren<UITextGO>();
            }
            return _Title;
        }
    }

    public UIRadioPanel RadioPanel
    {
        get
        {
            if (_RadioPanel == null)
            {
                // All sibling selections share one radio panel on the parent. If the parent has
                // none, one is added on first access with ignoreSameSelection turned off.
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
                // Rows split the parent evenly: 4 selections give a spacing of 0.25. The offset is
                // added to, not replaced.
                anchorOffsetSpacing = 1.0f / item.count;
                Anchor.AnchorOffset.y += item.index * anchorOffsetSpacing;
                break;
        }
    }

    public void SetTitle(string title)
    {
        Title.text = title;
        Title.resetText();
    }

    protected void OnDestroy()
    {
        _Anchor = null;
        _Title = null;
        _RadioPanel = null;
    }
}
