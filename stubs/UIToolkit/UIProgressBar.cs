// Stand-in for UIToolkit's UIProgressBar: a bar sprite filled to its value (0..1).
using UnityEngine;

// When resizeTextureOnChange is on, the bar's width (HORIZONTAL) or height (VERTICAL) is its full size times the
// value, growing from its origin side; otherwise it keeps its full size (the fill would be cut from its UVs).
public class UIProgressBar : UISprite
{
	public enum eORIENTATION
	{
		HORIZONTAL,
		VERTICAL
	}

	public bool switchSide;
	public eORIENTATION orientation;
	bool _resize = true;
	float _value;
	float fullWidth, fullHeight;

	UIProgressBar(UIToolkit manager, string filename, int xPos, int yPos, float width, float height, bool rightToLeft, int depth) : base(manager, filename, xPos, yPos, width, height, depth)
	{
		switchSide = rightToLeft;
		fullWidth = _width;
		fullHeight = _height;
	}

	public static UIProgressBar create(UIToolkit manager, string filename, int xPos, int yPos, bool rightToLeft, int depth)
	{
		return new UIProgressBar(manager, filename, xPos, yPos, 0f, 0f, rightToLeft, depth);
	}

	public static UIProgressBar create(UIToolkit manager, string filename, int xPos, int yPos, float width, float height, bool rightToLeft, int depth, int pixelsExtruded)
	{
		return new UIProgressBar(manager, filename, xPos, yPos, width, height, rightToLeft, depth);
	}

	public float value
	{
		get { return _value; }
		set
		{
			_value = Mathf.Clamp01(value);
			fill();
		}
	}

	public bool resizeTextureOnChange
	{
		get { return _resize; }
		set
		{
			_resize = value;
			fill();
		}
	}

	// The bar's UVs are not kept here: the placeholder frame has none to reset.
	public void resetUVframe()
	{
	}

	public void resetSize()
	{
		_width = fullWidth;
		_height = fullHeight;
		fill();
	}

	public void setOrigin(UIxAnchor x, UIyAnchor y)
	{
		UIAnchorInfo a = anchorInfo;
		a.OriginUIxAnchor = x;
		a.OriginUIyAnchor = y;
		anchorInfo = a;
	}

	void fill()
	{
		_width = fullWidth;
		_height = fullHeight;
		if (!_resize)
			return;
		if (orientation == eORIENTATION.HORIZONTAL)
			_width = fullWidth * _value;
		else
			_height = fullHeight * _value;
	}
}
