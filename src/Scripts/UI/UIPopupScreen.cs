/*
 * Fills a popup subscreen with a title, a description and up to two buttons. SetTexts sets the
 * title, then runs UpdateButtons, then UpdateDesc, and returns the part of the description that
 * did not fit. A button with an empty label is hidden and disabled. A button whose label is wider
 * than the button is widened. AdjustText and RestoreText only toggle the isAdjusted flag.
 */
using UnityEngine;

public class UIPopupScreen : UIIngameSubscreen 
{
    public UIPopupScreen() {}

    public UITextGO PopupTitle { get { return this.GetUIGO<UITextGO>("PopupMenuRoot/Title"); } }
    public UITextGO PopupText { get { return this.GetUIGO<UITextGO>("PopupMenuRoot/Text"); } }

    public UITextGO Btn1Title { get { return this.GetUIGO<UITextGO>("PopupMenuRoot/Btn1/Title"); } }
    public UIButtonGO Btn1 { get{ return this.GetUIGO<UIButtonGO>("PopupMenuRoot/Btn1");}}
    public UITextGO Btn2Title { get { return this.GetUIGO<UITextGO>("PopupMenuRoot/Btn2/Title"); } }
    public UIButtonGO Btn2 { get{ return this.GetUIGO<UIButtonGO>("PopupMenuRoot/Btn2");}}
    public UITextureGO Panel{get{return this.GetComponent<UITextureGO>();}}

    Vector2 TextAOffset;
    Vector2 TextResizer;
    string TextFontID;
    public bool isAdjusted;

    public override void Init()
    {
        base.Init();
    }

    public void SetTheme(bool lightTheme)
    {
    }

    public string UpdateDesc(string desc)
    {
        PopupText.text = desc;
        PopupText.resetUIText();
        PopupText.resetText();

        UIResizer resizer = PopupText.GetComponent<UIResizer>();
		string next = string.Empty;
		// While the rendered text is taller than 1.1 times the resizer height, the first half is
		// kept and the rest goes to the front of next. If the kept half has a newline, the text
		// after the last one also moves to next and the newline itself is dropped. For example, a
		// 100-character text with no newlines keeps 50, then 25, and so on, until it fits or one
		// character is left.
		while(PopupText.uitextI.height > resizer.height*1.1f && PopupText.text.Length > 1)
		{
			int charsToKeep = PopupText.text.Length/2;
			next = PopupText.text.Substring(charsToKeep) + next;
			string temp = PopupText.text.Substring(0, charsToKeep);
			int newlinePos = temp.LastIndexOf('\n');
			if (newlinePos >= 0)
			{
				next = temp.Substring(newlinePos+1) + next;
				temp = temp.Substring(0, newlinePos);
			}
			PopupText.text = temp;
			PopupText.resetText();
		}
        
        // Re-anchoring runs after the final cut, so the position matches the shortened text.
        PopupText.GetComponent<UIAnchor>().resetAnchor();

        return next;
    }

    public void UpdateButtons(string btn1, string btn2)
    {
        if (btn1.Length > 0)
        {
            Btn1Title.text = btn1;
            Btn1Title.resetText();

            // While PopupState is active the button changes right away; otherwise the Was* calls
            // are used, with no flag passed when showing.
            if (PopupState.Instance.isActive)
            {
                Utility.DisableUIElementInChildren(Btn1.gameObject, false);
                Utility.HideUIElementInChildren(Btn1.gameObject, false);
            }
            else
            {
                Utility.WasDisableUIElementInChildren(Btn1.gameObject);
                Utility.WasHideUIElementInChildren(Btn1.gameObject);
            }
        }
        else
        {
            if (PopupState.Instance.isActive)
            {
                Utility.DisableUIElementInChildren(Btn1.gameObject, true);
                Utility.HideUIElementInChildren(Btn1.gameObject, true);
            }
            else
            {
                Utility.WasDisableUIElementInChildren(Btn1.gameObject, true);
                Utility.WasHideUIElementInChildren(Btn1.gameObject, true);
            }
        }

        if (btn2.Length > 0)
        {
            Btn2Title.text = btn2;
            Btn2Title.resetText();

            if (PopupState.Instance.isActive)
            {
                Utility.DisableUIElementInChildren(Btn2.gameObject, false);
                Utility.HideUIElementInChildren(Btn2.gameObject, false);
            }
            else
            {
                Utility.WasDisableUIElementInChildren(Btn2.gameObject);
                Utility.WasHideUIElementInChildren(Btn2.gameObject);
            }
        }
        else
        {
            if (PopupState.Instance.isActive)
            {
                Utility.DisableUIElementInChildren(Btn2.gameObject, true);
                Utility.HideUIElementInChildren(Btn2.gameObject, true);
            }
            else
            {
                Utility.WasDisableUIElementInChildren(Btn2.gameObject, true);
                Utility.WasHideUIElementInChildren(Btn2.gameObject, true);
            }
        }

        // For example, a 150-wide label on a 120-wide button makes the button 180 wide (label
        // width times 1.2); both are then re-anchored so the label stays placed on the resized
        // button.
        if (Btn1Title.uitextI.width > Btn1.btn.width)
        {
            Btn1.btn.setSize(Btn1Title.uitextI.width * 1.2f, Btn1.btn.height);
            Btn1.GetComponent<UIAnchor>().resetAnchor();
            Btn1Title.GetComponent<UIAnchor>().resetAnchor();
        }

        if (Btn2Title.uitextI.width > Btn2.btn.width)
        {
            Btn2.btn.setSize(Btn2Title.uitextI.width * 1.2f, Btn2.btn.height);
            Btn2.GetComponent<UIAnchor>().resetAnchor();
            Btn2Title.GetComponent<UIAnchor>().resetAnchor();
        }
    }

    public string SetTexts(string title, string text, string btn1, string btn2)
    {
        PopupTitle.text = title;
        PopupTitle.resetUIText();
        PopupTitle.resetText();

        UpdateButtons(btn1, btn2);

        return UpdateDesc(text);
    }

    public void AdjustText()
    {
        isAdjusted = true;
    }

    public void RestoreText()
    {
        isAdjusted = false;
    }
}
