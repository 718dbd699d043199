/*
 * Sets up the pause subscreen. The level-select button is hidden and disabled in special event
 * mode and shown otherwise. The two volume sliders take their values from AudioManager, and the
 * FullscreenShade child is stored in a static field before base.Init.
 */
using UnityEngine;

public class UIPauseScreen : UIIngameSubscreen
{
    public UIPauseScreen() { }

    public static GameObject FullscreenShade = null;
    
    public UIElementGO LvlSelectBtn { get { return this.GetUIGO<UIElementGO>("PauseMenuRoot/LvlSelectBtn");}}
    public UISliderGO MusicSlider { get { return this.GetUIGOByName<UISliderGO>("MusicSlider"); } }
    public UISliderGO SFXSlider { get { return this.GetUIGOByName<UISliderGO>("SFXSlider"); } }

    public override void Init()
    {
        if (GameBase.specialEventMode)
        {
            // The immediate Hide and Disable calls are used only while PauseState is active; when
            // it is not, the Was* variants are called with the same flag.
            if (PauseState.Instance.isActive)
            {
                Utility.HideUIElementInChildren(LvlSelectBtn.gameObject, true);
                Utility.DisableUIElementInChildren(LvlSelectBtn.gameObject, true);
            }
            else
            {
                Utility.WasHideUIElementInChildren(LvlSelectBtn.gameObject, true);
                Utility.WasDisableUIElementInChildren(LvlSelectBtn.gameObject, true);
            }
        }
        else
        {
            if (PauseState.Instance.isActive)
            {
                Utility.HideUIElementInChildren(LvlSelectBtn.gameObject, false);
                Utility.DisableUIElementInChildren(LvlSelectBtn.gameObject, false);
            }
            else
            {
                Utility.WasHideUIElementInChildren(LvlSelectBtn.gameObject, false);
                Utility.WasDisableUIElementInChildren(LvlSelectBtn.gameObject, false);
            }
        }

        MusicSlider.sliderValue = AudioManager.Instance.BGMVolume;
        SFXSlider.sliderValue = AudioManager.Instance.SFXVolume;

        // This static field is overwritten on every Init, so it holds the shade of the pause
        // screen initialised last.
        FullscreenShade = GameObjectExtensions.FindImmediateChildByName(this.gameObject, "FullscreenShade");

        base.Init();
    }
}
