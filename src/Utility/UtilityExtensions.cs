/*
 * Lets a GameObject or Transform call Utility's UI helpers as its own methods: each extension
 * passes its receiver and arguments unchanged to the Utility static method of the same name, keeps
 * no state and returns nothing.
 */
using UnityEngine;

// Utility's UI helpers in the extension form some callers use (go.HideUIElementInChildren(...)).
public static class UtilityExtensions
{
	public static void HideUIElementInChildren(this GameObject go, bool hide) { Utility.HideUIElementInChildren(go, hide); }
	/// <summary>
	/// The forms with backup pass that flag on to the Utility overload that takes it; the shorter
	/// forms call the overload without it.
	/// </summary>
	public static void HideUIElementInChildren(this GameObject go, bool hide, bool backup) { Utility.HideUIElementInChildren(go, hide, backup); }
	public static void DisableUIElementInChildren(this GameObject go, bool disable) { Utility.DisableUIElementInChildren(go, disable); }
	public static void DisableUIElementInChildren(this GameObject go, bool disable, bool backup) { Utility.DisableUIElementInChildren(go, disable, backup); }
	public static void RestoreHiddenUIElementInChildren(this GameObject go) { Utility.RestoreHiddenUIElementInChildren(go); }
	public static void RestoreDisabledUIElementInChildren(this GameObject go) { Utility.RestoreDisabledUIElementInChildren(go); }
	public static void FadeUIInChildren(this GameObject go, bool fadeIn, float duration) { Utility.FadeUIInChildren(go, fadeIn, duration); }
	public static void CreateUIInChildren(this GameObject go) { Utility.CreateUIInChildren(go); }
	public static void SetAnchorInChildren(this GameObject go, bool onlyEnabled) { Utility.SetAnchorInChildren(go, onlyEnabled); }
	/// <summary>
	/// The one extension on a Transform rather than a GameObject.
	/// </summary>
	public static void transformZeroing(this Transform t) { Utility.transformZeroing(t); }
}
