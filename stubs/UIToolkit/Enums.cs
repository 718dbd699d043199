// Stand-in for UIToolkit's layout enums: anchors, offset precision, text alignment and wrapping, slider layout.

// A horizontal point of a rectangle (its left edge, centre or right edge).
public enum UIxAnchor
{
	Left,
	Center,
	Right
}

// A vertical point of a rectangle (its top edge, middle or bottom edge).
public enum UIyAnchor
{
	Top,
	Middle,
	Bottom
}

// Where an anchored element's depth counts from, between the UI camera's near and far planes.
public enum UIzAnchor
{
	Near,
	Middle,
	Far
}

// How anchor offsets count: as a fraction of the parent's (or the screen's) size, or in pixels.
public enum UIPrecision
{
	RateOfParent,
	Pixels
}

public enum UITextAlignMode
{
	Left,
	Center
}

public enum UITextVerticalAlignMode
{
	Top,
	Center
}

// None keeps each line as written; WORDWRAP breaks lines at spaces to fit UIText.lineWrapWidth.
public enum UITextLineWrapMode
{
	None,
	WORDWRAP
}

public enum UISliderLayout
{
	Horizontal,
	Vertical
}
