/*
 * Static helpers plus a lazily created singleton that hosts coroutines. Geometry helpers project
 * points onto lines and segments. Most helpers walk a GameObject's descendants to hide, disable,
 * restore, anchor, fade or create UI elements, and these honour the shared inChildrenOnly flag
 * that skips the root object. AnimateGeneric and CountUpText run easing-driven coroutines on a
 * holder that defaults to the singleton. UIText instances are cached by key, and the delay
 * coroutines invoke a callback after a wait.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class Utility : MonoBehaviour
{
	static Utility _I;
	/// <summary>
	/// Creates a GameObject named Utility with this component on first access; once that object is
	/// destroyed, Unity's null check makes the next access create another.
	/// </summary>
	public static Utility I {
		get {
			if (_I == null)
				_I = new GameObject("Utility").AddComponent<Utility>();
			return _I;
		}
	}
	
	Vector3 previousMousePosition = Vector3.zero;

	public delegate float EasingFunc(float t);

	private float previousMouseTime;
	private bool mousePositionInited;

	/// <summary>
	/// Written only as a side effect of reading InputDeltaPosition, so InputDeltaTime reports the
	/// touch delta time from the most recent such read.
	/// </summary>
	private float _deltaTime;
	
	public float InputDeltaTime {
		get {
			return _deltaTime;
		}
	}

    /// <summary>
    /// Pulls the two other channels toward the largest by amount: (1, 0.5, 0) with amount 0.5 gives
    /// green 0.75 and blue 0.5. On a tie for the largest, the else branch pulls red and green
    /// toward blue, even when blue is smallest. Alpha is left unchanged.
    /// </summary>
    public static Color Desaturate(Color c, float amount)
    {
        if (c.r > c.g && c.r > c.b)
        {
            c.g += (c.r - c.g) * amount;
            c.b += (c.r - c.b) * amount;
        }
        else if (c.g > c.r && c.g > c.b)
        {
            c.r += (c.g - c.r) * amount;
            c.b += (c.g - c.b) * amount;
        }
        else
        {
            c.r += (c.b - c.r) * amount;
            c.g += (c.b - c.g) * amount;
        }
        return c;
    }
	
	public Vector2 InputDeltaPosition {
		get {
			// Reads only the first touch; Input.GetTouch needs at least one active touch.
			Touch touch = Input.GetTouch(0);
			_deltaTime = touch.deltaTime;
			return touch.deltaPosition;
		}
	}

	public bool IsInputTouched {
		get {
			return InputManager.touchCount() > 0;
		}
	}

	/// <summary>
	/// Z component of the 3D cross product; it is positive when B turns counter-clockwise from A,
	/// e.g. (1,0) and (0,1) give 1.
	/// </summary>
	public static float Cross(Vector2 A, Vector2 B)
	{
		return A.x * B.y - A.y * B.x;
	}

	/// <summary>
	/// Returns the crossing point when segment AB meets segment P1P2, with t and u as the fractions
	/// along each segment. Example: A(0,0), B(2,0), P1(1,-1), P2(1,1) give denom 4, t 0.5 and u
	/// 0.5, so the result is (1,0). Otherwise each P endpoint is projected onto AB, clamped to the
	/// segment, and the projection nearer its own endpoint wins. For parallel segments denom is 0,
	/// so t and u become infinite or NaN, fail the range test, and the fallback runs.
	/// </summary>
	public static Vector2 GetClosestPoint(Vector2 A, Vector2 B, Vector2 P1, Vector2 P2, bool segmentClamp)
	{
        Vector2 origin = A;
        Vector2 segAB = B - A;
        Vector2 start = P1;
        Vector2 segP = P2 - P1;
        Vector2 diff = start - origin;
        float denom = Utility.Cross(segAB, segP);
        float t = Utility.Cross(diff, segP) / denom;
        float u = Utility.Cross(diff, segAB) / denom;
        if (t >= 0f && t <= 1f && u >= 0f && u <= 1f)
        {
            return origin + segAB * t;
        }
        Vector2 closestToP1 = Utility.GetClosestPoint(A, B, P1, true);
        Vector2 closestToP2 = Utility.GetClosestPoint(A, B, P2, true);
        float sqrDist1 = (closestToP1 - P1).sqrMagnitude;
        float sqrDist2 = (closestToP2 - P2).sqrMagnitude;
        if (sqrDist1 < sqrDist2)
        {
            return closestToP1;
        }
        return closestToP2;
	}
	
	/// <summary>
	/// Projects P onto line AB with t = dot(AP, AB) / |AB|². A(0,0,0), B(2,0,0) and P(3,1,0) give t
	/// 1.5, which segmentClamp cuts to 1, returning B. When A equals B, t is 0/0 (NaN), and the
	/// clamp comparisons leave it NaN.
	/// </summary>
	public static Vector3 GetClosestPoint(Vector3 A, Vector3 B, Vector3 P, bool segmentClamp)
	{
		Vector3 AP = P - A;			 //Vector from A to P
		Vector3 AB = B - A;			 //Vector from A to B	
		float magnitudeAB = AB.x * AB.x + AB.y * AB.y + AB.z * AB.z;    //Magnitude of AB vector (it's length squared)
		float ABAPproduct = AP.x * AB.x + AP.y * AB.y + AP.z * AB.z;    //The DOT product of a_to_p and a_to_b	

		float t = ABAPproduct / magnitudeAB;               /*The normalized "distance" from a to your closest point*/		
		
		if(segmentClamp){
			//bounds of the segment
			if (t < 0) {		
				t = 0; 
			} else if(t > 1) {
				t = 1; 
			}
		}
	
		return A + AB * t;  /*Add the distance to A, moving towards B*/
	}
	
	/// <summary>
	/// Same projection as the 3D overload, done in the plane.
	/// </summary>
	public static Vector2 GetClosestPoint(Vector2 A, Vector2 B, Vector2 P, bool segmentClamp)
	{
		var AP = P-A;
		var AB = B-A;
		var magnitudeAB = AB.x*AB.x + AB.y*AB.y;
		var ABAPproduct = AP.x*AB.x + AP.y*AB.y; 
		float t = ABAPproduct/magnitudeAB;
		
		if(segmentClamp){
			if(t < 0f){
				t = 0f;
			}else if(t > 1f){
				t = 1f;
			}
		}
		
		return A + AB * t;
	}
	
	/// <summary>
	/// Returns the projection parameter instead of the point: 0 at A, 1 at B, and 0.5 for a point
	/// level with the midpoint.
	/// </summary>
	public static float GetClosestPointFloat(Vector3 A, Vector3 B, Vector3 P, bool segmentClamp)
	{
		Vector3 AP = P - A;
		Vector3 AB = B - A;
		float magnitudeAB = AB.x * AB.x + AB.y * AB.y + AB.z * AB.z;
		float ABAPproduct = AP.x * AB.x + AP.y * AB.y + AP.z * AB.z;

		float t = ABAPproduct / magnitudeAB;
		
		if(segmentClamp){
			if (t < 0) {
				t = 0;
			} else if(t > 1) {
				t = 1;
			}
		}
		
		return t;
	}
	
	void Start () {
	
	}
	
	/// <summary>
	/// Clears mousePositionInited when mouse button 0 is released.
	/// </summary>
	void Update() {
		if(mousePositionInited){
			if(Input.GetMouseButtonUp(0)){
				mousePositionInited = false;
			}
		}
	}

	/// <summary>
	/// Includes go's own components, ignores inChildrenOnly, and, like the default
	/// GetComponentsInChildren, reaches only active objects.
	/// </summary>
	public static void EnableComponentsInChildren(GameObject go, bool state){
		var all = go.GetComponentsInChildren<MonoBehaviour>();
		foreach(var one in all){
			one.enabled = state;
		}
	}
	
	public static void EnableComponents(GameObject go, bool state){
		var all = go.GetComponents<MonoBehaviour>();
		foreach(var one in all){
			one.enabled = state;
		}
	}
	
	/// <summary>
	/// Shared static switch read by the UI walkers below: when true, they skip components on the
	/// root object itself. It stays set for every later call until a caller resets it.
	/// </summary>
	public static bool inChildrenOnly = false;

    /// <summary>
    /// Passes the backup flag to UIElement.Disable, whereas the two-argument overload below only
    /// flips enabled.
    /// </summary>
    public static void DisableUIElementInChildren(GameObject go, bool disable, bool backup)
    {
        var all = go.GetComponentsInChildren<UIElement>();
        foreach (var one in all)
        {
            if (inChildrenOnly && one.gameObject == go)
            {
                continue;
            }

            if (one != null)
            {
                one.Disable(disable, backup);
            }
        }
    }

	public static void DisableUIElementInChildren(GameObject go, bool disable)
	{
		var all = go.GetComponentsInChildren<UIElement>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			
			if(one != null){
				one.enabled = !disable;
			}
		}
	}
	
	/// <summary>
	/// Sets the wasDisabled flag on each element without changing whether it is enabled now.
	/// </summary>
	public static void WasDisableUIElementInChildren(GameObject go, bool disable = false)
	{
		var all = go.GetComponentsInChildren<UIElement>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null){
				one.wasDisabled = disable;
			}
		}
	}
	
	public static void RestoreDisabledUIElementInChildren(GameObject go)
	{
		var all = go.GetComponentsInChildren<UIElement>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null){
				one.RestoreDisabled();
			}
		}
	}
	
	/// <summary>
	/// Hides and disables at once when isStateOnTop reports the state; otherwise it only records
	/// the wasHidden and wasDisabled flags.
	/// </summary>
	public static void HideNDisableUIElementInChildren(GameState state, GameObject go, bool hideNdisable)
	{
		if(GameStateManager.Instance.isStateOnTop(state)) HideNDisableUIElementInChildren(go, hideNdisable);
		else WasHideNDisableUIElementInChildren(go, hideNdisable);
	}
	
	public static void HideNDisableUIElementInChildren(GameObject go, bool hideNdisable)
	{
		HideUIElementInChildren(go, hideNdisable);
		DisableUIElementInChildren(go, hideNdisable);
	
	}
	
	public static void WasHideNDisableUIElementInChildren(GameObject go, bool hideNdisable)
	{
		WasHideUIElementInChildren(go, hideNdisable);
		WasDisableUIElementInChildren(go, hideNdisable);
	}
	
	public static void RestoreHiddenNDisabledUIElementInChildren(GameObject go)
	{
		RestoreHiddenUIElementInChildren(go);
		RestoreDisabledUIElementInChildren(go);	
	}
	
	public static void HideUIElementInChildren(GameObject go, bool hide)
	{
		HideUIElementInChildren(go, hide, false);
	}
	
	/// <summary>
	/// Passing false to GetComponentsInChildren limits the walk to active objects. When showing, an
	/// element whose alpha is 0 or below is reset to alpha 1, so it does not stay invisible after
	/// being unhidden.
	/// </summary>
	public static void HideUIElementInChildren(GameObject go, bool hide, bool backup)
	{
		var all = go.GetComponentsInChildren<UIElementGO>(false);
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null){
				one.Hide(hide, backup);
				if(one.uiObject != null){
					var color = one.uiObject.color;
					float alpha = color.a;
					if(!hide && alpha <= 0f){
						one.uiObject.color = new Color(color.r, color.g, color.b, 1f);
					}
				}
			}
		}
	}
	
	public static void WasHideUIElementInChildren(GameObject go, bool hide = false)
	{
		var all = go.GetComponentsInChildren<UIElementGO>(false);
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null){
				one.wasHidden = hide;
			}
		}
	}
	
	public static void RestoreHiddenUIElementInChildren(GameObject go)
	{
		var all = go.GetComponentsInChildren<UIElementGO>(false);
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null){
				one.RestoreHidden();
			}
		}	
	}
	
	public static void HideNonGOUIElements(){
		HideUIElementInChildren(UI.instance.gameObject);
	}
	
	/// <summary>
	/// Works on UIElement rather than UIElementGO and always hides; there is no show path.
	/// </summary>
	public static void HideUIElementInChildren(GameObject go)
	{
		var all = go.GetComponentsInChildren<UIElement>(false);
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null){
				one.Hide(true);
			}
		}
	}
	
	/// <summary>
	/// Calls Create only on IUI components that are enabled, on an active object and not yet
	/// created, so repeated calls skip existing ones.
	/// </summary>
	public static void CreateUIInChildren(GameObject go){
		var all = go.GetComponentsInChildren<MonoBehaviour>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one is IUI){
				var ui = (IUI)one;
				if(!ui.IsCreated && one.enabled && one.gameObject.active){
					ui.Create();
				}
			}
		}
	}
	
	public static void SetAnchorInChildren(GameObject go, bool onlyEnabled=true)
	{
		var all = go.GetComponentsInChildren<UIAnchor>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null){
				// && binds tighter than ||, so this reads (enabled && active) || !onlyEnabled;
				// passing onlyEnabled false anchors every UIAnchor found.
				// UpdateTransformInChildren uses the same test.
				if(one.enabled && one.gameObject.active || !onlyEnabled)
					one.SetAnchor();
			}
		}
	}

	public static void resetAnchorInChildren(GameObject go)
	{
		var all = go.GetComponentsInChildren<UIAnchor>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			// No onlyEnabled switch here: only enabled anchors on active objects are reset.
			if(one != null && one.enabled && one.gameObject.active){
				one.resetAnchor();
			}
		}
	}

	public static void UpdateTransformInChildren(GameObject go, bool onlyEnabled=true)
	{
		var all = go.GetComponentsInChildren<UIElement>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null){
				if(one.enabled && one.gameObject.active || !onlyEnabled)
					one.updateTransform();
			}
		}
	}
	
	public static void Swap<T>(ref T a, ref T b){
		T tmp = a;
		a = b;
		b = tmp;
	}
	
	/// <summary>
	/// Tweens from a fixed 0 or 1 regardless of the current alpha; elements without a uiObject are
	/// skipped.
	/// </summary>
	public static void FadeUIInChildren(GameObject go, bool fadeIn, float duration)
	{
		var all = go.GetComponentsInChildren<UIElementGO>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null && one.enabled && one.gameObject.active){
				if(one.uiObject == null){
					continue;
				}
				if(fadeIn){
					one.uiObject.alphaFromTo(duration, 0f, 1f, Easing.Sinusoidal.easeOut);
				}else{
					one.uiObject.alphaFromTo(duration, 1f, 0f, Easing.Sinusoidal.easeOut);
				}
			}
		}
	}
	
	/// <summary>
	/// Calls the callback with easing(0) before the coroutine starts, so the first value appears
	/// this frame. The routine runs on coroutineHolder, so stopping or disabling that holder ends
	/// the animation, and callback_end then never fires.
	/// </summary>
	public static void AnimateGeneric(float duration, EasingFunc easing, Action<float> callback, Action callback_end=null, MonoBehaviour coroutineHolder = null){
		callback( easing(0) );
		if(coroutineHolder == null) coroutineHolder = Utility.I;
		coroutineHolder.StartCoroutine(I.AnimateGenericRoutine(duration,easing,callback,callback_end));
	}
	
	IEnumerator AnimateGenericRoutine(float duration, EasingFunc easing, Action<float> callback, Action callback_end){
		float t = 0;
		// Advances by fixed-timestep fractions: duration 1 with fixedDeltaTime 0.02 gives inc
		// 0.02, about 50 steps. A final easing(1) call follows, and callback_end runs one fixed
		// step after that. Zero duration makes inc infinite, so the loop body runs once.
		float inc = Time.fixedDeltaTime/duration;
		while(t < 1){
			callback(easing(t));
			t += inc;
			yield return new WaitForFixedUpdate();
		}
		callback(easing(1));
		yield return new WaitForFixedUpdate();
		if(callback_end != null)
			callback_end();		
	}
	
	/// <summary>
	/// Describes one animated number: from start to end over duration seconds, shaped by easing and
	/// formatted with format through float.ToString.
	/// </summary>
	public class CountUpParams {
		public float start;
		public float end;
		public float duration;
		public string format;
		public EasingFunc easing;
		
		public CountUpParams(float start, float end, float duration, string format, EasingFunc easing)
		{
			this.start = start;
			this.end = end;
			this.duration = duration;
			this.format = format;
			this.easing = easing;
		}
	}

	
	/// <summary>
	/// Track the newest count-up so an older routine on the same text stops writing once a later
	/// one begins.
	/// </summary>
	public static float latestCountupStartTime = -1;
	public static UITextGO latestCountupText;
	
	/// <summary>
	/// Shows the start values immediately, then animates them. textTemplate takes {0}, {1} and so
	/// on, one placeholder per CountUpParams in order.
	/// </summary>
	public static void CountUpText(UITextGO uiText, string textTemplate, MonoBehaviour coroutineHolder=null, params CountUpParams[] countUps){
		string[] texts = new string[countUps.Length];
		for(int i = 0; i<countUps.Length; i++){
			texts[i] = countUps[i].start.ToString(countUps[i].format);
		}

		uiText.text = string.Format(textTemplate, texts);
		uiText.resetText();
		if(coroutineHolder == null) coroutineHolder = Utility.I;
		coroutineHolder.StartCoroutine(I.CountUpTextRoutine(uiText, textTemplate, countUps));
	}
	
	
	IEnumerator CountUpTextRoutine(UITextGO uiText, string textTemplate, CountUpParams[] countUps){
		float startTime = Time.time;
		latestCountupText = uiText;
		latestCountupStartTime = startTime;
		
		float t = 0;
		float[] progress = new float[countUps.Length];
		float[] incs = new float[countUps.Length];
		for(int i = 0; i<countUps.Length; i++){
			incs[i] = Time.fixedDeltaTime/countUps[i].duration;
		}
		string[] values = new string[countUps.Length];
		// Continues while this routine is still the newest on its text. It also continues when the
		// newest count-up belongs to another text, or started in the same frame, where equal start
		// times keep both routines running.
		while(t < 1 && (latestCountupText != uiText || latestCountupStartTime <= startTime)){
			// Ends as the smallest progress across all numbers, so the loop lasts until the
			// slowest count finishes; faster ones hold their end value because progress is capped
			// at 1 before easing.
			t = 1;
			for(int i = 0; i<countUps.Length; i++){
				values[i] = (countUps[i].start + (countUps[i].end-countUps[i].start) * countUps[i].easing(Mathf.Min(progress[i], 1))).ToString(countUps[i].format);
				progress[i] += incs[i];
				t = Mathf.Min(t, progress[i]);
			}
			uiText.text = string.Format(textTemplate, values);
			uiText.resetText();
			yield return new WaitForFixedUpdate();
		}
		// Snaps to the exact end values unless a newer count-up on this text took over.
		if(latestCountupText != uiText || latestCountupStartTime <= startTime){
			for(int i = 0; i<countUps.Length; i++){
				values[i] = countUps[i].end.ToString(countUps[i].format);
			}
			uiText.text = string.Format(textTemplate, values);
			uiText.resetText();
		}
	}

	/// <summary>
	/// Changes only enabled components on active objects.
	/// </summary>
	public static void LiveUpdateTransformInChildren(GameObject go, bool state)
	{
		var all = go.GetComponentsInChildren<UIElementGO>();
		foreach(var one in all){
			if(inChildrenOnly && one.gameObject == go){
				continue;
			}
			if(one != null && one.enabled && one.gameObject.active){
				one.liveUpdateTransform = state;
			}
		}
	}
	
	public struct TransformBackup {
		public Transform parent;
		public Vector3 position;
		public Vector3 rotation;
		public Vector3 localScale;
	}
	
	/// <summary>
	/// Detaches t and resets its local transform to identity, returning the old parent and local
	/// values. Pass the result to StopUIToolkitTransformChange afterwards.
	/// </summary>
	public static TransformBackup StartUIToolkitTransformChange(Transform t){
		TransformBackup backup = new TransformBackup();
		backup.parent = t.parent;
		backup.position = t.localPosition;
		backup.rotation = t.localEulerAngles;
		backup.localScale = t.localScale;
		
		t.parent = null;
		t.localPosition = Vector3.zero;
		t.localEulerAngles = Vector3.zero;
		t.localScale = Vector3.one;
		return backup;
	}
	
	public static void StopUIToolkitTransformChange(Transform t, TransformBackup backup){
		// Re-parents before restoring local values; assigning parent keeps the world pose and
		// rewrites the local values, so the reverse order would lose the restore.
		t.parent = backup.parent;
		t.localPosition = backup.position;
		t.localEulerAngles = backup.rotation;
		t.localScale = backup.localScale;
	}
	
	public static void transformZeroing(Transform t){
		t.localPosition = Vector3.zero;
		t.localEulerAngles = Vector3.zero;
		t.localScale = Vector3.one;
	}
	
	public static float angleFrom0To360(float angle){
		return angleFrom0ToMax(angle, 360);
	}
	
	/// <summary>
	/// Wraps into [0, max) using floor, so negatives wrap too: -30 with max 360 gives -30 - 360 *
	/// (-1) = 330.
	/// </summary>
	public static float angleFrom0ToMax(float angle, float max){
		return angle - max * Mathf.Floor(angle/max);
	}
	
	/// <summary>
	/// Writes one quad centred on the origin into slot submesh of the shared arrays, four entries
	/// per slot (submesh 2 uses indices 8 to 11). The bases are scaled by half of size, so each
	/// corner lies half a size along each basis. The strip order 0, 1, 3, 2 zigzags across the
	/// corners. triangles needs four entries, and verts and uvs need at least startIndex + 4.
	/// </summary>
	public static Mesh MakeCenteredMesh(Mesh mesh, int submesh, float size, Vector3 leftBasis, Vector3 topBasis, int[] triangles, Vector3[] verts, Vector2[] uvs){
		leftBasis *= size*0.5f;
		topBasis *= size*0.5f;

		var startIndex = submesh * 4;
		triangles[0] = startIndex;
		triangles[1] = startIndex+1;
		triangles[2] = startIndex+3;
		triangles[3] = startIndex+2;

		verts[startIndex+0] =  leftBasis - topBasis;
		verts[startIndex+1] = -leftBasis - topBasis;
		verts[startIndex+2] = -leftBasis + topBasis;
		verts[startIndex+3] =  leftBasis + topBasis;
		
		uvs[startIndex+0] = new Vector2(0.0f,1.0f);
		uvs[startIndex+1] = new Vector2(1.0f,1.0f);
		uvs[startIndex+2] = new Vector2(1.0f,0.0f);
		uvs[startIndex+3] = new Vector2(0.0f,0.0f);
		
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.SetTriangleStrip(triangles, submesh);
		
		return mesh;
	}
	
	static Hashtable _UITextHashTable;
	public static Hashtable UITextHashTable{
		get{
			if(_UITextHashTable == null){
				_UITextHashTable = new Hashtable();
			}
			return _UITextHashTable;
		}
	}
	
	/// <summary>
	/// Caches by hashKey alone: a later call with the same key returns the cached UIText even if
	/// fontID or layer differ.
	/// </summary>
	public static UIText GetUIText(string fontID, int layer, string hashKey){
		
		UIText uiText = null;
		if(UITextHashTable.ContainsKey(hashKey))
			uiText = (UIText)UITextHashTable[hashKey];
		else{
			string textureName = FontManager.Instance.GetTextureFileName(fontID);
			UIToolkit tk = UI.instance.getToolkit(textureName, layer);
			uiText = new UIText( tk, FontManager.Instance.GetFontFileName(fontID), textureName );
			
			UITextHashTable.Add(hashKey, uiText);
		}
		return uiText;
	}
	
	/// <summary>
	/// Start these with StartCoroutine; each waits in scaled time through WaitForSeconds, then
	/// invokes the callback with the captured arguments.
	/// </summary>
	public static IEnumerator delay (float time, Action callback) {
		yield return new WaitForSeconds(time);
		callback();
	}
	
	public static IEnumerator delay<T1> (float time, Action<T1> callback, T1 arg1) {
		yield return new WaitForSeconds(time);
		callback(arg1);
	}
	
	public static IEnumerator delay<T1,T2> (float time, Action<T1,T2> callback, T1 arg1, T2 arg2) {
		yield return new WaitForSeconds(time);
		callback(arg1,arg2);
	}
	
	public static IEnumerator delay<T1,T2,T3> (float time, Action<T1,T2,T3> callback, T1 arg1, T2 arg2, T3 arg3) {
		yield return new WaitForSeconds(time);
		callback(arg1,arg2,arg3);
	}
}
