// Stand-in for UIToolkit's UISprite: a sprite showing one frame of its toolkit's (blank) atlas, sized and placed in screen pixels.
using UnityEngine;

public class UISprite : UIObject
{
	public bool autoRefreshPositionOnScaling;
	internal string frameName;
	internal UITextInstance text;

	// A width or height of 0 takes the frame's size. (x, y) is the top-left corner in pixels from the screen's top-left.
	internal UISprite(UIToolkit manager, string filename, int xPos, int yPos, float width, float height, int depth) : base(manager, filename)
	{
		frameName = filename;
		if (width <= 0f || height <= 0f)
		{
			Rect f = manager != null ? manager.textureInfoForFilename(filename).frame : new Rect(0f, 0f, UIToolkit.placeholderFrameSize, UIToolkit.placeholderFrameSize);
			width = f.width;
			height = f.height;
		}
		_width = width;
		_height = height;
		position = new Vector3(xPos, -yPos, depth);
		if (manager != null)
			manager.addSprite(this);
	}

	public UIToolkit manager
	{
		get { return toolkit; }
		set { toolkit = value; }
	}

	public void setSize(float width, float height)
	{
		_width = width;
		_height = height;
	}

	// Makes the centre the sprite's origin (so it scales and rotates about it) without moving it on screen.
	public void centerize()
	{
		UIAnchorInfo a = anchorInfo;
		if (a.OriginUIxAnchor == UIxAnchor.Center && a.OriginUIyAnchor == UIyAnchor.Middle)
			return;
		Rect r = screenRect();
		a.OriginUIxAnchor = UIxAnchor.Center;
		a.OriginUIyAnchor = UIyAnchor.Middle;
		anchorInfo = a;
		position = new Vector3(r.x + r.width / 2f, -(r.y + r.height / 2f), position.z);
	}

	// The glyph sprite of a text instance follows the text's place and size.
	public void updateVertPositions()
	{
		if (text != null)
			text.placeGlyphs();
	}

	internal override void onScaled()
	{
		if (autoRefreshPositionOnScaling)
			refreshPosition();
	}
}

public class UITexture : UISprite
{
	UITexture(UIToolkit manager, string filename, int xPos, int yPos, float width, float height, int depth) : base(manager, filename, xPos, yPos, width, height, depth)
	{
		uvFrame = new Rect(0f, 0f, 1f, 1f);
	}

	public static UITexture create(UIToolkit manager, string filename, int xPos, int yPos, int depth)
	{
		return new UITexture(manager, filename, xPos, yPos, 0f, 0f, depth);
	}

	public static UITexture create(UIToolkit manager, string filename, int xPos, int yPos, float width, float height, int depth, int pixelsExtruded)
	{
		return new UITexture(manager, filename, xPos, yPos, width, height, depth);
	}

	public Rect uvFrame { get; set; }

	public void setSpriteImage(string filename)
	{
		frameName = filename;
		uvFrame = new Rect(0f, 0f, 1f, 1f);
	}

	public void useNaturalSize(string filename)
	{
		Rect f = manager != null ? manager.textureInfoForFilename(filename).frame : new Rect(0f, 0f, UIToolkit.placeholderFrameSize, UIToolkit.placeholderFrameSize);
		setSize(f.width, f.height);
	}

	// Shrinks the texture, keeping its aspect, to fit within width x height.
	public void bound(float width, float height)
	{
		float k = Mathf.Min(width / _width, height / _height);
		if (k < 1f)
			setSize(_width * k, _height * k);
	}

	public bool Overlaps(UITexture other)
	{
		if (other == null)
			return false;
		Rect a = screenRect(), b = other.screenRect();
		return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
	}

	// Turns the texture by angle (degrees, about z) around its point (anchorX, anchorY) pixels from its top-left corner,
	// and puts that point (xPixels, yPixels) from the screen's top-left.
	public void pixelsFromTopLeftRotatedAroundAnchor(int yPixels, int xPixels, float angle, int anchorX, int anchorY)
	{
		UIAnchorInfo a = anchorInfo;
		Vector3 s = scale;
		float w = width * Mathf.Abs(s.x), h = height * Mathf.Abs(s.y);
		Vector3 pivotFromOrigin = new Vector3(anchorX - frac(a.OriginUIxAnchor) * w, -(anchorY - frac(a.OriginUIyAnchor) * h), 0f);
		Quaternion turn = Quaternion.Euler(0f, 0f, angle);
		eulerAngles = new Vector3(0f, 0f, angle);
		position = new Vector3(xPixels, -yPixels, position.z) - turn * pivotFromOrigin;
	}
}
