/*
 * Builds a UISlider from rail and knob textures at start, sizing it from a UIResizer if one is
 * present. It keeps the slider's value in two-way sync with the serialized sliderValue. Update
 * pushes sliderValue and continuous into the slider, while the onChange handler writes user
 * changes back and mirrors them into an optional progress bar. The touchable component's reflected
 * callback is attached to onChange once the slider has been handed to it.
 */
using System;
using UnityEngine;

public class UISliderGO : MonoBehaviour, IUI
{
    private bool _IsCreated = false;

    public bool IsCreated
    {
        get { return _IsCreated; }
    }


    public string railTexFilename;
    public string knobTexFilename;
    public UISlider slider;
    #region Dependencies

    public UISliderLayout orientation;
    public int pixelsExtruded;

    public bool continuous = true;

    public UIProgressBarGO progressBar;

    #endregion

    public int knobLayerIncr = 1; //knob layer incr like while for showing shield state in action portion of hud

    private UITouchableGO _Touchable;

    // support backing up slider value and show stored slider value at start
    public float sliderValue = 0;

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

    public GameObject SliderKnob = null;

    void Start()
    {
        Create();
        Utility.transformZeroing(transform);
    }

    public void Create()
    {
        if (UI.instance == null)
        {
            return;
        }

        String toolkitname = railTexFilename;
        UIToolkit toolkitrail = UI.instance.getToolkit(toolkitname, gameObject.layer);

        // The knob gets its own toolkit on a layer offset by knobLayerIncr, so with the default of
        // 1 it sits one layer above the rail.
        Int32 layer = gameObject.layer + knobLayerIncr;
        UIToolkit toolkitknob = UI.instance.getToolkit(knobTexFilename, layer);
        
        UIResizer resizer = GetComponent<UIResizer>();
        if (resizer != null)
        {
            slider = UISlider.create(toolkitrail, knobTexFilename, railTexFilename, 0, 0, orientation, resizer.width, resizer.height, pixelsExtruded, toolkitknob);
            resizer.TestStretching(toolkitrail.textureInfoForFilename(toolkitname), slider);
        }
        else
        {
            slider = UISlider.create(toolkitrail, knobTexFilename, railTexFilename, 0, 0, orientation, toolkitknob);
        }
        slider.ChangeClient(UIElementGO.GO2UIElementGO(this.gameObject));

        SliderKnob = slider.SliderKnob.client;
        SliderKnob.name = "SliderKnob";
        SliderKnob.transform.parent = this.transform;
        SliderKnob.layer = layer;
        slider.hidden = true;

        // Assigning touchable makes UITouchableGO build CallbackDelegate from its Callback string,
        // so this must happen before that delegate is added to onChange below.
        Touchable.touchable = slider;
        slider.normalTouchOffsets = new UIEdgeOffsets(30);
        slider.highlightedTouchOffsets = new UIEdgeOffsets(30);

        /***** events *******/
        slider.onChange += (UISlider.UISliderChanged)Touchable.CallbackDelegate;
        slider.onChange += OnSliderChanged;

        _IsCreated = true;
    }

    void Update()
    {
        if (IsCreated == false)
        {
            return;
        }

        UpdateParameters();
    }

    protected void UpdateParameters()
    {

        // sliderValue is the source of truth here: a value set in the inspector or by code is
        // applied on the next frame. OnSliderChanged feeds user drags back, so this comparison
        // then finds no difference.
        if (sliderValue != slider.value)
        {
            slider.value = sliderValue;
            if (progressBar != null)
            {
                progressBar.fillValue = sliderValue;
            }
        }
        if (continuous != slider.continuous)
        {
            slider.continuous = continuous;
        }
    }

    private void OnSliderChanged(UISlider sender, float sliderValue)
    {
        this.sliderValue = sliderValue;
        if (progressBar != null)
        {
            progressBar.fillValue = sliderValue;
        }
    }
    public void OnDestroy()
    {
        railTexFilename = knobTexFilename = null;
        progressBar = null;
        _Touchable = null;
        SliderKnob = null;
    }
}
