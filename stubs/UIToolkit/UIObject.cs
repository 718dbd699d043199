// Stand-in for UIToolkit's UIObject: a UI element whose client GameObject's transform holds its place, in screen pixels.
using System;
using UnityEngine;

// World x is pixels from the screen's left edge and world y is minus the pixels down from its top edge (the UI camera
// looks at them that way). Rectangles the library reports (touchFrame) are in the toolkit's screen coordinates: origin
// top-left, y down. width and height are the object's own size; the client's scale multiplies them on screen.
public class UIObject : IPositionable
{
	GameObject _client;
	bool ownsClient;
	internal UIElement element;
	internal UIToolkit toolkit;
	internal bool destroyed;
	protected float _width, _height;
	UIAnchorInfo _anchorInfo = UIAnchorInfo.DefaultAnchorInfo();
	Color _color = Color.white;
	bool _hidden;

	internal bool touchHighlighted;
	internal UIEdgeOffsets touchNormalOffsets, touchHighlightedOffsets;
	Rect lastTouchFrame;

	internal UIObject(UIToolkit manager, string name)
	{
		toolkit = manager;
		_client = new GameObject(name);
		ownsClient = true;
		if (manager != null)
		{
			_client.transform.parent = manager.transform;
			_client.layer = manager.gameObject.layer;
		}
	}

	public UIObject(UIElement element, float width, float height, UIAnchorInfo anchorInfo)
	{
		_client = element.gameObject;
		this.element = element;
		_width = width;
		_height = height;
		_anchorInfo = anchorInfo;
		_hidden = element.hidden;
		element.uiObject = this;
	}

	public GameObject client { get { return _client; } }

	// The element's GameObject becomes the client: the object now sits where that GameObject is.
	public void ChangeClient(UIElement newClient)
	{
		if (newClient.uiObject != null && newClient.uiObject != this)
			newClient.uiObject.destroy();
		if (ownsClient && _client != null)
			UnityEngine.Object.Destroy(_client);
		_client = newClient.gameObject;
		ownsClient = false;
		element = newClient;
		newClient.uiObject = this;
	}

	public Vector3 position
	{
		get { return _client.transform.position; }
		set { _client.transform.position = value; }
	}

	public Vector3 scale
	{
		get { return _client.transform.localScale; }
		set
		{
			_client.transform.localScale = value;
			onScaled();
		}
	}

	public Vector3 localScale
	{
		get { return scale; }
		set { scale = value; }
	}

	public Vector3 eulerAngles
	{
		get { return _client.transform.localEulerAngles; }
		set { _client.transform.localEulerAngles = value; }
	}

	public Transform parent
	{
		get { return _client.transform.parent; }
		set { _client.transform.parent = value; }
	}

	public float zIndex
	{
		get { return _client.transform.localPosition.z; }
		set
		{
			Vector3 p = _client.transform.localPosition;
			p.z = value;
			_client.transform.localPosition = p;
		}
	}

	public virtual float width { get { return _width; } }

	public virtual float height { get { return _height; } }

	public virtual Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public virtual bool hidden
	{
		get { return _hidden; }
		set { _hidden = value; }
	}

	public virtual UIAnchorInfo anchorInfo
	{
		get { return _anchorInfo; }
		set { _anchorInfo = value; }
	}

	// The parent object positions count from; a client made by the library also moves under the parent's client.
	public UIObject parentUIObject
	{
		get { return anchorInfo.ParentUIObject; }
		set
		{
			UIAnchorInfo a = anchorInfo;
			a.ParentUIObject = value;
			anchorInfo = a;
			if (ownsClient)
				_client.transform.parent = value != null ? value.client.transform : (toolkit != null ? toolkit.transform : null);
		}
	}

	public virtual void updateTransform()
	{
	}

	internal virtual void onScaled()
	{
	}

	public virtual void destroy()
	{
		if (destroyed)
			return;
		destroyed = true;
		if (toolkit != null)
			toolkit.forget(this);
		if ((object)element != null && element.uiObject == this)
			element.uiObject = null;
		if (ownsClient && _client != null)
			UnityEngine.Object.Destroy(_client);
	}

	// Places the object from its anchorInfo (see UIAnchorInfo), keeping its depth.
	public void refreshPosition()
	{
		UIAnchorInfo a = anchorInfo;
		Rect pr = a.ParentUIObject != null ? a.ParentUIObject.screenRect() : new Rect(0f, 0f, Screen.width, Screen.height);
		float ox = a.OffsetX, oy = a.OffsetY;
		if (a.UIPrecision == UIPrecision.RateOfParent)
		{
			ox *= pr.width;
			oy *= pr.height;
		}
		float x = pr.x + frac(a.ParentUIxAnchor) * pr.width + (a.UIxAnchor == UIxAnchor.Right ? -ox : ox);
		float y = pr.y + frac(a.ParentUIyAnchor) * pr.height + (a.UIyAnchor == UIyAnchor.Bottom ? -oy : oy);
		Vector3 s = scale;
		x += (frac(a.OriginUIxAnchor) - frac(a.UIxAnchor)) * width * Mathf.Abs(s.x);
		y += (frac(a.OriginUIyAnchor) - frac(a.UIyAnchor)) * height * Mathf.Abs(s.y);
		position = new Vector3(x, -y, position.z);
	}

	void place(UIxAnchor x, UIyAnchor y, UIPrecision precision, float offsetX, float offsetY)
	{
		UIAnchorInfo a = anchorInfo;
		a.ParentUIxAnchor = a.UIxAnchor = x;
		a.ParentUIyAnchor = a.UIyAnchor = y;
		a.UIPrecision = precision;
		a.OffsetX = offsetX;
		a.OffsetY = offsetY;
		anchorInfo = a;
		refreshPosition();
	}

	public void pixelsFromCenter(int yPixels, int xPixels) { place(UIxAnchor.Center, UIyAnchor.Middle, UIPrecision.Pixels, xPixels, yPixels); }

	public void pixelsFromTop(int yPixels) { place(UIxAnchor.Center, UIyAnchor.Top, UIPrecision.Pixels, 0f, yPixels); }

	public void pixelsFromTopLeft(int yPixels, int xPixels) { place(UIxAnchor.Left, UIyAnchor.Top, UIPrecision.Pixels, xPixels, yPixels); }

	public void pixelsFromTopRight(int yPixels, int xPixels) { place(UIxAnchor.Right, UIyAnchor.Top, UIPrecision.Pixels, xPixels, yPixels); }

	public void pixelsFromBottomLeft(int yPixels, int xPixels) { place(UIxAnchor.Left, UIyAnchor.Bottom, UIPrecision.Pixels, xPixels, yPixels); }

	public void pixelsFromBottomRight(int yPixels, int xPixels) { place(UIxAnchor.Right, UIyAnchor.Bottom, UIPrecision.Pixels, xPixels, yPixels); }

	// Fractions (0..1) of the parent's or the screen's size.
	public void positionFromBottomLeft(float percentFromBottom, float percentFromLeft) { place(UIxAnchor.Left, UIyAnchor.Bottom, UIPrecision.RateOfParent, percentFromLeft, percentFromBottom); }

	public UIAnimation positionTo(float duration, Vector3 target, Func<float, float> ease)
	{
		return UIAnimation.start(this, UIAnimation.Property.Position, duration, position, target, ease);
	}

	public UIAnimation scaleTo(float duration, Vector3 target, Func<float, float> ease)
	{
		return UIAnimation.start(this, UIAnimation.Property.Scale, duration, scale, target, ease);
	}

	public UIAnimation alphaFromTo(float duration, float start, float target, Func<float, float> ease)
	{
		return UIAnimation.start(this, UIAnimation.Property.Alpha, duration, new Vector3(start, 0f, 0f), new Vector3(target, 0f, 0f), ease);
	}

	internal static float frac(UIxAnchor a) { return a == UIxAnchor.Left ? 0f : a == UIxAnchor.Center ? 0.5f : 1f; }

	internal static float frac(UIyAnchor a) { return a == UIyAnchor.Top ? 0f : a == UIyAnchor.Middle ? 0.5f : 1f; }

	// Where the object shows, in screen coordinates (origin top-left, y down).
	internal Rect screenRect()
	{
		Vector3 p = position, s = scale;
		float w = width * Mathf.Abs(s.x), h = height * Mathf.Abs(s.y);
		UIAnchorInfo a = anchorInfo;
		return new Rect(p.x - frac(a.OriginUIxAnchor) * w, -p.y - frac(a.OriginUIyAnchor) * h, w, h);
	}

	// Touch handling, driven by the UI manager for the touchables (ITouchable) among the subclasses.
	internal virtual bool touchDisabled { get { return false; } }

	internal bool takesTouches
	{
		get
		{
			if (destroyed || hidden || touchDisabled || _client == null)
				return false;
			if ((object)element != null && (element == null || !element.enabled || !element.gameObject.activeInHierarchy))
				return false;
			return true;
		}
	}

	internal Rect touchRect()
	{
		Rect r = screenRect();
		UIEdgeOffsets o = touchHighlighted ? touchHighlightedOffsets : touchNormalOffsets;
		return new Rect(r.x - o.left, r.y - o.top, r.width + o.left + o.right, r.height + o.top + o.bottom);
	}

	internal bool touchFrameDirty()
	{
		Rect r = touchRect();
		bool dirty = r != lastTouchFrame;
		lastTouchFrame = r;
		return dirty;
	}

	internal virtual void setHighlighted(bool value) { touchHighlighted = value; }

	internal virtual void touchBegan(Vector2 point) { setHighlighted(true); }

	internal virtual void touchMoved(Vector2 point) { setHighlighted(touchRect().Contains(point)); }

	internal virtual void touchEnded(Vector2 point, bool inside)
	{
		setHighlighted(false);
		if (inside)
			touchUpInside();
	}

	internal virtual void touchUpInside()
	{
	}
}
