using UnityEngine;
using System.Collections;

// The loading screen: a full-screen picture with the current tip, shown while a menu or a game loads.
public class LoadingView : MonoBehaviour
{
	private static LoadingView _instance = null;
	public static LoadingView Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = GameObject.Find("/LoadingView");
				if (go != null)
				{
					_instance = go.GetComponent<LoadingView>();
				}

				if (_instance == null)
				{
					_instance = new GameObject("LoadingView").AddComponent<LoadingView>();
				}
			}
			return _instance;
		}
	}

	public string tip = string.Empty;

	private UITexture m_Background;
	private UITextInstance m_Tip;

	public YieldInstruction showView()
	{
		return StartCoroutine(showRoutine());
	}

	private IEnumerator showRoutine()
	{
		if (m_Background == null)
		{
			m_Background = UITexture.create(UI.instance.getToolkit("Loading.png", UI.DefaultLayer), "Loading.png", 0, 0, UI.instance.Screen_width, UI.instance.Screen_height, 0, 0);
			m_Tip = Utility.GetUIText("MenuMedium", UI.DefaultLayer, "LoadingView").addTextInstance(tip, 20, UI.instance.Screen_height - 60);
		}
		m_Tip.text = tip;
		m_Background.hidden = false;
		m_Tip.hidden = false;

		// let the screen be drawn before the load starts
		yield return null;
	}

	public YieldInstruction hideView()
	{
		if (m_Background != null)
		{
			m_Background.hidden = true;
			m_Tip.hidden = true;
		}
		return null;
	}
}
