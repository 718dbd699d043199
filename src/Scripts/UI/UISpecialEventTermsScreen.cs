/*
 * Special event terms subscreen. Init forwards the accept checkbox's toggles to
 * SpecialEventTermsState. Update widens the cancel button on any frame where its label is wider
 * than it. Animating in sets AcceptTerms.enabled to false before the base animation runs.
 */
using UnityEngine;

public class UISpecialEventTermsScreen : UIIngameSubscreen 
{
    public UISpecialEventTermsScreen() { }

	public UITextGO Title { get { return GetUIGO<UITextGO>("PanelTitle"); } }
	public UIToggleButtonGO AcceptTerms { get { return GetUIGO<UIToggleButtonGO>("SpecialEventTermsMenuRoot/TermsAgreeCheckbox"); } }

	public UIButtonGO OKBtn { get { return GetUIGO<UIButtonGO>("SpecialEventTermsMenuRoot/Buttons/OKBtn"); } }
	public UIButtonGO CancelBtn { get { return GetUIGOByName<UIButtonGO>("CancelBtn"); } }
	public UITextGO CancelBtnTxt { get { return GetUIGO<UITextGO>("SpecialEventTermsMenuRoot/Buttons/CancelBtn/Txt"); } }

	public UITextGO Dates { get { return GetUIGO<UITextGO>("SpecialEventTermsMenuRoot/InfoSection/When"); } }
	public UITextGO GameType { get { return GetUIGO<UITextGO>("SpecialEventTermsMenuRoot/InfoSection/What"); } }
	public UITextGO LevelName { get { return GetUIGO<UITextGO>("SpecialEventTermsMenuRoot/InfoSection/Where"); } }

	public override void Init()
	{
        AcceptTerms.btn.onToggle += delegate(UIToggleButton sender, bool selected){
            SpecialEventTermsState.OnAcceptTermsToggled(sender, selected);
        };
		base.Init();
	}

	public void Update()
	{
        // Unlike the popup buttons, the cancel button is set to exactly the label width with no
        // margin: a 140-wide label on a 100-wide button makes it 140. The check then stays false
        // until the label grows again.
        if (CancelBtnTxt.uitextI.width > CancelBtn.btn.width)
        {
            CancelBtn.btn.setSize(CancelBtnTxt.uitextI.width, CancelBtn.btn.height);
            CancelBtn.GetComponent<UIAnchor>().resetAnchor();
            CancelBtnTxt.GetComponent<UIAnchor>().resetAnchor();
        }
	}

    protected override YieldInstruction DoAnimateIn()
    {
        AcceptTerms.enabled = false;
        return base.DoAnimateIn();
    }
}
