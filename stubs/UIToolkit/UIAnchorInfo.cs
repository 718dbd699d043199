// Stand-in for UIToolkit's UIAnchorInfo and IPositionable: how an object is placed against its parent object or the screen.
using UnityEngine;

public interface IPositionable
{
	UIAnchorInfo anchorInfo { get; set; }
	Vector3 position { get; set; }
	void refreshPosition();
}

// The point (UIxAnchor, UIyAnchor) of the object goes to the point (ParentUIxAnchor, ParentUIyAnchor) of the parent
// (ParentUIObject, or the screen when null), moved by the offsets: rightwards from a Left or Center anchor and leftwards
// from a Right one, downwards from a Top or Middle anchor and upwards from a Bottom one. The object's own position is its
// origin point (OriginUIxAnchor, OriginUIyAnchor).
public struct UIAnchorInfo
{
	public UIObject ParentUIObject;
	public UIxAnchor ParentUIxAnchor;
	public UIyAnchor ParentUIyAnchor;
	public UIxAnchor UIxAnchor;
	public UIyAnchor UIyAnchor;
	public UIxAnchor OriginUIxAnchor;
	public UIyAnchor OriginUIyAnchor;
	public UIPrecision UIPrecision;
	public float OffsetX;
	public float OffsetY;

	public static UIAnchorInfo DefaultAnchorInfo()
	{
		UIAnchorInfo a = new UIAnchorInfo();
		a.UIPrecision = UIPrecision.Pixels;
		return a;
	}
}
