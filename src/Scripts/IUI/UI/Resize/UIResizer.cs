/*
 * Computes the size a UI element should have, either as a pixel value or as a fraction of a parent
 * resizer, the screen or its original size. It also records how that size stretches a texture
 * frame. Sibling components read width and height when they build their sprites, then pass their
 * texture info to TestStretching. The parent is resolved again on every ParentResizer access, and
 * that access stores the parent's dependency ID and name for later lookups.
 */
using UnityEngine;
using System;

public class UIResizer : MonoBehaviour
{

    public UIPrecision precision;
    public GameObject ParentEditor;
    private UIResizer _ParentResizer;

    [HideInInspector]
    public bool			byPassResizer		= false;
    public Int32		parentInstanceID;
	
	/// <summary>
	/// These give the natural size used when RateOfParent is not relative to a parent or the
	/// screen, and the aspect ratio used when one editor value is zero.
	/// </summary>
	public float originalWidth;
	public float originalHeight;

    public bool relativeToScreen = false;
    public float dWidthStretching;
    public float dHeightStretching;
    public float pWidthStretching;
    public float pHeightStretching;

    public bool liveEdit = false;
    public bool liveEditRecusively = false;

    public float widthEditor = 1.0f; 
    public float heightEditor = 1.0f; 
    public bool relativeToParent = true;

    [HideInInspector]
    public string parentName = String.Empty;

    public UIResizer ParentResizer
    {
        // Lookup order is the assigned ParentEditor, then the saved instance ID when a parent name
        // was recorded, then a walk up the transform hierarchy. The walk stops while
        // _ParentResizer is non-null, so a cached parent is kept.
        get
        {
            if (ParentEditor != null)
            {
                _ParentResizer = ParentEditor.GetComponent<UIResizer>();
            }
            else if (parentName != string.Empty)
            {
                GameObject obj = GameObjectExtensions.FindDependency(parentInstanceID);
                if (obj != null)
                {
                    _ParentResizer = obj.GetComponent<UIResizer>();
                }
            }
            else
            {
                for (Transform tr = this.transform.parent; _ParentResizer == null && tr != null; tr = tr.parent)
                {
                    _ParentResizer = tr.GetComponent<UIResizer>();
                }
            }

            // Recording the ID and name makes later lookups take the ID path; with no parent the
            // name is cleared so the hierarchy walk runs again.
            if (_ParentResizer != null)
            {
                parentInstanceID = _ParentResizer.gameObject.HasDependency();
                parentName = _ParentResizer.name;
            }
            else
            {
                parentName = string.Empty;
            }

            return _ParentResizer;
        }

    }

    public static bool testWidthStretching = true;
    public static bool testHeightStretching = true;

    public float width
    {
		get
		{
			if (byPassResizer)
				return GetComponent< UIElementGO> ().uiObject.width;

			switch (precision)
			{
			case UIPrecision.RateOfParent:
				// With widthEditor 0 the width follows the height by the original aspect ratio:
				// originalWidth 200, originalHeight 100 and a height of 300 give 600. The matching
				// branch in height needs heightEditor 0 and widthEditor nonzero, so the two
				// branches never call each other.
				if (widthEditor == 0.0f && heightEditor != 0.0f && originalHeight != 0.0f)
				{
					return originalWidth * height / originalHeight;
				}
				if (relativeToParent || relativeToScreen)
				{
					// The base is the screen width under relativeToScreen or when there is no
					// parent; otherwise it is the parent's width, which resolves its own parent in
					// turn.
					return (ParentResizer == null || relativeToScreen ? UI.instance.Screen_width : ParentResizer.width) * widthEditor;
				}
				
				return (originalWidth) * widthEditor;
			case UIPrecision.Pixels:
			default:
				return widthEditor;
			}

        }
    }
    

    public float height
    {
		get
		{
			if (byPassResizer)
				return GetComponent< UIElementGO> ().uiObject.height;

			switch (precision)
            {
                case UIPrecision.RateOfParent:
                    if (heightEditor == 0.0f && widthEditor != 0.0f && originalWidth != 0.0f)
                    {
                        return originalHeight * width / originalWidth;
                    }
                    if (relativeToParent || relativeToScreen)
                    {
                        return (ParentResizer == null || relativeToScreen ? UI.instance.Screen_height : ParentResizer.height) * heightEditor;
                    }

                    return (originalHeight) * heightEditor;
                case UIPrecision.Pixels:
                default:
                    return heightEditor;
            }
        }
    }



    void Start()
    {
    }
	

    void Update()
    {
    }

    public void TestStretching(UITextureInfo textureInfo, UIObject obj)
    {
        // Records absolute and proportional stretch against the texture frame: a width of 300 over
        // a frame 150 wide gives dWidthStretching 150 and pWidthStretching 2.
        dWidthStretching = width - textureInfo.frame.width;
        dHeightStretching = height - textureInfo.frame.height;
        pWidthStretching = width / textureInfo.frame.width;
        pHeightStretching = height / textureInfo.frame.height;
    }

    public void RefreshResize()
    {
        UIElementGO uiGO = GetComponent<UIElementGO>();
        UITextureGO uITextureGO = GetComponent<UITextureGO>();
        if (uITextureGO != null)
        {
            uITextureGO.Resize();
        }

    }

    protected void OnDestroy() 
    {
        ParentEditor = null;
        _ParentResizer = null;
        parentName = null;
    }
}
