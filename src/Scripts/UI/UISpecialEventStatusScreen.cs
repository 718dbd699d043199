/*
 * Special event status subscreen. RefreshRegisterState hides and disables the register button once
 * SpecialEventManager reports the user registered, and shows and enables it otherwise. The other
 * properties are path lookups of child elements; this class writes nothing to them.
 */
using UnityEngine;

public class UISpecialEventStatusScreen : UIIngameSubscreen 
{
    public UISpecialEventStatusScreen() { }

    public UITextGO Title { get { return GetUIGO<UITextGO>("PanelTitle"); } }
    public UIButtonGO PlayAgainBtn { get { return GetUIGO<UIButtonGO>("SpecialEventStatusMenuRoot/PlayAgain"); } }
    public UIButtonGO RegisterStateBtn { get { return GetUIGO<UIButtonGO>("SpecialEventStatusMenuRoot/RegisterStatus"); } }
    public UITextGO BestAttempt { get { return GetUIGO<UITextGO>("SpecialEventStatusMenuRoot/BestAttempt"); } }
    public UITextGO LastAttempt { get { return GetUIGO<UITextGO>("SpecialEventStatusMenuRoot/LastAttempt"); } }
    public UITextGO Dates { get { return GetUIGO<UITextGO>("SpecialEventStatusMenuRoot/InfoSection/Dates"); } }
    public UITextGO GameType { get { return GetUIGO<UITextGO>("SpecialEventStatusMenuRoot/InfoSection/What"); } }
    public UITextGO LevelName { get { return GetUIGO<UITextGO>("SpecialEventStatusMenuRoot/InfoSection/Where"); } }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// This reads the registration flag at the moment it is called and subscribes to nothing, so it
    /// has to be called again whenever registration may have changed.
    /// </summary>
    public void RefreshRegisterState()
    {
        if (SpecialEventManager.Instance.UserRegistered)
        {
            // The immediate Hide and Disable calls are used only when SpecialEventStatusState is
            // on top of GameStateManager. In any other case, including when another state covers
            // it, the Was* variants get the same flag.
            if (GameStateManager.Instance.isStateOnTop(SpecialEventStatusState.Instance))
            {
                Utility.HideUIElementInChildren(RegisterStateBtn.gameObject, true);
                Utility.DisableUIElementInChildren(RegisterStateBtn.gameObject, true);
            }
            else
            {
                Utility.WasHideUIElementInChildren(RegisterStateBtn.gameObject, true);
                Utility.WasDisableUIElementInChildren(RegisterStateBtn.gameObject, true);
            }
        }
        else
        {
            if (GameStateManager.Instance.isStateOnTop(SpecialEventStatusState.Instance))
            {
                Utility.HideUIElementInChildren(RegisterStateBtn.gameObject, false);
                Utility.DisableUIElementInChildren(RegisterStateBtn.gameObject, false);
            }
            else
            {
                Utility.WasHideUIElementInChildren(RegisterStateBtn.gameObject, false);
                Utility.WasDisableUIElementInChildren(RegisterStateBtn.gameObject, false);
            }
        }
    }
}
