/*
 * Prepares the special event registration form each time it animates in. The contact checkbox is
 * cleared and OK is greyed. Name and email come from PluginManager.myUserInfo when it exists, and
 * in that case the FacebookLink element is hidden and disabled; otherwise it is shown and enabled.
 */
using UnityEngine;

public class UISpecialEventRegisterScreen : UIIngameSubscreen 
{
    public UISpecialEventRegisterScreen() { }

	public UITextGO NameField { get { return GetUIGO<UITextGO>("SpecialEventRegisterMenuRoot/Fields/NameField/Txt"); } }
	public UITextGO EmailField { get { return GetUIGO<UITextGO>("SpecialEventRegisterMenuRoot/Fields/EmailField/Txt"); } }
	public UIToggleButtonGO ContactAccept { get { return GetUIGO<UIToggleButtonGO>("SpecialEventRegisterMenuRoot/ContactAgreeCheckbox"); } }

	public UIButtonGO OKBtn { get { return GetUIGO<UIButtonGO>("SpecialEventRegisterMenuRoot/Buttons/OKBtn");}}
	public UIButtonGO LaterBtn { get { return GetUIGO<UIButtonGO>("SpecialEventRegisterMenuRoot/Buttons/LaterBtn");}}
	
	public Color unfocusedColor;
	public Color focusedColor;

    protected override YieldInstruction DoAnimateIn()
    {
        ContactAccept.selected = false;

        OKBtn.btn.color = Color.gray;

        // When no user info exists, the name and email fields keep whatever text they already
        // held.
        if (PluginManager.myUserInfo != null)
        {
            NameField.text = PluginManager.myUserInfo.name;
            // An empty value is replaced with a single space, so neither field text is empty after
            // this step.
            if (NameField.text.Length == 0)
                NameField.text = " ";
            EmailField.text = PluginManager.myUserInfo.email;
            if (EmailField.text.Length == 0)
                EmailField.text = " ";
            
            GetUIGO<UIElementGO>("SpecialEventRegisterMenuRoot/FacebookLink").Hide(true);
            GetUIGO<UIElementGO>("SpecialEventRegisterMenuRoot/FacebookLink").Disable(true);
        }
        else
        {
            GetUIGO<UIElementGO>("SpecialEventRegisterMenuRoot/FacebookLink").Hide(false);
            GetUIGO<UIElementGO>("SpecialEventRegisterMenuRoot/FacebookLink").Disable(false);
        }

        return base.DoAnimateIn();
    }
}
