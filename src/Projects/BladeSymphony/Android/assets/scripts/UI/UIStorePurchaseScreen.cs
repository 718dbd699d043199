/*
 * Fills a purchase subscreen from one purchase ID: UpdateUIScreen builds string keys from the ID,
 * looks up the title and description through StringManager, names the image file after the ID and
 * sets the panel texture. Each widget is fetched by its path whenever its property is read, and
 * the three update helpers do nothing when their widget is not found.
 */
using UnityEngine;

public class UIStorePurchaseScreen : UIIngameSubscreen 
{
	public static bool use_Black_panel = false;
	
	public UITextGO Title { 	get { return GetUIGO<UITextGO>("Title"); } 	}
	public UITextGO Desc  { 	get { return GetUIGO<UITextGO>("StorePurchaseMenuRoot/Img/DescBox/Desc");  }	}
	
	public UIButtonGO OKBtn { 	get { return GetUIGO<UIButtonGO>("StorePurchaseMenuRoot/OK"); 	} }
	public UIButtonGO CancelBtn { 	get { return GetUIGO<UIButtonGO>("StorePurchaseMenuRoot/Cancel"); 	} }
	public UIButtonGO RestoreBtn { 	get { return GetUIGO<UIButtonGO>("StorePurchaseMenuRoot/Restore"); 	} }
	
	public UITextureGO Img { 	get { return GetUIGO<UITextureGO>("StorePurchaseMenuRoot/Img");  }	}
	public UIElementGO BackBtn{ get { return GetUIGO<UIElementGO>("StorePurchaseMenuRoot/BackButton");  }	}
	public UITextureGO Panel { get { return GetComponent<UITextureGO>(); } }
	
	
	public override void Init ()
	{
		base.Init();
	}
	public void UpdateDesc(string desc, bool darkFont)
	{
		if (Desc != null)
		{
			Desc.text  = desc;
			Desc.resetUIText();
			Desc.resetText();
		}
	}
	
	public void UpdateTitle(string title)
	{
		if (Title != null)
		{
			Title.text  = title;
			Title.resetText();	
		}
	}
	
	public void UpdateImg(string imgName)
	{
		if (Img != null)
		{
			Img.setImage(imgName);
		}
	}
	
	public void UpdateUIScreen(string purchaseID)
	{
		// For an ID of "Gem" the lookups use "Gem_DESC" and "Gem_TITLE", and the image file is
		// "Gem_IMG.png".
		UpdateDesc(StringManager.Get(purchaseID + "_DESC"), !use_Black_panel);
		UpdateTitle(StringManager.Get(purchaseID + "_TITLE"));	
		UpdateImg(purchaseID + "_IMG.png");
		
		string panelTexName = "subscreenPanel.png";
		if (use_Black_panel){ panelTexName = "subscreenPanel.png";}
		Panel.setImage(panelTexName);
	}
}
