using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	[HideInInspector]
	public UIAnchorInfo anchorInfo;

    public UIxAnchor OriginUIxAnchor;
    public UIyAnchor OriginUIyAnchor;
	public GameObject ParentUIObject;
	public UIxAnchor ParentUIxAnchor;
	public UIyAnchor ParentUIyAnchor;
	[HideInInspector]
	public string parentUIName;
	private UIAnchor parentAnchor;
	public UIxAnchor UIxAnchor;
	public UIyAnchor UIyAnchor;
	public UIzAnchor UIzAnchor;
	private float AnchorDepth;
	public UIPrecision AnchorPrecision = UIPrecision.Pixels;
	public Vector3 AnchorOffset = Vector3.zero;
	public Vector3 AnchorEulerAngles = Vector3.zero;
	public GameObject AlternateAnchor;
	public string AlternateAnchorName;
	public int parentInstanceID;
	public int AlternateAnchorInstanceID;
	private UIElement _UIElt;
	private UIElement UIElt
	{
		get
		{
			if (null == _UIElt)
			{
				_UIElt = gameObject.GetComponent<UIElement>();
				if (null == _UIElt)
				{
					_UIElt = gameObject.AddComponent<UIElementGO>();
					(_UIElt as UIElementGO).Create();
				}
			}

			return _UIElt;
		}
	}
	
	public bool LiveEditPosition = false;
	private bool _LiveEditPosition = false;
	private GameObject previousParent = null;
	public bool LiveEditRotation = false;
	public bool LiveEditScaling = false;
	[HideInInspector]
	public bool resetRotation = false;
	[HideInInspector]
	public bool AnchorInited = false;
	private bool _AnchorInited = false;
	[HideInInspector]
	public bool PositionInited = false;
	public float position_t = -1.0f;
	private Vector3 _GlobalPosition;
	public bool interpolation = false;
	public bool toAlternate = false;
	[HideInInspector]
	public bool RotationInited = false;

	private UIAnchor _Alternate;

	public System.Action<UIAnchor> onEndCallback = null;

	protected void Awake()
	{
		transform.localEulerAngles = Vector3.zero; // not a matter
	}
	
	protected void Start()
	{
		if(ParentUIObject == null && parentUIName != string.Empty)
		{
			ParentUIObject = GameObjectExtensions.FindDependency(parentInstanceID);
		}
		else if(ParentUIObject != null)
		{
			parentInstanceID = GameObjectExtensions.HasDependency(ParentUIObject);
			parentUIName = ParentUIObject.name;
		}

		if (null != ParentUIObject)
		{
			parentAnchor = ParentUIObject.GetComponent<UIAnchor>();
		}


		if(AlternateAnchor == null && AlternateAnchorName != string.Empty)
		{
			AlternateAnchor = GameObjectExtensions.FindDependency(AlternateAnchorInstanceID);
		}
		else if(AlternateAnchor != null)
		{
			AlternateAnchorInstanceID = GameObjectExtensions.HasDependency(AlternateAnchor);
			AlternateAnchorName = AlternateAnchor.name;
		}

		if(AlternateAnchor != null)
		{
			UIResizer sourceResizer = gameObject.GetComponent<UIResizer>();
			UIResizer destinationResizer = AlternateAnchor.GetComponent<UIResizer>();

			if(sourceResizer != null)
			{
				if(destinationResizer == null)
				{
					destinationResizer = AlternateAnchor.AddComponent<UIResizer>();
				}
				destinationResizer.widthEditor = sourceResizer.widthEditor;
				destinationResizer.heightEditor = sourceResizer.heightEditor;
				destinationResizer.precision = sourceResizer.precision;
			}
		}
	}
	
	protected void Update()
	{
	}

	public void resetAnchor()
	{
		AnchorInited = false;
		PositionInited = false;
		RotationInited = false;
		SetAnchor();
	}

	public void SetAnchor ()
	{
		if (false == PositionInited) 
		{
			SetPosition();
		}	
		if (false == RotationInited) 
		{
			SetRotation();
		}

		AnchorInited = true;
		_AnchorInited = true;
	}
	
	public void SetPosition ()
	{
		anchorInfo = UIAnchorInfo.DefaultAnchorInfo();
        var uiObject = this.UIElt.uiObject;
        if( uiObject != null )
            anchorInfo = uiObject.anchorInfo;
		parentAnchor = null;
		if (null != ParentUIObject)
		{
			UIElement parentUIElt = ParentUIObject.GetComponent<UIElement>();
			if (null != parentUIElt)
			{
				anchorInfo.ParentUIObject = parentUIElt.uiObject;
			}
			parentAnchor = ParentUIObject.GetComponent<UIAnchor>();
		}

		if (null != parentAnchor && false == parentAnchor.PositionInited) 
		{	
			parentAnchor.SetPosition ();
		}

		if (!(uiObject is UITextInstance) && !(uiObject is UISprite))
		{
			// OriginU-Anchors need to be ignored for UISprite and for UITextInstance
			anchorInfo.OriginUIxAnchor = OriginUIxAnchor;
			anchorInfo.OriginUIyAnchor = OriginUIyAnchor;
		}
		anchorInfo.ParentUIxAnchor = ParentUIxAnchor;
		anchorInfo.ParentUIyAnchor = ParentUIyAnchor;
		anchorInfo.UIxAnchor = UIxAnchor;
		anchorInfo.UIyAnchor = UIyAnchor;
		anchorInfo.UIPrecision = AnchorPrecision;
		anchorInfo.OffsetX = AnchorOffset.x;
		anchorInfo.OffsetY = AnchorOffset.y;
		AnchorDepth = GetAnchorDepth(parentAnchor);
		#if UNITY_EDITOR
        log.debug("[ANCHOR] OriginUIxAnchor={0} OriginUIyAnchor={1} ParentUIxAnchor={2} ParentUIyAnchor={3}",
            anchorInfo.OriginUIxAnchor, anchorInfo.OriginUIyAnchor, anchorInfo.ParentUIxAnchor, anchorInfo.ParentUIyAnchor );
        log.debug("[ANCHOR] AnchorOffset ={0} AnchorPrecision={1} ", anchorInfo.UIPrecision, AnchorOffset );
		#endif

        if( uiObject != null )
		{
			transform.localPosition = new Vector3(0f, 0f, AnchorDepth);
            IPositionable at = uiObject;
			at.anchorInfo = anchorInfo;
			at.position = transform.position;	// NOTE: UIAnchor's current positions provides parent position reference to one below from hierarchy.
			at.refreshPosition(); // This should set z too.
			_GlobalPosition = at.position;
			ClipPlaneAutoFix();
		}

		PositionInited = true;
	}
	
	public Vector3 GetPosition()
	{
		return _GlobalPosition;
	}

	public UIAnchor Alternate
	{
		get
		{
			if(null == _Alternate)
			{
				if(AlternateAnchor != null)
				{
					_Alternate = AlternateAnchor.GetComponent<UIAnchor>();
				}
			}

			return _Alternate;
		}
	}

	public void animatePosition(float duration, Utility.EasingFunc easing, bool toAlternate = false)
	{
		this.toAlternate = toAlternate;
		this.interpolation = true;
		Utility.AnimateGeneric(duration, easing, t => interpolatePosition(t), () => OnEndCallback(), this);
	}

	void OnEndCallback()
	{
		if( this.onEndCallback != null )
		{	this.onEndCallback(this);
		}
	}
	
	public void interpolatePosition()
	{
		if (position_t < 0 || position_t > 1) return;
		interpolatePosition(position_t);
	}
	
	public void interpolatePosition(float t) // will assume we're working with a single anchored object - this works only for 2 specific screen 
	{
		if (!this.interpolation) return;
		
		t = Mathf.Clamp01(t);
		
		Vector3 A, B;
		if (this.toAlternate) 
		{	A = GetPosition();
			B = this.Alternate.GetPosition();
		}
		else 
		{	A = this.Alternate.GetPosition();
			B = GetPosition();
		}

		this.transform.position = Vector3.Lerp(A, B, t);
		Utility.UpdateTransformInChildren(this.gameObject, true);
	}
	

	public void UpdatePositionFromUIObject()
	{
		UIObject uiObject = UIElt.uiObject;
		if (uiObject == null)
			return;
		ParentUIxAnchor = uiObject.anchorInfo.ParentUIxAnchor;
		ParentUIyAnchor = uiObject.anchorInfo.ParentUIyAnchor;
		UIxAnchor = uiObject.anchorInfo.UIxAnchor;
		UIyAnchor = uiObject.anchorInfo.UIyAnchor;
		OriginUIxAnchor = uiObject.anchorInfo.OriginUIxAnchor;
		OriginUIyAnchor = uiObject.anchorInfo.OriginUIyAnchor;
		AnchorPrecision = uiObject.anchorInfo.UIPrecision;
		AnchorOffset.x = uiObject.anchorInfo.OffsetX;
		AnchorOffset.y = uiObject.anchorInfo.OffsetY;
	}

	void ClipPlaneAutoFix()
	{
		float nearClip = Mathf.Min(UI.instance.uiCamera.nearClipPlane, UI.instance.uiCamera.farClipPlane);
		float farClip = Mathf.Max(UI.instance.uiCamera.nearClipPlane, UI.instance.uiCamera.farClipPlane);
		
		bool nearChanged = (UI.instance.uiCamera.nearClipPlane != nearClip);
		bool farChanged = (UI.instance.uiCamera.farClipPlane != farClip);
		if (nearChanged || farChanged)
		{
			if (nearChanged)
			{
				log.debug("[UIAnchor] had to readjust nearClipPlane because it was greater than farClipPlane");
			}
			if (farChanged)
			{
				log.debug("[UIAnchor] had to readjust farClipPlane because it was less than nearClipPlane");
			}
			UI.instance.uiCamera.nearClipPlane = nearClip;
			UI.instance.uiCamera.farClipPlane = farClip;
		}
			
		float ourClip = transform.position.z;
		
		nearChanged = ourClip < nearClip;
		farChanged = ourClip > farClip;
		
		if (nearChanged || farChanged)
		{
			if (nearChanged)
			{
				UI.instance.uiCamera.nearClipPlane = ourClip;
				log.debug("[UIAnchor] had to readjust nearClipPlane because it was beyond it.");
				
			}
			if (farChanged)
			{
				UI.instance.uiCamera.farClipPlane = ourClip;
				log.debug("[UIAnchor] had to readjust farClipPlane because it was beyond it.");
			}
		}
	}
	
	float GetAnchorDepth(UIAnchor parentAnchor)
	{
		float afterRef = 0f;
		Camera cam = UIToolkit.GetRenderCamera(this.gameObject.layer);
		float nearZ = cam.transform.position.z;
		float farZ = nearZ + cam.far;
		
		if (null == parentAnchor)
		{
			switch (UIzAnchor)
			{
			case UIzAnchor.Near:
				afterRef = nearZ;
				break;
			case UIzAnchor.Far:
				afterRef = farZ;
				break;
			case UIzAnchor.Middle:
				afterRef = (farZ + nearZ) / 2.0f;
				break;
			}
		}

		float max = Mathf.Abs(farZ - nearZ);
		switch (AnchorPrecision)
		{
		case UIPrecision.RateOfParent:
			afterRef += max * AnchorOffset.z;
			break;
		case UIPrecision.Pixels:
			afterRef += AnchorOffset.z;
			break;
		}

		return afterRef;
	}
	
	void SetRotation()
	{
		if(AnchorEulerAngles == Vector3.zero || AnchorEulerAngles == transform.localEulerAngles)
		{
			RotationInited = true;
			return;
		}

		transform.localEulerAngles = Vector3.zero;

		UIAnchor[] childAnchorList = GetComponentsInChildren<UIAnchor>(false);
		foreach(UIAnchor childAnchor in childAnchorList)
		{
			if( childAnchor != null && childAnchor.enabled
			   && childAnchor.RotationInited == false && childAnchor != this
			   )
			{
				childAnchor.SetAnchor();
			}
		}
		
		transform.Rotate(AnchorEulerAngles);

		AnchorEulerAngles = transform.localEulerAngles;
		
		RotationInited = true;
	}

	protected void OnDestroy()
	{
		ParentUIObject = null;
		parentUIName = null;

		parentAnchor = null;
		AlternateAnchor = null;
		AlternateAnchorName = null;
		_UIElt = null;

		previousParent = null;
		_Alternate = null;

		onEndCallback = null;
	}
}
