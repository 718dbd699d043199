/*
 * Plays a talking-head message as a chain of anchor callbacks. Init asks TalkingHeadState for the
 * next message, rewires the callbacks and loads the slam sound. When the head image lands, the
 * title slides in for 0.5 s, and its arrival starts the description's elastic scale-in. Meanwhile
 * TitleSequencer plays the effect and sound, then a second later snaps the title to its alternate
 * position. The social icon dock turns live transform updates on for its moves and off when its
 * slide ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITalkingHeadScreen : UIIngameSubscreen 
{
	public bool TalkingHeadImgLanded = false;
	public string TitleSlamSFX = "TitleSlam";
	
	public UITextGO Title { 	get { return GetUIGO<UITextGO>("TalkingHeadMenuRoot/TopText/TitleBox/Title"); } 	}
	public UIAnchor TitleAnchor { 	get { return GetUIGO<UIAnchor>("TalkingHeadMenuRoot/TopText/TitleBox/Title"); } 	}
	
	public UITextGO Desc  { 	get { return GetUIGO<UITextGO>("TalkingHeadMenuRoot/TopText/TitleBox/Desc");  }	}
	public UIAnchor DescAnchor  { 	get { return GetUIGO<UIAnchor>("TalkingHeadMenuRoot/TopText/TitleBox/Desc");  }	}
	
	public UIElementGO Btn1 { 	get { return GetUIGO<UIElementGO>("TalkingHeadMenuRoot/BtmBtns/Btn1"); } }
	public UIElementGO Btn2 { 	get { return GetUIGO<UIElementGO>("TalkingHeadMenuRoot/BtmBtns/Btn2"); } }
	
	public UITextureGO TalkingHeadImg 	
	{ 	
		get 
		{ 
			// The game name decides between two head images. TalkingHeadImgAnchor uses the same
			// test, so both properties address the same object.
			if (TalkingHeadState.Game.GetGameName().Contains("Street"))
			{
				return GetUIGO<UITextureGO>("TalkingHeadMenuRoot/TalkingHeadImgSS");
			}
			return GetUIGO<UITextureGO>("TalkingHeadMenuRoot/TalkingHeadImgBS");
		} 	
	}	
	public UIAnchor TalkingHeadImgAnchor
	{ 	
		get 
		{ 
			if (TalkingHeadState.Game.GetGameName().Contains("Street"))
			{
				return GetUIGO<UIAnchor>("TalkingHeadMenuRoot/TalkingHeadImgSS");
			}
			return GetUIGO<UIAnchor>("TalkingHeadMenuRoot/TalkingHeadImgBS");			
		}
	}
	
	public UIAnchor SNIconDock  { 	get { return GetUIGOByName<UIAnchor>("SNIconDock");  }	}
	
	public ParticleSystem TitleEffect { get { return GetUIGOByName<ParticleSystem>("Title_effect"); } }
	
	public override void Init ()
	{
		TalkingHeadState.Instance.EvaluateNextMsg(); 
		
		// Setting the callbacks to null drops earlier handlers, so repeated Init calls do not
		// stack them.
		clearEvents();
		TalkingHeadImgAnchor.onEndCallback += Landing_TalkingHeadImg;
		TitleAnchor.onEndCallback += MoveIn_Desc;
		SNIconDock.onEndCallback 	+=OnEndCallback_SNIcons;
		
		TalkingHeadImgLanded = false;
		AudioManager.LoadSFX(TitleSlamSFX);
		base.Init();
	}
	
	public void clearEvents()
	{
		TalkingHeadImgAnchor.onEndCallback = null;
		TitleAnchor.onEndCallback = null;
		SNIconDock.onEndCallback = null;
	}
	
	public void setupInfo(string title, string desc)
	{
		Title.text = title;
		Title.resetText();
		Desc.text = desc;
		Desc.resetText();
		
		// The description stays at zero scale until the title's arrival scales it in.
		HideDescription();
		
		TalkingHeadImg.gameObject.active = true;
		TalkingHeadImg.setImage("Talkinghead.png");
		// If the head already landed for an earlier message, the title moves in now; otherwise
		// Landing_TalkingHeadImg starts it.
		if (TalkingHeadImgLanded)
		{
			MoveIn_Title();
		}
	}
	
	public void Landing_TalkingHeadImg(UIAnchor anchor)
	{
		TalkingHeadImgLanded = true;
		MoveIn_Title();
	}
	
	public void MoveIn_Title()
	{
		TitleAnchor.animatePosition(0.5f, Easing.Linear.easeOut);
		StartCoroutine(TitleSequencer());
	}
	
	IEnumerator TitleSequencer()
	{
		yield return new WaitForSeconds(0.5f);
		
		TitleEffect.Play();
		AudioManager.PlaySFX(TitleSlamSFX, false, 1,1);
		
		yield return new WaitForSeconds(1);
		
		MoveOut_Text();
	}
	
	public void MoveIn_Desc(UIAnchor anchor)
	{
		// Over 1 s the description's scale follows the eased value. Live transform updates stay on
		// during the tween so each scale is applied, and OnEndCallback_Desc turns them off.
		Utility.AnimateGeneric(1, Tweens.rpElasticEaseOut, 
			(t)=> {ScaleBounce_Desc(t);}, ()=>{OnEndCallback_Desc();}, this);
		
		DescAnchor.GetComponent<UIElementGO>().liveUpdateTransform = true;
	}
	
	void OnEndCallback_Desc()
	{
		DescAnchor.GetComponent<UIElementGO>().liveUpdateTransform = false;
	}

	public void ScaleBounce_Desc(float t)
	{
		Desc.transform.localScale = new Vector3(t,t, 1);		
		Desc.resetText();
	}

	public void MoveOut_Text()
	{
		// Jumps straight to the alternate position with no animation.
		TitleAnchor.transform.position = TitleAnchor.Alternate.GetPosition();
	}
	
	public void HideDescription()
	{
		// Live updates stay on from here until the scale-in tween ends.
		DescAnchor.GetComponent<UIElementGO>().liveUpdateTransform = true;
		
		Desc.transform.localScale = Vector3.zero;
		Desc.resetText();
	}
	
	public void MoveIn_TalkingHeadImg()
	{
		TalkingHeadImgAnchor.animatePosition(0.5f, Easing.Exponential.easeOut);
	}
	
	public void MoveOut_TalkingHeadImg()
	{
		TalkingHeadImgAnchor.transform.position = TalkingHeadImgAnchor.Alternate.GetPosition();
	}
	
	public void LiveUpdate_SNIcons(bool enabled)
	{
		// Affects every child of the screen, not only the icon dock.
		Utility.LiveUpdateTransformInChildren(gameObject, enabled);
	}
	
	public void OnEndCallback_SNIcons(UIAnchor anchor)
	{
		LiveUpdate_SNIcons(false);		
	}
	
	public void MoveIn_SNIcons()
	{
		LiveUpdate_SNIcons(true);
		SNIconDock.animatePosition(0.5f, Easing.Exponential.easeOut);
	}
	
	public void MoveOut_SNIcons()
	{
		LiveUpdate_SNIcons(true);
		SNIconDock.transform.position = SNIconDock.Alternate.GetPosition();		
	}
}
