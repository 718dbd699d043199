/*
 * Credits subscreen whose handler opens the touched UITouchableGO's first argument as a URL and
 * grants 2 XP.
 */
using UnityEngine;

public class UICreditsScreen : UIIngameSubscreen {
	public override void Init()
	{
		base.Init();
	}
	
	public static void OpenURL(ITouchable sender)
	{
		UITouchableGO touchable = (sender as UIObject).client.GetComponent<UITouchableGO>();
		if (touchable != null && touchable.args != null) {
			ScoreManager.Instance.GrantXP(2, "opened URL");
			PluginManager.OpenURL(touchable.args[0]);
		}
	}
}
