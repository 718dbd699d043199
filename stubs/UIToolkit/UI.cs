// Stand-in for UIToolkit's UI: the manager singleton with the UI cameras, the toolkits by layer, the touch dispatch and the running UI animations.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Touch: each Update reads Input's touches and the mouse (button 0 acts as finger -1), in the toolkit's screen
// coordinates (origin top-left, y down). A touch that begins goes to the topmost touchable whose touchFrame holds it
// (the 2D camera's layers over the 3D camera's, a higher layer first, then the one added last), skipping hidden,
// disabled and destroyed ones and those of a disabled or inactive UIElement; that touchable keeps it
// until it lifts: highlighted while the finger is inside, its up-inside event when it lifts inside the frame.
// UI animations advance by real time (Time.realtimeSinceStartup), so they run while the game is paused.
public class UI : MonoBehaviour
{
	public static UI instance;

	public bool isHD;
	public Camera uiCamera;
	public Camera UICamera3d;

	readonly List<UIToolkit> toolkits = new List<UIToolkit>();
	readonly Dictionary<int, UIObject> selected = new Dictionary<int, UIObject>();
	internal readonly List<UIAnimation> animations = new List<UIAnimation>();
	float lastRealtime;
	int placedWidth, placedHeight;

	public static int DefaultLayer { get { return Mathf.Max(0, LayerMask.NameToLayer("UIToolkitLayer")); } }

	public int Screen_width { get { return Screen.width; } }

	public int Screen_height { get { return Screen.height; } }

	void Awake()
	{
		instance = this;
		int mask2d = 0, mask3d = 0;
		for (int layer = 0; layer < 32; layer++)
		{
			string name = LayerMask.LayerToName(layer) ?? "";
			if (name.StartsWith("UIToolkitLayer"))
				mask2d |= 1 << layer;
			else if (name.StartsWith("UIToolkit3DLayer"))
				mask3d |= 1 << layer;
		}
		uiCamera = makeCamera("UICamera", true, mask2d, 2f);
		UICamera3d = makeCamera("UICamera3d", false, mask3d, 1f);
		placeCameras();
		lastRealtime = Time.realtimeSinceStartup;
	}

	Camera makeCamera(string name, bool orthographic, int mask, float depth)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = orthographic;
		cam.cullingMask = mask;
		cam.clearFlags = CameraClearFlags.Depth;
		cam.depth = depth;
		cam.nearClipPlane = 0.3f;
		cam.farClipPlane = 1000f;
		return cam;
	}

	// Both cameras look along +z at the plane z = 0, where one world unit is one screen pixel.
	void placeCameras()
	{
		if (placedWidth == Screen.width && placedHeight == Screen.height)
			return;
		placedWidth = Screen.width;
		placedHeight = Screen.height;
		float w = placedWidth, h = placedHeight;
		uiCamera.orthographicSize = h / 2f;
		uiCamera.transform.position = new Vector3(w / 2f, -h / 2f, -10f);
		float distance = h / 2f / Mathf.Tan(UICamera3d.fieldOfView * 0.5f * Mathf.Deg2Rad);
		UICamera3d.transform.position = new Vector3(w / 2f, -h / 2f, -distance);
	}

	protected void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void Update()
	{
		placeCameras();
		float now = Time.realtimeSinceStartup;
		UIAnimation.tick(animations, now - lastRealtime);
		lastRealtime = now;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			handleTouch(t.fingerId, new Vector2(t.position.x, Screen.height - t.position.y), t.phase);
		}
		Vector3 m = Input.mousePosition;
		Vector2 mouse = new Vector2(m.x, Screen.height - m.y);
		if (Input.GetMouseButtonDown(0))
			handleTouch(-1, mouse, TouchPhase.Began);
		else if (Input.GetMouseButtonUp(0))
			handleTouch(-1, mouse, TouchPhase.Ended);
		else if (Input.GetMouseButton(0))
			handleTouch(-1, mouse, TouchPhase.Moved);
	}

	void handleTouch(int finger, Vector2 point, TouchPhase phase)
	{
		UIObject o;
		selected.TryGetValue(finger, out o);
		if (o != null && !o.takesTouches)
		{
			selected.Remove(finger);
			o.setHighlighted(false);
			o = null;
		}
		if (phase == TouchPhase.Began)
		{
			if (o != null)
				o.touchEnded(point, false);
			selected.Remove(finger);
			o = hitTest(point);
			if (o != null)
			{
				selected[finger] = o;
				o.touchBegan(point);
			}
		}
		else if (o != null && (phase == TouchPhase.Ended || phase == TouchPhase.Canceled))
		{
			selected.Remove(finger);
			o.touchEnded(point, phase == TouchPhase.Ended && o.touchRect().Contains(point));
		}
		else if (o != null)
			o.touchMoved(point);
	}

	UIObject hitTest(Vector2 point)
	{
		toolkits.RemoveAll(tk => tk == null);
		var order = toolkits.Select((tk, i) => new { tk, i, cam = UIToolkit.GetRenderCamera(tk.gameObject.layer) });
		foreach (UIToolkit tk in order.OrderByDescending(x => x.cam.depth).ThenByDescending(x => x.tk.gameObject.layer).ThenByDescending(x => x.i).Select(x => x.tk))
			for (int i = tk.touchables.Count - 1; i >= 0; i--)
			{
				UIObject o = (UIObject)tk.touchables[i];
				if (o.takesTouches && o.touchRect().Contains(point))
					return o;
			}
		return null;
	}

	// The number of fingers now holding a touchable.
	public int SpriteSelectedCount()
	{
		return selected.Count;
	}

	// The toolkit on the layer that holds the file (by its texture-packer or override name), else the first one on the
	// layer; a layer without toolkits gets a new one (a blank atlas) on first use.
	public UIToolkit getToolkit(string filename, int layer)
	{
		UIToolkit first = null;
		foreach (UIToolkit tk in toolkits)
		{
			if (tk == null || tk.gameObject.layer != layer)
				continue;
			if (tk.holds(filename))
				return tk;
			if (first == null && string.IsNullOrEmpty(tk.overrideName))
				first = tk;
		}
		return first ?? makeToolkit(layer);
	}

	public UIToolkit getToolkit(int layer)
	{
		foreach (UIToolkit tk in toolkits)
			if (tk != null && tk.gameObject.layer == layer)
				return tk;
		return makeToolkit(layer);
	}

	UIToolkit makeToolkit(int layer)
	{
		GameObject go = new GameObject("UIToolkit " + (LayerMask.LayerToName(layer) ?? layer.ToString()));
		go.transform.parent = transform;
		go.layer = layer;
		UIToolkit tk = go.AddComponent<UIToolkit>();
		toolkits.Add(tk);
		return tk;
	}

	public void addToolkit(UIToolkit toolkit, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		if (layer < 0)
		{
			Debug.LogError("UI.addToolkit: no layer named '" + layerName + "'");
			layer = DefaultLayer;
		}
		toolkit.gameObject.layer = layer;
		if (!toolkits.Contains(toolkit))
			toolkits.Add(toolkit);
	}

	public void removeToolkit(UIToolkit toolkit)
	{
		toolkits.Remove(toolkit);
	}
}
