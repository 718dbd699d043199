/*
 * Exposes the tweet panel's title, text, character count and button widgets by path; SetupText
 * writes a message into the text box.
 */
using UnityEngine;

public class UITweetScreen : UIIngameSubscreen 
{
	public UITextGO Title { 	get { return GetUIGO<UITextGO>("PanelTitle"); } 	}
	public UITextGO TweetText { 	get { return GetUIGO<UITextGO>("TweetMenuRoot/TweetTextBox/TweetText"); } 	}
	public UITextGO CharCount { 	get { return GetUIGO<UITextGO>("TweetMenuRoot/CharCount"); } 	}
	
	public UITextGO Btn1Title { 	get { return GetUIGO<UITextGO>("TweetMenuRoot/Btn1/Title"); } 	}
	public UIButtonGO Btn1 { 	get { return GetUIGO<UIButtonGO>("TweetMenuRoot/Btn1"); } }
	
	
	public UITextureGO Panel { 	get { return GetComponent<UITextureGO>(); } 	}
	public void SetupText(string msg)
	{
		TweetText.text = msg;
		// An empty message is replaced with a single space before the text is laid out again.
		if (TweetText.text.Length == 0){TweetText.text = " ";}
		TweetText.resetUIText();
		TweetText.resetText();
	}
	
}
