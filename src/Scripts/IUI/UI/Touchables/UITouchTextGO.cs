/*
 * Turns UITextGO text into a touchable UITextButton drawn in ColorUp and ColorDown. The button is
 * wired to the UITouchableGO callback and to an optional sound on touch up.
 */
using System;
using UnityEngine;

public class UITouchTextGO : UITextGO
{
    #region Dependencies
    public Color ColorUp = Color.green;
    public Color ColorDown = Color.red;
    public string m_TouchUpSFX = "ButtonOK"; //default
    public float m_SFXVolume = 1.0f; //default
    #endregion

    private UITouchableGO _Touchable;

    public override Color getColor()
    {
        return ColorUp;
    }

    public UITouchableGO Touchable
    {
        get
        {
            if (_Touchable == null)
            {
                _Touchable = gameObject.GetComponent<UITouchableGO>();
            }
            return _Touchable;
        }
    }

    /// <summary>
    /// Base UITextGO code reads the text button through this property, so showing, binding and
    /// setting text act on it.
    /// </summary>
    public override UITextInstance uitextI { get { return touchText; } }
    private UITextButton touchText = null;
    protected override void SetTextInstance() //different for editboxgo
    {
        touchText = UITextButton.create(uitext.manager, ColorUp, ColorDown, uitext);
    }
    public override void Create()
    {
        // base.Create runs setFont, which calls SetTextInstance, so touchText exists when the next
        // line runs.
        base.Create();

        Touchable.touchable = touchText;
        touchText.onTouchUpInside += (Action<UITextButton>)Touchable.CallbackDelegate;
        touchText.highlightedTouchOffsets = new UIEdgeOffsets(30);

        // The sound plays on every touch up when m_TouchUpSFX is non-empty.
        if (!string.IsNullOrEmpty(m_TouchUpSFX))
            touchText.onTouchUpInside += (UITextButton obj) =>
                {
                    AudioManager.PlaySFX(m_TouchUpSFX, m_SFXVolume);
                }; 
    }

    protected override void OnDestroy()
    {
        if (touchText != null)
        {
            touchText.destroy();
            touchText = null;
        }
        m_TouchUpSFX = null;
        _Touchable = null;
        base.OnDestroy();
    }
}
