/*
 * Builds a UIToggleButton from unchecked, checked and down images, sized by a UIResizer if
 * present, and hands it to the UITouchableGO on the same object. The serialized selected flag
 * drives the button: Update copies it and its matching color into the button, and OnToggle writes
 * user toggles back into the flag.
 */
using UnityEngine;

public class UIToggleButtonGO : MonoBehaviour, IUI
{
    private bool _IsCreated = false;

    public bool IsCreated
    {
        get { return _IsCreated; } 
    }

    private UITouchableGO touchable;
    public UIToggleButton btn;
    #region Dependencies
    public string btnUpChecked;
    public string btnUpUnchecked;
    public string btnDown;
    public bool selected;
    public int pixelsExtruded;

    public Color colorSelected = Color.white;
    public Color colorUnselected = Color.white;
    #endregion

    protected void Start()
    {
        Create();
        Utility.transformZeroing(transform);
    }

    public void Create()
    {
        // The IsCreated check lets UIRadioPanel call Create from its Awake while this Start calls
        // it again, without building a second button.
        if (UI.instance == null || IsCreated)
        {
            return;
        }
               
        string toolkitname = btnDown;
        // A UITouchableGO on the same object is required; its touchable and centerize are used
        // below.
        touchable = this.gameObject.GetComponent<UITouchableGO>();
        UIToolkit toolkit = UI.instance.getToolkit(toolkitname, gameObject.layer);

        UIResizer resizer = GetComponent<UIResizer>();
        if (resizer != null)
        {
            btn = UIToggleButton.create(toolkit, btnUpUnchecked, btnUpChecked, btnDown, 0, 0, resizer.width, resizer.height, 0, pixelsExtruded);
            resizer.TestStretching(toolkit.textureInfoForFilename(toolkitname), btn);
        }
        else
        {
            btn = UIToggleButton.create(toolkit, btnUpUnchecked, btnUpChecked, btnDown, 0, 0);
        }

        btn.hidden = true;
        btn.selected = selected;
        btn.ChangeClient(UIElementGO.GO2UIElementGO(this.gameObject));

        touchable.touchable = btn;
        btn.highlightedTouchOffsets = new UIEdgeOffsets(30);
        btn.onToggle += OnToggle;

        updateParameters();

        if (touchable.centerize)
        {
            btn.centerize();
        }
        _IsCreated = true;
    }

    private void updateParameters()
    {
        if (btn.selected != selected)
        {
            btn.selected = selected;
        }
        // The color follows the flag, colorSelected when selected and colorUnselected otherwise,
        // and is assigned only when it differs.
        Color color = selected ? colorSelected : colorUnselected;
        if (btn.color != color)
        {
            btn.color = color;
        }
    }

    public void OnToggle(UIToggleButton sender, bool selected)
    {
        this.selected = selected;
    }

    void Update()
    {
        if (IsCreated == false)
        {
            return;
        }

        updateParameters();
    }

    public void OnDestroy()
    {
        btnDown = btnUpChecked = btnUpUnchecked = null;
        touchable = null;
        if (btn != null)
            btn.destroy();
    }
}
