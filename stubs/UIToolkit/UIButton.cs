// Stand-in for UIToolkit's buttons: UIButton, UIStateButton and UIToggleButton, touchable sprites of blank atlas frames.
using System;

/// <summary>
/// highlightedFilename is ignored and the size is 0 by 0; UIToolkit sizes the button from its atlas
/// frame and shows the highlighted frame while it is touched.
/// </summary>
public class UIButton : UITouchableSprite
{
	public event Action<UIButton> onTouchUpInside;

	internal UIButton(UIToolkit manager, string filename, int xPos, int yPos, float width, float height, int depth) : base(manager, filename, xPos, yPos, width, height, depth)
	{
	}

	public static UIButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos)
	{
		return new UIButton(manager, filename, xPos, yPos, 0f, 0f, 1);
	}

	public static UIButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, float width, float height, int depth, int pixelsExtruded)
	{
		return new UIButton(manager, filename, xPos, yPos, width, height, depth);
	}

	internal override void touchUpInside()
	{
		if (onTouchUpInside != null)
			onTouchUpInside(this);
	}
}

public class UIStateButton : UIButton
{
	UIStateButton(UIToolkit manager, string filename, int xPos, int yPos) : base(manager, filename, xPos, yPos, 0f, 0f, 1)
	{
	}

	public static new UIStateButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos)
	{
		return new UIStateButton(manager, filename, xPos, yPos);
	}
}

// Lifting a touch inside flips selected and raises onToggle; setting selected raises nothing.
public class UIToggleButton : UITouchableSprite
{
	public event Action<UIToggleButton, bool> onToggle;
	public bool selected;

	UIToggleButton(UIToolkit manager, string filename, int xPos, int yPos, float width, float height, int depth) : base(manager, filename, xPos, yPos, width, height, depth)
	{
	}

	public static UIToggleButton create(UIToolkit manager, string filename, string selectedFilename, string highlightedFilename, int xPos, int yPos)
	{
		// UIToolkit shows the selected and highlighted frames, but this stub ignores both names.
		return new UIToggleButton(manager, filename, xPos, yPos, 0f, 0f, 1);
	}

	public static UIToggleButton create(UIToolkit manager, string filename, string selectedFilename, string highlightedFilename, int xPos, int yPos, float width, float height, int depth, int pixelsExtruded)
	{
		return new UIToggleButton(manager, filename, xPos, yPos, width, height, depth);
	}

	internal override void touchUpInside()
	{
		selected = !selected;
		if (onToggle != null)
			onToggle(this, selected);
	}
}
