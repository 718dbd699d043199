// Stand-in for UIToolkit's touchables: ITouchable, UIEdgeOffsets, UITouchableSprite and UITouchableObject, touched through the UI manager.
using System;
using UnityEngine;

public interface ITouchable
{
	bool highlighted { get; }
	Rect touchFrame { get; }
	bool in3D { get; set; }
	bool isTouchFrameDirty();
}

// Pixels a touch frame reaches beyond the object on each side.
public struct UIEdgeOffsets
{
	internal int top, left, bottom, right;

	public UIEdgeOffsets(int offset)
	{
		top = left = bottom = right = offset;
	}
}

public class UITouchableSprite : UISprite, ITouchable
{
	public bool disabled;

	internal UITouchableSprite(UIToolkit manager, string filename, int xPos, int yPos, float width, float height, int depth) : base(manager, filename, xPos, yPos, width, height, depth)
	{
	}

	public bool highlighted { get { return touchHighlighted; } }

	// The frame touches hit, in screen coordinates (origin top-left, y down), widened by the offsets of the current state.
	public Rect touchFrame { get { return touchRect(); } }

	public bool in3D { get; set; }

	public bool isTouchFrameDirty() { return touchFrameDirty(); }

	public UIEdgeOffsets normalTouchOffsets
	{
		get { return touchNormalOffsets; }
		set { touchNormalOffsets = value; }
	}

	public UIEdgeOffsets highlightedTouchOffsets
	{
		get { return touchHighlightedOffsets; }
		set { touchHighlightedOffsets = value; }
	}

	internal override bool touchDisabled { get { return disabled; } }
}

// An invisible touchable rectangle carried by a UIElement (the game's touchable UIElementGO).
public class UITouchableObject : UIObject, ITouchable
{
	public event Action<UITouchableObject> onTouch;

	public UITouchableObject(UIElement element, float width, float height, UIAnchorInfo anchorInfo) : base(element, width, height, anchorInfo)
	{
	}

	public bool highlighted { get { return touchHighlighted; } }

	public Rect touchFrame { get { return touchRect(); } }

	public bool in3D { get; set; }

	public bool isTouchFrameDirty() { return touchFrameDirty(); }

	internal override void touchUpInside()
	{
		if (onTouch != null)
			onTouch(this);
	}
}
