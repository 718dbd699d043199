/*
 * Drives one row of an achievement list. It finds its Icon, Points and Text children on first use
 * and caches them, and it spaces itself vertically when laid out as an array item. Callers set the
 * points, text and icon, or mark the row achieved, greyed out or blank. SetAchieved only recolors
 * the row and, when false, overwrites the points with "--", so it should come after SetPoints.
 */
using UnityEngine;

public class UIAchievementItem : MonoBehaviour
{
    public float anchorOffsetSpacing = 0.0f;

    private UIAnchor _Anchor = null;
    private UITextureGO _Icon = null;
    private UITextGO _Points = null;
    private UITextGO _Text = null;

    /// <summary>
    /// Tint for unachieved rows, held in a static field that every instance shares.
    /// </summary>
    private static Color grey = new Color(0.75F, 0.75F, 0.75F);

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

    /// <summary>
    /// The first access looks up the child named Icon and caches its texture component; later calls
    /// reuse the cached one.
    /// </summary>
    protected UITextureGO Icon
    {
        get
        {
            if (_Icon == null)
            {
                string name = "Icon";
                GameObject child = gameObject.FindChildByName(name);
                _Icon = child.GetComponent<UITextureGO>();
            }
            return _Icon;
        }
    }

    protected UITextGO Points
    {
        get
        {
            if (_Points == null)
            {
                string name = "Points";
                GameObject child = gameObject.FindChildByName(name);
                _Points = child.GetComponent<UITextGO>();
            }
            return _Points;
        }
    }

    protected UITextGO Text
    {
        get
        {
            if (_Text == null)
            {
                string name = "Text";
                GameObject child = gameObject.FindChildByName(name);
                _Text = child.GetComponent<UITextGO>();
            }
            return _Text;
        }
    }

    void InitArrayItem(UIArray.UIItem item)
    {
        switch (Anchor.AnchorPrecision)
        {
            case UIPrecision.Pixels:
                break;
            case UIPrecision.RateOfParent:
                // Spreads items evenly over the parent: with 4 items, item 2 gets spacing 0.25 and
                // its y offset grows by 0.5. The value is added to the existing offset, so this
                // relies on running once per item. Pixels precision leaves the anchor as authored.
                anchorOffsetSpacing = 1.0f/item.count;
                Anchor.AnchorOffset.y += item.index*anchorOffsetSpacing;
                break;
        }
    }

    public void SetAchieved(bool truth)
    {
        var color = truth ? new Color(1.0F, 1.0F, 1.0F) : grey;
        Icon.texture.color = color;
        Points.setColor(color);
        Text.setColor(color);
        // Unachieved rows hide their points behind "--"; achieved rows keep whatever SetPoints
        // last wrote.
        if (truth == false)
        {
            Points.text = "--";
            Points.resetText();
        }
    }

    public void SetPoints(int points)
    {
        Points.text = points.ToString();
        Points.resetText();
    }

    public void SetText(string text)
    {
        Text.text = text;
        Text.resetUIText();
        Text.resetText();
    }

    public void SetIcon(string icon)
    {
        Icon.setImage(icon);
        // Shows the icon again in case Blank hid it, then refreshes its position.
        Utility.HideNDisableUIElementInChildren(AchievementPageState.Instance, Icon.gameObject, false);
        Icon.texture.refreshPosition();
    }

    public void Blank()
    {
        Points.text = " ";
        Points.resetText();
        Text.text = " ";
        Text.resetText();
        Utility.HideNDisableUIElementInChildren(AchievementPageState.Instance, Icon.gameObject, true);
    }

    protected void OnDestroy()
    {
        _Anchor = null;
        _Icon = null;
        _Points = null;
        _Text = null;
    }
}
