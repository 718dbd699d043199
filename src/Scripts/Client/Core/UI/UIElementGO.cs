/*
 * Creates the UIObject behind a GameObject on Start, either touchable or plain. It is sized by a
 * UIResizer when one exists, otherwise 0 by 0. It takes the UIAnchor's anchor info when that
 * anchor is enabled. A touchable object is connected to UITouchableGO's callback and registered
 * with the toolkit for the object's layer. updateVertPositions computes four corner offsets from
 * the origin anchors and the size. GO2UIElementGO returns the existing component or adds one.
 */
using UnityEngine;

public class UIElementGO : UIElement
{
	public bool isTouchable = false;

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

	public bool drawVertices = false;
	public bool drawOnlyThisOne = false;

	public static bool hideVertices;
	public static GameObject drawOnlyThisObj;

	public float Width
	{
		get
		{
			return uiObject.width;
		}
	}
	
	public float Height
	{
		get
		{
			return uiObject.height;
		}
	}

    [HideInInspector]
	public UIAnchor uiAnchor;
	
	public static bool drawCubes = false;

	protected bool created = false;

	public bool liveUpdateTransform;

	public bool usingAnchor
	{
		get
		{
			return (null != uiAnchor && uiAnchor.enabled == true);
		}
	}
		
	protected void Awake()
	{
		// The anchor is cached here so that usingAnchor is ready when Start calls Create.
		uiAnchor = GetComponent<UIAnchor>();
		hidden = true;
	}

	protected void Start()
	{
		// Create is public and may already have been called, for example through UIAnchor; the
		// flag prevents a second build.
		if (!created)
		{
			Create();
		}
	}

	public virtual void Create()
	{
		// An existing uiObject is kept, but its corner offsets are still recomputed below.
		if (null == uiObject) 
		{
			UIResizer res = GetComponent<UIResizer>();
			float width = 0f, height = 0f;
			if (null != res)
			{
				width = res.width;
				height = res.height;
			}
			
			if (isTouchable)
			{
				uiObject = new UITouchableObject(this, width, height, usingAnchor ? uiAnchor.anchorInfo : UIAnchorInfo.DefaultAnchorInfo());
				Touchable.touchable = (uiObject as UITouchableObject);
				(uiObject as UITouchableObject).onTouch += (System.Action<UITouchableObject>)Touchable.CallbackDelegate;
				drawVertices = false;
				UIToolkit uiToolkit = UI.instance.getToolkit( gameObject.layer );
				uiToolkit.addTouchable( Touchable.touchable );
			}
			else
			{
				uiObject = new UIObject(this, width, height, usingAnchor ? uiAnchor.anchorInfo : UIAnchorInfo.DefaultAnchorInfo());
			}
		}

		updateVertPositions();
		created = true;
	}

	protected virtual void Update()
	{
		if (liveUpdateTransform)
		{
			updateTransform();
		}
	}

	public void updateVertPositions()
	{
		// With Width 100 and Height 40, Center and Middle origins give v1 (-50, 20), v2 (50, 20),
		// v3 (50, -20) and v4 (-50, -20). Left and Top origins put v1 at zero, with the rest
		// extending right and down.
		v1 = Vector3.zero;
		
		switch (uiObject.anchorInfo.OriginUIxAnchor)
		{
			case UIxAnchor.Left:
				break;
			case UIxAnchor.Center:
				v1 += new Vector3(-Width / 2, 0f, 0f);
				break;
			case UIxAnchor.Right:
				v1 += new Vector3(-Width, 0f, 0f);
				break;
		}
		
		switch (uiObject.anchorInfo.OriginUIyAnchor)
		{
			case UIyAnchor.Top:
				break;
			case UIyAnchor.Middle:
				v1 += new Vector3(0f, Height / 2, 0f);
				break;
			case UIyAnchor.Bottom:
				v1 += new Vector3(0f, Height, 0f);
				break;
		}
		v2 = v1 + new Vector3(Width, 0f, 0f);
		v3 = v2 + new Vector3(0f, -Height, 0f);
		v4 = v3 + new Vector3(-Width, 0f, 0f);
		
		// Text instances also refresh the vertices of their multi-sprite.
		if (uiObject is UITextInstance)
		{
			UITextInstance textO = uiObject as UITextInstance;
			
			if (textO.multiSprite != null)
			{
				textO.multiSprite.updateVertPositions();
			}
		}
	}

	Vector3 v1 = default(Vector3), v2 = default(Vector3), v3 = default(Vector3), v4 = default(Vector3);

	public static UIElementGO GO2UIElementGO(GameObject existingClient)
	{
		UIElementGO res = existingClient.GetComponent<UIElementGO>( );
		if( res == null )
			res = existingClient.AddComponent<UIElementGO>();

		return res;
	}
}
