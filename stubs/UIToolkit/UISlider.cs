// Stand-in for UIToolkit's UISlider: a rail sprite with a knob sprite; touching or dragging along the rail sets the value (0..1).
using UnityEngine;

// Horizontal: 0 at the left end, 1 at the right. Vertical: 0 at the bottom, 1 at the top. A continuous slider raises
// onChange as the value changes under the finger, another one once when the finger lifts.
public class UISlider : UITouchableSprite
{
	public delegate void UISliderChanged(UISlider sender, float value);

	public event UISliderChanged onChange;
	public bool continuous = true;
	readonly UISliderLayout layout;
	readonly UISprite knob;
	float _value;
	bool changedInTouch;

	UISlider(UIToolkit manager, string knobFilename, string trackFilename, int xPos, int yPos, UISliderLayout layout, float width, float height, UIToolkit knobManager) : base(manager, trackFilename, xPos, yPos, width, height, 1)
	{
		this.layout = layout;
		knob = new UISprite(knobManager ?? manager, knobFilename, 0, 0, 0f, 0f, 0);
		knob.centerize();
		placeKnob();
	}

	public static UISlider create(UIToolkit manager, string knobFilename, string trackFilename, int xPos, int yPos, UISliderLayout layout, UIToolkit knobManager)
	{
		return new UISlider(manager, knobFilename, trackFilename, xPos, yPos, layout, 0f, 0f, knobManager);
	}

	public static UISlider create(UIToolkit manager, string knobFilename, string trackFilename, int xPos, int yPos, UISliderLayout layout, float width, float height, int pixelsExtruded, UIToolkit knobManager)
	{
		return new UISlider(manager, knobFilename, trackFilename, xPos, yPos, layout, width, height, knobManager);
	}

	public UISprite SliderKnob { get { return knob; } }

	public float value
	{
		get { return _value; }
		set
		{
			_value = Mathf.Clamp01(value);
			placeKnob();
		}
	}

	public override bool hidden
	{
		get { return base.hidden; }
		set
		{
			base.hidden = value;
			if (knob != null)
				knob.hidden = value;
		}
	}

	public override void updateTransform()
	{
		placeKnob();
	}

	public override void destroy()
	{
		base.destroy();
		knob.destroy();
	}

	void placeKnob()
	{
		if (knob == null)
			return;
		Rect r = screenRect();
		float x = layout == UISliderLayout.Horizontal ? r.x + _value * r.width : r.x + r.width / 2f;
		float y = layout == UISliderLayout.Horizontal ? r.y + r.height / 2f : r.yMax - _value * r.height;
		knob.position = new Vector3(x, -y, position.z - 1f);
	}

	void follow(Vector2 point)
	{
		Rect r = screenRect();
		float v = layout == UISliderLayout.Horizontal ? (point.x - r.x) / r.width : (r.yMax - point.y) / r.height;
		v = Mathf.Clamp01(v);
		if (v == _value)
			return;
		value = v;
		changedInTouch = true;
		if (continuous && onChange != null)
			onChange(this, _value);
	}

	internal override void touchBegan(Vector2 point)
	{
		base.touchBegan(point);
		changedInTouch = false;
		follow(point);
	}

	internal override void touchMoved(Vector2 point)
	{
		base.touchMoved(point);
		follow(point);
	}

	internal override void touchEnded(Vector2 point, bool inside)
	{
		base.touchEnded(point, inside);
		if (!continuous && changedInTouch && onChange != null)
			onChange(this, _value);
	}
}
