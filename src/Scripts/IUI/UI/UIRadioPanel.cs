/*
 * Groups the enabled UIToggleButtonGO components under this object into radio buttons where at
 * most one is selected, and raises onRadioToggle with the chosen index. Create runs in Awake and
 * builds each child's button early so it can subscribe to that button's onToggle. Every toggle
 * then goes through ChangeCurrentRadioBtn.
 */
using System;
using UnityEngine;


public class UIRadioPanel : MonoBehaviour, IUI
{

    private bool _IsCreated = false;

    public bool IsCreated
    {
        get { return _IsCreated; }
    }

    public UIToggleButtonGO[] radioBtns = null;
    public bool ignoreSameSelection = true;
    public string m_ToggleSFX = "ButtonOK";//default
    public float m_SFXVolume = 0.6f;//default

    #region Event
    public delegate void UIRadioButtonChanged(UIRadioPanel sender, int selected);

    public event UIRadioButtonChanged onRadioToggle;
    #endregion

    void Awake()
    {
        Create();
    }

    public void Create()
    {
        if (UI.instance == null)
        {
            return;
        }

        UIToggleButtonGO[] toggleBtnGOs = this.GetComponentsInChildren<UIToggleButtonGO>(false); //false->only active btn, true-> includes inactive(!=disappear) btn
        // Makes two passes with the same filter: the first counts matches to size radioBtns, and
        // the second fills it in the same order.
        Int32 count = 0;
        foreach (UIToggleButtonGO obj in toggleBtnGOs)
        {
            if (obj.transform.IsChildOf(this.transform) && obj.enabled)
            {
                count++;
            }
        }
        radioBtns = new UIToggleButtonGO[count];

        count = 0;
        foreach (UIToggleButtonGO obj in toggleBtnGOs)
        {
            if (obj.transform.IsChildOf(this.transform) && obj.enabled)
            {
                radioBtns[count] = obj;
                ++count;

                // The child is created here because btn does not exist until Create runs; the
                // child's own Start later skips it.
                obj.Create();
                obj.btn.onToggle += OnToggleRadioButton;

                if (!string.IsNullOrEmpty(m_ToggleSFX))
                    obj.btn.onToggle += (UIToggleButton sender, bool selected) => {
                        AudioManager.PlaySFX(m_ToggleSFX, m_SFXVolume);
                    };
            }
        }
        _IsCreated = true;
    }

    public void ChangeCurrentRadioBtn(int index, bool silently)
    {
        // oldIndex starts equal to index and becomes any other button that was selected. For
        // buttons 0 to 2 with 1 selected, choosing 2 sets oldIndex to 1 and fires the event; with
        // no other button selected and ignoreSameSelection set, the call stays silent.
        int oldIndex = index;
        for (int i = 0; i < radioBtns.Length; i++)
        {
            bool selected = (i == index) ? true : false;
            if (radioBtns[i].btn.selected && i != index)
            {
                oldIndex = i;
            }
            radioBtns[i].btn.selected = selected;

            // OnToggle also updates each child's selected field, so its Update does not copy the
            // old state back onto the button.
            radioBtns[i].OnToggle(radioBtns[i].btn, selected); 
        }

        if (!silently && onRadioToggle != null)
        {
            if (oldIndex != index || !ignoreSameSelection) //ignore clicking the same btn
            {
                onRadioToggle(this, index);
            }
        }

    }


    public int GetCurrentRadioBtnIndex()
    {
        // Returns a 1-based position, or 1 when no button is selected.
        for ( int i = 0; i < radioBtns.Length; i++ )
            if ( radioBtns[ i ].btn.selected )
                return i + 1; // we start from index 1
        return 1;
    }

    void OnToggleRadioButton(UIToggleButton sender, bool selected)
    {
        for (int i = 0; i < radioBtns.Length; i++)
        {
            if (radioBtns[i].btn == sender)
            {
                ChangeCurrentRadioBtn(i, false);
            }
        }
    }

    protected void OnDestroy()
    {
        onRadioToggle = null;

        radioBtns = null;
        m_ToggleSFX = null;
    }
}
