/*
 * Builds a UIButton from the BtnUp and BtnDown images and hands it to the UITouchableGO on the
 * same object. When a UIResizer is present it sets the button's size. Touch-up runs the
 * touchable's callback and, when a sound name is set, plays that sound. Update watches the
 * button's highlighted flag and swaps its color between ColorUp and ColorDown whenever the flag
 * changes. OnDestroy destroys the button and releases references.
 */
using UnityEngine;
using System;

public class UIButtonGO : MonoBehaviour, IUI
{
    public string BtnUp;
    public string BtnDown;
    public Color ColorUp = Color.white;
    public Color ColorDown = Color.gray;
	public string m_TouchUpSFX = "ButtonOK";
	public float m_SFXVolume = 0.6f;
    public int pixelsExtruded = 0;
	
    private bool _IsCreated;

    public bool IsCreated
    {
        get
        {
            return _IsCreated;
        }
    }

    private UITouchableGO _Touchable;

    public UITouchableGO Touchable
	{
		get
		{
			if (null == _Touchable)
			{
				_Touchable = gameObject.GetComponent<UITouchableGO>();
			}
			return _Touchable;
		}
	}
	
	public UIButton btn;

    private bool highlighted = false;

	protected void Start()
	{
		Create();
        transform.transformZeroing( );
	}
	
	public void Create()

	{
		// Without UI.instance nothing is built, so btn stays null and IsCreated stays false;
		// Update checks for the null button.
		if(null == UI.instance) return;

		string checkName = BtnUp;
		// The toolkit is chosen by the up image's name and this object's layer.
		UIToolkit uiToolkit = UI.instance.getToolkit( checkName, gameObject.layer);

        UIResizer resizer = GetComponent<UIResizer>( );
        if ( resizer != null )
        {
            btn = UIButton.create(uiToolkit, BtnUp, BtnDown,
                                  0, 0, resizer.width, resizer.height, 0, pixelsExtruded );
		
            resizer.TestStretching(uiToolkit.textureInfoForFilename(checkName), btn);
        }
        else
        {
            btn = UIButton.create(uiToolkit, BtnUp, BtnDown, 0, 0);
        }
		
		// The button starts hidden.
		btn.hidden = true;
		btn.ChangeClient(UIElementGO.GO2UIElementGO(gameObject));
		
		Touchable.touchable = btn;

		// Widens the button's highlighted touch area by 30 on each edge.
		btn.highlightedTouchOffsets = new UIEdgeOffsets(30);
		btn.onTouchUpInside += (Action<UIButton>)Touchable.CallbackDelegate;
		
		// Objects named "BackButton" always use the "BackButton" sound, replacing any inspector
		// value.
		if(gameObject.name == "BackButton" )
			m_TouchUpSFX = "BackButton";
		
		if ( !String.IsNullOrEmpty( m_TouchUpSFX ) )
		{
			btn.onTouchUpInside += ( obj ) => {
				AudioManager.PlaySFX( m_TouchUpSFX, m_SFXVolume );
            };
		}

		if (Touchable.centerize)
		{
			btn.centerize();
		}

		// When the up and down images differ, both colors are forced to white, so only the image
		// swap shows the press.
		if (BtnUp != BtnDown)
		{
			ColorDown = ColorUp = Color.white;
		}

        _IsCreated = true;
	}

    void Update()
    {
        if (btn == null)
            return;

        // The color is written only on frames where the highlight state changes.
        if (highlighted != btn.highlighted)
        {
            highlighted = btn.highlighted;
            UpdateColor();
        }
    }

    void UpdateColor()
    {
        if (highlighted)
        {
            btn.color = ColorDown;
        }
        else
        {
            btn.color = ColorUp;
        }
    }

    public void OnDestroy()
    {
		if(null != btn) btn.destroy( );
		btn = null;
        BtnUp = BtnDown = null;
		m_TouchUpSFX = null;
        _Touchable = null;
    }
}
