/*
 * Fills in the how-to-play subscreen: each accessor fetches a text or texture element by path or
 * name through GetUIGO or GetUIGOByName on every read, and the Update methods push the title,
 * description, page count and image into them. Init sets the two button labels from StringManager
 * and asks HowToPlayState to refresh the screen before the base Init runs. UpdateSpecial widens
 * the image border to fit the specials text and later restores it, with _specialFit recording
 * which layout is active.
 */
using UnityEngine;

public class UIHowToPlayScreen : UIIngameSubscreen
{
	public UITextGO Title{get{return GetUIGO<UITextGO>("HowToPlayMenuRoot/Title");}}
	public UITextGO Desc{get{return GetUIGO<UITextGO>("HowToPlayMenuRoot/ImgBorder/Img/DescBox/Desc");}}
	public UITextGO PageCount{get{return GetUIGO<UITextGO>("HowToPlayMenuRoot/PageCount");}}
	public UITextGO Btn1Title{get{return GetUIGO<UITextGO>("HowToPlayMenuRoot/Btn1/Title");}}
	public UITextGO Btn2Title{get{return GetUIGO<UITextGO>("HowToPlayMenuRoot/Btn2/Title");}}
	public UITextureGO ImgBorder{get{return GetUIGO<UITextureGO>("HowToPlayMenuRoot/ImgBorder");}}
	public UITextureGO Img{get{return GetUIGO<UITextureGO>("HowToPlayMenuRoot/ImgBorder/Img");}}
	public UITextureGO SpecialBox{get{return GetUIGOByName<UITextureGO>("SpecialBox");}}
	public UIElementGO SpecialDesc{get{return GetUIGOByName<UIElementGO>("SpecialDesc");}}
	
	public UIElementGO BackBtn{get{return GetUIGO<UIElementGO>("BackButton");}}

	/// <summary>
	/// True only while ImgBorder is widened and its resizer bypassed, so the non-special path
	/// restores the layout once rather than on every call.
	/// </summary>
	bool _specialFit = false;

	public override void Init()
	{
		Btn1Title.text = StringManager.Get("SKIP");
		Btn1Title.resetText();
		Btn2Title.text = StringManager.Get("Next");
		Btn2Title.resetText();
		HowToPlayState.Instance.UpdateUIScreen();
		
		base.Init();
	}
	
	public void UpdateSpecial(bool isSpecial)
	{
		if(!isSpecial)
		{
			if(_specialFit)
			{
				// Turning the resizer back on before Resize lets it recompute the border's normal
				// size, and the child anchors are then reset to match it.
				UIResizer resizer = ImgBorder.GetComponent<UIResizer>();
				resizer.byPassResizer = false;
				
				ImgBorder.Resize();
				SpecialBox.Resize();
		
				Utility.resetAnchorInChildren(ImgBorder.gameObject);
												  
				_specialFit = false;
			}

			return;
		}
		
		UITextGO textGO = SpecialDesc.GetComponent<UITextGO>();
		textGO.text = StringManager.Get(LvlSelectState.gameType == PluginManager.eGameType.BALCONY_SHOT ? "BALCONYSHOT_HOWTOPLAY_SPECIALS" : string.Empty);
		textGO.resetUIText();
		textGO.resetText();
		
		UIResizer spdResizer = SpecialDesc.GetComponent<UIResizer>();
		// Example: text 300 wide in a 200-wide resizer gives a scale of 1.5, so the border texture
		// grows 1.5 times in width with its height unchanged, and bypassing the resizer keeps that
		// size.
		if(SpecialDesc.uiObject.width > spdResizer.width)
		{
			float scale = SpecialDesc.uiObject.width/spdResizer.width;
			ImgBorder.texture.setSize(ImgBorder.texture.width*scale, ImgBorder.texture.height);
			
			UIResizer resizer = ImgBorder.GetComponent<UIResizer>();
			resizer.byPassResizer = true;
			
			SpecialBox.Resize();
			
			Utility.resetAnchorInChildren(ImgBorder.gameObject);
			
			_specialFit = true;
		}
	}
	
	public void UpdateDesc(string desc)
	{
		if(Desc!=null)
		{
			Desc.text = desc;
			// Every description is shown at 0.7 text scale before its text is rebuilt.
			Desc.uitextI.textScale = 0.7f;
			Desc.resetUIText();
			Desc.resetText();
		}
	}
	
	public void UpdatePageCount(string pageCount)
	{
		if(PageCount!=null)
		{
			PageCount.text = pageCount;
			PageCount.resetText();
		}
	}
	
	public void UpdateTitle(string title)
	{
		if(Title!=null)
		{
			Title.text = title;
			Title.resetText();
		}
	}
	
	public void UpdateImg(string imgName)
	{
		if(Img!=null)
		{
			Img.setImage(imgName);
		}
	}
}
