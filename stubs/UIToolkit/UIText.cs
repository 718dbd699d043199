// Stand-in for UIToolkit's UIText, UITextInstance and UITextButton: text laid out with a placeholder font of fixed metrics.
using System;
using System.Collections.Generic;
using UnityEngine;

// The placeholder font: every line is lineHeight (32) pixels high and every character, space included, half as wide
// (16 pixels), both times the instance's textScale. Lines break at '\n' and, with WORDWRAP, at spaces so that no line
// is wider than lineWrapWidth (in unscaled pixels); a word longer than that is cut. A text of n lines is
// lineHeight * (1 + (n - 1) * lineSpacing) high.
public class UIText
{
	const int placeholderLineHeight = 32;

	public float lineSpacing = 1.2f;
	public float lineWrapWidth;
	public UITextLineWrapMode wrapMode;
	readonly UIToolkit _manager;

	public UIText(UIToolkit manager, string fontFilename, string textureFilename)
	{
		_manager = manager;
	}

	public UIToolkit manager { get { return _manager; } }

	public int lineHeight { get { return placeholderLineHeight; } }

	public UITextInstance addTextInstance(string text)
	{
		return new UITextInstance(this, text, 0f, 0f);
	}

	public UITextInstance addTextInstance(string text, float xPos, float yPos)
	{
		return new UITextInstance(this, text, xPos, yPos);
	}

	internal List<string> lines(string text)
	{
		float glyph = lineHeight * 0.5f;
		List<string> result = new List<string>();
		foreach (string paragraph in (text ?? "").Replace("\r", "").Split('\n'))
		{
			if (wrapMode == UITextLineWrapMode.None || lineWrapWidth <= 0f)
			{
				result.Add(paragraph);
				continue;
			}
			int max = Math.Max(1, (int)(lineWrapWidth / glyph));
			string line = "";
			foreach (string w in paragraph.Split(' '))
			{
				string word = w;
				while (word.Length > max)
				{
					if (line.Length > 0)
						result.Add(line);
					result.Add(word.Substring(0, max));
					word = word.Substring(max);
					line = "";
				}
				if (word.Length == 0)
					continue;
				string longer = line.Length == 0 ? word : line + " " + word;
				if (longer.Length > max)
				{
					result.Add(line);
					line = word;
				}
				else
					line = longer;
			}
			result.Add(line);
		}
		return result;
	}

	internal Vector2 measure(string text)
	{
		List<string> all = lines(text);
		int longest = 0;
		foreach (string line in all)
			longest = Math.Max(longest, line.Length);
		return new Vector2(longest * lineHeight * 0.5f, lineHeight * (1f + (all.Count - 1) * lineSpacing));
	}
}

// A text's position is its alignment point: left edge or centre across, top or middle down. The laid-out glyphs are the
// multiSprite, a sprite that covers the text.
public class UITextInstance : UIObject
{
	readonly UIText font;
	string _text;
	float _textScale = 1f;
	UITextAlignMode _alignMode;
	UITextVerticalAlignMode _verticalAlignMode;
	readonly UISprite glyphs;

	public bool buttonHack;

	internal UITextInstance(UIText font, string text, float xPos, float yPos) : base(font.manager, "UITextInstance")
	{
		this.font = font;
		_text = text ?? "";
		glyphs = new UISprite(font.manager, "UITextInstance glyphs", 0, 0, 1f, 1f, 0);
		glyphs.text = this;
		position = new Vector3(xPos, -yPos, 0f);
		setOrigin();
	}

	public UISprite multiSprite { get { return glyphs; } }

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? "";
			placeGlyphs();
		}
	}

	public float textScale
	{
		get { return _textScale; }
		set
		{
			_textScale = value;
			placeGlyphs();
		}
	}

	public UITextAlignMode alignMode
	{
		get { return _alignMode; }
		set
		{
			_alignMode = value;
			setOrigin();
		}
	}

	public UITextVerticalAlignMode verticalAlignMode
	{
		get { return _verticalAlignMode; }
		set
		{
			_verticalAlignMode = value;
			setOrigin();
		}
	}

	public void setText(float textScale, UITextAlignMode alignMode, UITextVerticalAlignMode verticalAlignMode, string text, Color color)
	{
		_textScale = textScale;
		_alignMode = alignMode;
		_verticalAlignMode = verticalAlignMode;
		_text = text ?? "";
		this.color = color;
		setOrigin();
	}

	public override float width { get { return font.measure(_text).x * _textScale; } }

	public override float height { get { return font.measure(_text).y * _textScale; } }

	public float xPos
	{
		get { return position.x; }
		set { position = new Vector3(value, position.y, position.z); }
	}

	// The world y of the text, as xPos is its world x: negative going down the screen.
	public float yPos
	{
		get { return position.y; }
		set { position = new Vector3(position.x, value, position.z); }
	}

	public int depth
	{
		get { return (int)zIndex; }
		set { zIndex = value; }
	}

	public override Color color
	{
		get { return base.color; }
		set
		{
			base.color = value;
			if (glyphs != null)
				glyphs.color = value;
		}
	}

	public override bool hidden
	{
		get { return base.hidden; }
		set
		{
			base.hidden = value;
			if (glyphs != null)
				glyphs.hidden = value;
		}
	}

	// The origin follows the alignment, whatever anchorInfo says.
	public override UIAnchorInfo anchorInfo
	{
		get { return base.anchorInfo; }
		set
		{
			base.anchorInfo = value;
			setOrigin();
		}
	}

	public override void updateTransform()
	{
		placeGlyphs();
	}

	public override void destroy()
	{
		base.destroy();
		glyphs.destroy();
	}

	void setOrigin()
	{
		UIAnchorInfo a = base.anchorInfo;
		a.OriginUIxAnchor = _alignMode == UITextAlignMode.Center ? UIxAnchor.Center : UIxAnchor.Left;
		a.OriginUIyAnchor = _verticalAlignMode == UITextVerticalAlignMode.Center ? UIyAnchor.Middle : UIyAnchor.Top;
		base.anchorInfo = a;
		placeGlyphs();
	}

	internal void placeGlyphs()
	{
		if (glyphs == null || destroyed)
			return;
		Rect r = screenRect();
		glyphs.setSize(r.width, r.height);
		glyphs.position = new Vector3(r.x, -r.y, position.z);
	}
}

// A text that is touchable: colorDown while highlighted, colorUp otherwise (keeping the current alpha).
public class UITextButton : UITextInstance, ITouchable
{
	public event Action<UITextButton> onTouchUpInside;
	readonly Color colorUp, colorDown;

	UITextButton(UIText font, Color colorUp, Color colorDown) : base(font, "", 0f, 0f)
	{
		this.colorUp = colorUp;
		this.colorDown = colorDown;
		color = colorUp;
	}

	public static UITextButton create(UIToolkit manager, Color colorUp, Color colorDown, UIText text)
	{
		UITextButton b = new UITextButton(text, colorUp, colorDown);
		if (manager != null)
			manager.addTouchable(b);
		return b;
	}

	public bool highlighted { get { return touchHighlighted; } }

	public Rect touchFrame { get { return touchRect(); } }

	public bool in3D { get; set; }

	public bool isTouchFrameDirty() { return touchFrameDirty(); }

	public UIEdgeOffsets highlightedTouchOffsets
	{
		get { return touchHighlightedOffsets; }
		set { touchHighlightedOffsets = value; }
	}

	internal override void setHighlighted(bool value)
	{
		if (value != touchHighlighted)
		{
			Color c = value ? colorDown : colorUp;
			c.a = color.a;
			color = c;
		}
		base.setHighlighted(value);
	}

	internal override void touchUpInside()
	{
		if (onTouchUpInside != null)
			onTouchUpInside(this);
	}
}
