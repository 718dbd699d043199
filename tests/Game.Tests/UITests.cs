using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game's UI layer over the UIToolkit stand-in: the test builds what a menu prefab holds (the UI manager, widgets
// under holders placed in screen pixels, subscreens, anchors, arrays) and drives them with touches through frames.
// Touches are fed in Unity's screen pixels (origin bottom-left); positions below are pixels from the top-left corner.
public class UITests : EngineTest
{
	// The object a widget's Callback "MenuRoot.Method" names: its handlers are reached by SendMessage.
	class MenuRoot : MonoBehaviour
	{
		public readonly List<string> m_Calls = new List<string>();

		void OnPlay(ITouchable sender) { m_Calls.Add("Play"); }
		void OnScore(ITouchable sender) { m_Calls.Add("Score"); }
		void OnBadge(ITouchable sender) { m_Calls.Add("Badge"); }
	}

	class PopUpGame : GameBase
	{
		public override string GetGameName() { return "Test"; }
		public override string GetLevelName() { return "Test"; }
	}

	public UITests()
	{
		// The string table is static, so it is cleared here and no test sees entries another test
		// left in it.
		Utility.UITextHashTable.Clear();
		new GameObject("UI").AddComponent<UI>();
	}

	static Vector2 Pixel(float x, float y)
	{
		// Flips y. On the 1024 by 768 screen these tests assert against, Pixel(100, 400) is (100,
		// 368).
		return new Vector2(x, Screen.height - y);
	}

	static void Tap(float x, float y)
	{
		// Down and up each get their own frame, so the widget sees the press before the release.
		Input.TouchDown(0, Pixel(x, y));
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.Step();
	}

	static void PressThenLiftOutside(float x, float y)
	{
		Input.TouchDown(0, Pixel(x, y));
		EngineLoop.Step();
		// Moves to 700 pixels down, below every widget row here, and lifts there. A press that
		// ends outside must call nothing.
		Input.TouchMove(0, Pixel(x, 700f));
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.Step();
	}

	// A widget as a prefab holds it: its object (which the widget zeroes into place) under a holder at (x, y), with the
	// UITouchableGO whose Callback binds it when there is one.
	static T Widget<T>(GameObject parent, string name, float x, float y, string callback) where T : Component
	{
		GameObject holder = new GameObject(name + "Holder");
		holder.transform.parent = parent.transform;
		// UI positions go negative downward, so a holder y pixels from the top sits at -y.
		holder.transform.position = new Vector3(x, -y, 0f);
		GameObject go = new GameObject(name);
		go.layer = UI.DefaultLayer;
		go.transform.parent = holder.transform;
		go.transform.localPosition = Vector3.zero;
		// Only null skips the UITouchableGO. The toggles pass an empty string to get one that
		// names no handler.
		if (callback != null)
			go.AddComponent<UITouchableGO>().Callback = callback;
		return go.AddComponent<T>();
	}

	static UIButtonGO Button(GameObject parent, string name, float x, float y, string callback)
	{
		UIButtonGO button = Widget<UIButtonGO>(parent, name, x, y, callback);
		button.BtnUp = button.BtnDown = name + ".png";
		return button;
	}

	static UIToggleButtonGO Toggle(GameObject parent, string name, float x, float y)
	{
		UIToggleButtonGO toggle = Widget<UIToggleButtonGO>(parent, name, x, y, "");
		toggle.btnUpUnchecked = toggle.btnUpChecked = toggle.btnDown = name + ".png";
		return toggle;
	}

	// A plain element sized by its UIResizer and placed by its UIAnchor.
	static UIAnchor Element(string name, GameObject parent, UIPrecision precision, float width, float height)
	{
		GameObject go = new GameObject(name);
		go.layer = UI.DefaultLayer;
		if (parent != null)
			go.transform.parent = parent.transform;
		UIAnchor anchor = go.AddComponent<UIAnchor>();
		UIResizer size = go.AddComponent<UIResizer>();
		size.precision = precision;
		size.widthEditor = width;
		size.heightEditor = height;
		go.AddComponent<UIElementGO>();
		return anchor;
	}

	[Fact]
	public void WidgetsBoundByTheirCallbackStringAnswerATouchThatGoesDownAndUpInsideThem()
	{
		MenuRoot menu = new GameObject("MenuRoot").AddComponent<MenuRoot>();
		GameObject panel = new GameObject("Panel");
		Button(panel, "PlayBtn", 100f, 400f, "MenuRoot.OnPlay");
		UITouchTextGO score = Widget<UITouchTextGO>(panel, "ScoreTxt", 250f, 400f, "MenuRoot.OnScore");
		score.text = "[SCORE]";
		UIToggleButtonGO music = Toggle(panel, "MusicTgl", 450f, 400f);
		UISliderGO sfx = Widget<UISliderGO>(panel, "SfxSlider", 600f, 400f, "PauseState.OnSFXSliderChanged");
		sfx.railTexFilename = "rail.png";
		sfx.knobTexFilename = "knob.png";
		UIResizer rail = sfx.gameObject.AddComponent<UIResizer>();
		rail.precision = UIPrecision.Pixels;
		rail.widthEditor = 200f;
		rail.heightEditor = 20f;
		GameObject badge = Widget<UIResizer>(panel, "Badge", 900f, 400f, "MenuRoot.OnBadge").gameObject;
		badge.GetComponent<UIResizer>().precision = UIPrecision.Pixels;
		badge.GetComponent<UIResizer>().widthEditor = badge.GetComponent<UIResizer>().heightEditor = 50f;
		badge.AddComponent<UIElementGO>().isTouchable = true;
		EngineLoop.Step();
		// One frame starts the widgets, and the restore then shows and enables their elements
		// before any touch.
		Utility.RestoreHiddenNDisabledUIElementInChildren(panel);

		Tap(100f, 400f);	// the button's centre
		Tap(270f, 410f);	// in the text
		Tap(450f, 400f);	// the toggle's centre
		// The rail runs from its holder's x, so 650 is 50 of its 200 pixels, which is 0.25.
		Tap(650f, 410f);	// a quarter along the 200-pixel rail
		// This is 25 pixels past the holder point on each axis, half of the 50-pixel square.
		Tap(925f, 425f);	// in the touchable element
		Assert.Equal(new[] { "Play", "Score", "Badge" }, menu.m_Calls);
		Assert.True(music.selected);
		Assert.Equal(0.25f, AudioManager.Instance.SFXVolume, 3);

		PressThenLiftOutside(100f, 400f);
		PressThenLiftOutside(270f, 410f);
		PressThenLiftOutside(450f, 400f);
		PressThenLiftOutside(925f, 425f);
		// The rail is 20 pixels high, so 100 pixels below it misses and the volume keeps its 0.25.
		Tap(650f, 500f);	// below the rail
		Assert.Equal(3, menu.m_Calls.Count);
		Assert.True(music.selected);
		Assert.Equal(0.25f, AudioManager.Instance.SFXVolume, 3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// The panel added to the toggles' parent once they are up, as a leaderboard filter adds it, or held by the scene with them and awake before they start.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RadioPanelSelectsTheTouchedToggleAloneAndReportsItsIndex(bool inScene)
	{
		GameObject filters = new GameObject("Filters");
		UIToggleButtonGO[] toggles = new UIToggleButtonGO[3];
		for (int i = 0; i < 3; i++)
			toggles[i] = Toggle(filters, "Filter" + i, 200f + 200f * i, 400f);
		toggles[0].selected = true;
		UIRadioPanel panel = inScene ? filters.AddComponent<UIRadioPanel>() : null;
		EngineLoop.Step();
		Utility.RestoreHiddenNDisabledUIElementInChildren(filters);
		if (!inScene)
			panel = filters.AddComponent<UIRadioPanel>();
		List<int> reported = new List<int>();
		panel.onRadioToggle += (sender, index) => reported.Add(index);

		Tap(600f, 400f);
		Assert.Equal(new[] { 2 }, reported);
		Assert.Equal(new[] { false, false, true }, toggles.Select(t => t.selected));
		// The event reports a zero-based 2, while GetCurrentRadioBtnIndex answers 3 for the same
		// third toggle.
		Assert.Equal(3, panel.GetCurrentRadioBtnIndex());

		// the selected one again: it stays selected and nothing is reported
		Tap(600f, 400f);
		Assert.Equal(new[] { 2 }, reported);
		Assert.True(toggles[2].selected);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData(typeof(UISubscreen))]
	[InlineData(typeof(UIIngameSubscreen))]
	public void SubscreenInitsAnimatesInAndOutAndRestoresWhatItsElementsWere(Type type)
	{
		MenuRoot menu = new GameObject("MenuRoot").AddComponent<MenuRoot>();
		GameObject root = new GameObject("PauseScreen");
		UISubscreen screen = (UISubscreen)root.AddComponent(type);
		UIButtonGO button = Button(root, "ResumeBtn", 300f, 400f, "MenuRoot.OnPlay");
		UITextGO title = Widget<UITextGO>(root, "Title", 300f, 100f, null);
		title.text = "[SCORE]";
		EngineLoop.Step();
		UIElementGO resume = button.GetComponent<UIElementGO>();
		UIElementGO titleElement = title.GetComponent<UIElementGO>();
		UIElementGO[] elements = { resume, titleElement };

		screen.InitCoroutine();
		RunUntil(() => screen.IsInited);
		// Init alone leaves the screen unreachable: after it ends and three more frames, a tap
		// still calls nothing.
		EngineLoop.RunFrames(3);
		Tap(300f, 400f);
		Assert.Empty(menu.m_Calls);

		screen.RequestAnimateIn();
		// Half a second is long enough for the animation to end, as the alpha of 1 below requires.
		EngineLoop.Run(0.5f);
		Assert.All(elements, e => Assert.False(e.hidden));
		Assert.All(elements, e => Assert.True(e.enabled));
		Assert.All(elements, e => Assert.Equal(1f, e.uiObject.color.a, 3));
		Tap(300f, 400f);
		Assert.Equal(new[] { "Play" }, menu.m_Calls);

		// the screen hid its title while shown: it stays hidden when the screen comes back
		titleElement.Hide(true);
		screen.RequestAnimateOut();
		EngineLoop.Run(0.5f);
		Assert.All(elements, e => Assert.True(e.hidden));
		Assert.All(elements, e => Assert.False(e.enabled));
		Assert.Equal(0f, resume.uiObject.color.a, 3);
		Tap(300f, 400f);
		Assert.Single(menu.m_Calls);

		screen.RequestAnimateIn();
		EngineLoop.Run(0.5f);
		Assert.False(resume.hidden);
		Assert.True(resume.enabled);
		Assert.True(titleElement.hidden);
		Tap(300f, 400f);
		Assert.Equal(2, menu.m_Calls.Count);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ArrayClonesItsTemplateUnderTheSameParentAndInitsEachItem()
	{
		GameObject list = new GameObject("LvlList");
		UIAnchor template = Element("LvlItem", list, UIPrecision.Pixels, 200f, 60f);
		template.AnchorPrecision = UIPrecision.Pixels;
		template.AnchorOffset = new Vector3(0f, 10f, 0f);
		template.gameObject.AddComponent<UILvlSelectItem>();
		EngineLoop.Step();
		GameObject holder = new GameObject("LvlArray");
		// Kept inactive while the template and count are set, so the array's start on activation
		// finds both.
		holder.active = false;
		UIArray array = holder.AddComponent<UIArray>();
		array.itemTemplate = template.gameObject;
		array.itemCount = 4;
		holder.active = true;

		RunUntil(() => array.arrayInited);
		Assert.Equal(4, array.items.Length);
		for (int i = 0; i < 4; i++)
		{
			Assert.NotSame(template.gameObject, array.items[i]);
			// Clones go under the template's parent, not under the array's own object.
			Assert.Same(list.transform, array.items[i].transform.parent);
			Assert.Equal(i, array.items[i].GetComponent<UILvlSelectItem>().index);
		}
		// three rows a column: the first column anchors right, the second left, a row half an item's height lower
		Assert.Equal(new[] { UIxAnchor.Right, UIxAnchor.Right, UIxAnchor.Right, UIxAnchor.Left }, array.items.Select(item => item.GetComponent<UIAnchor>().UIxAnchor));
		// Offsets grow by 30, half of the 60-pixel item height, from the template's 10: 10, 40,
		// 70, then back to 10 in the next column.
		Assert.Equal(new[] { 10f, 40f, 70f, 10f }, array.items.Select(item => item.GetComponent<UIAnchor>().AnchorOffset.y));
		// The template itself is not made an item and keeps index -1.
		Assert.Equal(-1, template.GetComponent<UILvlSelectItem>().index);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TextShowsTheStringTableTextOfEachBracketedKey()
	{
		UITextGO label = Widget<UITextGO>(new GameObject("Hud"), "ScoreLbl", 100f, 100f, null);
		label.text = "[SCORE]: 120 [_Points]";
		UITextGO open = Widget<UITextGO>(new GameObject("Hud"), "InfoLbl", 100f, 200f, null);
		open.text = "Lives [3";
		EngineLoop.Step();

		Assert.Equal("Score: 120 Points", label.uitextI.text);
		// A bracket that never closes is shown as written.
		Assert.Equal("Lives [3", open.uitextI.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TextTwiceAsFarFromThe3DCameraAsTheScreenIsScaledTwiceAsLarge()
	{
		UITextGO near = Widget<UITextGO>(new GameObject("Hud"), "NearLbl", 100f, 100f, null);
		UITextGO far = Widget<UITextGO>(new GameObject("Hud"), "FarLbl", 100f, 200f, null);
		Camera cam = UI.instance.UICamera3d;
		// Holders sit at z = 0, so moving this one by the camera's distance doubles its distance.
		// A camera at z = -10 puts the labels 10 and 20 away.
		far.transform.parent.position += new Vector3(0f, 0f, -cam.transform.position.z);
		EngineLoop.RunFrames(2);

		Assert.Equal(2f * near.textScale, far.textScale, 3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AnchorsAndResizersPlaceAndSizeElementsAgainstTheScreenAndTheirParent()
	{
		// a panel half the screen wide and a quarter high, centred on the screen
		UIAnchor panel = Element("Panel", null, UIPrecision.RateOfParent, 0.5f, 0.25f);
		panel.GetComponent<UIResizer>().relativeToScreen = true;
		panel.ParentUIxAnchor = panel.UIxAnchor = UIxAnchor.Center;
		panel.ParentUIyAnchor = panel.UIyAnchor = UIyAnchor.Middle;
		// a button a quarter of the panel wide and half as high, its bottom-right corner 10 and 20 pixels in from the panel's
		UIAnchor close = Element("CloseBtn", panel.gameObject, UIPrecision.RateOfParent, 0.25f, 0.5f);
		close.ParentUIObject = panel.gameObject;
		close.ParentUIxAnchor = close.UIxAnchor = UIxAnchor.Right;
		close.ParentUIyAnchor = close.UIyAnchor = UIyAnchor.Bottom;
		close.AnchorOffset = new Vector3(10f, 20f, 0f);
		EngineLoop.Step();
		Utility.SetAnchorInChildren(panel.gameObject);

		UIObject panelObject = panel.GetComponent<UIElementGO>().uiObject;
		// On the 1024 by 768 screen, 0.5 × 1024 = 512 and 0.25 × 768 = 192. Centring puts the
		// top-left at (1024 - 512) / 2 = 256 across and (768 - 192) / 2 = 288 down.
		Assert.Equal(new Vector2(512f, 192f), new Vector2(panelObject.width, panelObject.height));
		Assert.Equal(new Vector2(256f, -288f), (Vector2)panelObject.position);
		UIObject closeObject = close.GetComponent<UIElementGO>().uiObject;
		Assert.Equal(new Vector2(128f, 96f), new Vector2(closeObject.width, closeObject.height));
		// Rates are of the panel, not the screen: 0.25 × 512 = 128 and 0.5 × 192 = 96. A positive
		// offset moves in from a right or bottom anchor: 768 - 10 - 128 = 630 across, 480 - 20 -
		// 96 = 364 down.
		Assert.Equal(new Vector2(768f - 10f - 128f, -(480f - 20f - 96f)), (Vector2)closeObject.position);
		Assert.Equal(closeObject.position, close.GetPosition());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AnimatePositionSlidesAnAnchoredElementInFromItsAlternateAnchor()
	{
		UIAnchor medal = Element("Medal", null, UIPrecision.Pixels, 100f, 100f);
		UIAnchor start = Element("MedalStart", null, UIPrecision.Pixels, 100f, 100f);
		start.AnchorOffset = new Vector3(-300f, 0f, 0f);
		medal.AlternateAnchor = start.gameObject;
		EngineLoop.Step();
		// The start is anchored before the medal, which slides in from wherever the start is.
		start.SetAnchor();
		medal.SetAnchor();
		bool ended = false;
		medal.onEndCallback = anchor => ended = true;

		medal.animatePosition(0.5f, Easing.Linear.easeOut);
		Assert.Equal(-300f, medal.transform.position.x, 3);
		EngineLoop.Run(0.25f);
		// Linear over 0.5 s, halfway from -300 to 0 is -150. The range allows a frame's step
		// either side.
		Assert.InRange(medal.transform.position.x, -200f, -100f);
		RunUntil(() => ended);
		Assert.Equal(medal.GetPosition(), medal.transform.position);
		Assert.Equal(0f, medal.transform.position.x, 3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	static Camera MainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	// The game the popups draw with; inactive, as only its fonts are used.
	static PopUpGame Game()
	{
		GameObject go = new GameObject("Game");
		go.active = false;
		PopUpGame game = go.AddComponent<PopUpGame>();
		game.AddUIText("BSFontSmall", "MenuSmall");
		game.AddUIText("BSFontLarge", "MenuLarge");
		return game;
	}

	// Frames of the game's loop, which updates its popups once a frame.
	static void Live(BSPopUp popup, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineLoop.Step();
			// BSPopUp is built with new rather than added as a component, so its Update is called
			// here by hand.
			popup.Update();
		}
	}

	static T Field<T>(BSPopUp popup, string name)
	{
		// GetField returns null for a misspelt name, so a wrong name fails here with a
		// NullReferenceException.
		return (T)typeof(BSPopUp).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
	}

	static Vector2 Location(BSPopUp popup)
	{
		int x, y;
		popup.GetScreenLocation(out x, out y);
		return new Vector2(x, y);
	}

	[Fact]
	public void PointsPopUpAppearsAtItsWorldPointFadesInAndOutAndGoesAtTheEndOfItsLife()
	{
		MainCamera();
		BSPopUp popup = new BSPopUp(Game(), 50, 0, null, new Vector3(0f, 0f, 10f), Color.white, Color.yellow);
		UITexture splat = Field<UITexture>(popup, "m_Splat");
		Assert.Equal("+50", Field<UITextInstance>(popup, "m_NumberText").text);
		// A world point straight ahead of the camera lands at (0, 0), because locations are pixels
		// from the screen's centre.
		Assert.Equal(Vector2.zero, Location(popup));
		// The splat is centred on that point. Its left edge plus half its scaled width is 512,
		// half the screen's width, and its centre is likewise 384 down.
		Assert.Equal(512f, splat.position.x + splat.width * splat.scale.x / 2f, 3);
		Assert.Equal(-384f, splat.position.y - splat.height * splat.scale.y / 2f, 3);

		Live(popup, 1);
		Assert.InRange(splat.color.a, 0.2f, 0.5f);
		Live(popup, 14);
		Assert.Equal(1f, splat.color.a, 3);
		// Frames here last 1/30 s: 35 frames make the 1.17 s, and two more pass 1.2.
		Live(popup, 20);	// 1.17 s of its 1.2
		Assert.InRange(splat.color.a, 0.2f, 0.5f);
		Assert.True(popup.IsVisible());
		Live(popup, 2);
		Assert.False(popup.IsVisible());
		// At the end of its life the popup drops its splat.
		Assert.Null(Field<UITexture>(popup, "m_Splat"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void StreetStylePopUpTravelsFromItsWorldPointToTheScoreLabelWhileFadingOut()
	{
		Camera camera = MainCamera();
		Vector3 world = new Vector3(-2f, 1f, 10f);
		Vector3 viewport = camera.WorldToViewportPoint(world);
		// Viewport is turned into top-left pixels, truncated to int as GetScreenLocation's ints
		// are, then measured from the screen's centre.
		Vector2 from = new Vector2((int)(viewport.x * Screen.width) - Screen.width / 2, (int)((1f - viewport.y) * Screen.height) - Screen.height / 2);
		// the score label's corner, in pixels from the top-left
		Vector2 label = new Vector2(900f, 60f);
		Vector2 to = label - new Vector2(Screen.width / 2, Screen.height / 2);
		SSPopUp popup = new SSPopUp(Game(), 50, 0, null, world, new Vector3(label.x, label.y, 5f), Color.white, Color.black);
		UITexture splat = Field<UITexture>(popup, "m_Splat");

		Live(popup, 12);	// 0.4 s: it waits where the points were scored
		Assert.Equal(from, Location(popup));
		Assert.Equal(1f, splat.color.a, 3);
		Live(popup, 6);		// 0.6 s: on its way
		Vector2 half = Location(popup);
		// Halfway along, it must be at least 50 pixels from both ends of its path.
		Assert.InRange((half - from).magnitude, 50f, (from - to).magnitude - 50f);
		Assert.InRange((half - to).magnitude, 50f, (from - to).magnitude - 50f);
		Live(popup, 5);		// 0.77 s of its 0.8: at the label, nearly faded
		Assert.InRange((Location(popup) - to).magnitude, 0f, 20f);
		// The splat stays centred on the popup while it travels.
		Assert.Equal(Screen.width / 2 + Location(popup).x, splat.position.x + splat.width * splat.scale.x / 2f, 3);
		Assert.InRange(splat.color.a, 0.05f, 0.3f);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
