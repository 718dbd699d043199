/*
 * Renders a string with a UIText font bound to this game object, translating bracketed keys
 * through StringManager before display. Create builds the font and text instance once. After that,
 * Update watches the transform position and rescales the text by its depth from the 3D UI camera
 * when the object moves; it redoes wrapping, text and anchor only if the scale changed. An
 * optional shadow UITextGO receives the same text and visibility each frame. Subclasses swap the
 * text instance by overriding SetTextInstance and uitextI.
 */
using UnityEngine;

public class UITextGO : MonoBehaviour, IUI
{
    private bool _IsCreated = false;

    public bool IsCreated
    {
        get { return _IsCreated; }
    }

    public bool LiveEditText;
    public UIText uitext;
    public virtual UITextInstance uitextI { get; set; }

    #region Dependencies
    public string fontID = "MenuMedium";

    public float textLineSpacing = 1.2f;
    public float textLineWrapWidth = 500.0f;   //applied to UItext, not UITextInstance

    public UITextLineWrapMode textWrapMode;
    public UITextAlignMode textAlignMode;
    public UITextVerticalAlignMode textVerticalAlignMode;

    public string text;
    public Color textColor = Color.white;
    public float textScale = 1.0f; //for perspective correction

    public UITextGO shadow;
    #endregion

    private Camera cam3d;
    private Vector3 m_Position = Vector3.zero;

	public virtual Color getColor()
	{
		return textColor;
	}

    public virtual void setColor(Color color)
    {
        this.textColor = color;
        uitextI.color = color;
    }

    protected void setFont(string fontID)
    {
        if (this.fontID != fontID)
        {
            PlatformHack();
        }
        
        this.fontID = fontID;
        //make temp id to avoid many instance of same font consolidated into one
        uitext = Utility.GetUIText(fontID, this.gameObject.layer, fontID + " " + this.gameObject.layer);

        // Wrap settings are applied to the UIText before the instance is created and laid out, so
        // resetText wraps with the current width.
        resetUIText();

        SetTextInstance(); //different for editboxgo
        uitextI.hidden = true;
        uitextI.ChangeClient(UIElementGO.GO2UIElementGO(gameObject));

        resetText();
    }

    protected void Start()
    {
        Create();
        Utility.transformZeroing(transform);
    }

    public virtual void Create()
    {
        if (UI.instance == null)
        {
            return;
        }

        PlatformHack();

        // Only the first Create builds the font; a later call leaves the existing UIText and
        // instance in place.
        if (uitext == null)
        {
            setFont(fontID);
        }

        _IsCreated = true;
    }

    private void PlatformHack()
    {
    }

    protected virtual void SetTextInstance() //different for editboxgo
    {
        uitextI = uitext.addTextInstance(string.Empty);
    }

	protected void Update()
	{
        if (IsCreated == false)
        {
            return;
        }

        var newPosition = transform.position;
        // Scale is recomputed only when the object has moved since the last frame.
        if (m_Position != newPosition)
        {
            m_Position = newPosition;
            float oldScale = textScale;

            CalculateScale();

            //Do not recalculate text if not necessary.
            if (textScale != oldScale)
            {
                resetUIText();
                resetText();
                resetAnchor();
            }
		}

        // The shadow copies the text field, which resetText has already replaced with its
        // translated form.
        if (shadow != null)
        {
            if (shadow.text != this.text)
            {
                shadow.text = this.text;
                shadow.resetText();
            }

            if (shadow.uitextI.hidden != uitextI.hidden)
            {
                shadow.uitextI.hidden = uitextI.hidden;
            }
        }


	}

    public void resetAnchor()
    {
        UIElementGO element = this.GetComponent<UIElementGO>();
        if (element != null && element.usingAnchor)
        {
            element.uiAnchor.resetAnchor();
        }
    }
    private static float k = 0;
    private static float oldFov = 0;
    private static Vector3 oldCamPosition = Vector3.zero; 
    /// <summary>
    /// NGUI doesn't calculate k every frame at Update(), 
    /// in order to conform with it, we just calculate k when camera fov changed or camera position changed
    /// </summary>
    private void ComputeK()
    {
        if (cam3d == null)
        {
            cam3d = UI.instance.UICamera3d;
        }

        // k turns camera depth into a scale: with a 60 degree field of view, sin 30 degrees is
        // 0.5, and a 1080 pixel tall view gives 540, so k is about 0.000926.
        if (cam3d.fov != oldFov || cam3d.transform.position != oldCamPosition)
        {
		    float sinFov = Mathf.Sin( Mathf.Deg2Rad * cam3d.fov / 2.0f );
			float heightInPixel = cam3d.pixelHeight / 2.0f;
			k = sinFov / heightInPixel;
        }
    }

    public void CalculateScale()
    {
		ComputeK();
		
		float zValue = 0.0f;
		
		// Depth comes from the stored position, or from the anchor position when the element is
		// anchored.
		Vector3 p1 = cam3d.WorldToScreenPoint(m_Position);
		
        UIElementGO element = this.GetComponent<UIElementGO>();
		if (element != null && element.usingAnchor)
		{
			p1 = cam3d.WorldToScreenPoint(element.uiAnchor.GetPosition());
		}
					
		zValue = p1.z * k;
		
        // A depth of 300 gives a zValue of about 0.28, which becomes textScale; anything under
        // 0.2, including points behind the camera, falls back to 1.
        if (zValue < 0.2f)
        {
            textScale = 1.0f;
        }
        else
        {
            textScale = zValue;
        }
    }

	protected virtual void OnDestroy() 
	{
		if (uitextI != null) 
		{ 
			uitextI.destroy(); 
		}
        uitext = null;
        uitextI = null;
	}

    public void resetUIText()
    {
        if (uitext == null)
        {
            return;
        }

        uitext.lineSpacing = textLineSpacing;
        uitext.wrapMode = textWrapMode;

        UIResizer resizer = this.GetComponent<UIResizer>();
        if (resizer != null)
        {
            // The wrap width is divided by textScale so the line fills the resizer width once
            // scaled: a width of 500 at scale 0.5 wraps at 1000.
            textLineWrapWidth = resizer.width / textScale;
        }
        uitext.lineWrapWidth = textLineWrapWidth;
    }

    public void resetText()
    {
        if (uitextI == null)
        {
            return;
        }

        Utility.TransformBackup transformBackup = Utility.StartUIToolkitTransformChange(transform);
        string untranslatedText = text;
        string translatedText = string.Empty;
        // Consumes text one character or one bracketed key at a time, so "level [5]" becomes
        // "level " followed by StringManager.Get("5"). A '[' with no ']' after it is copied as a
        // plain character.
        while (text != null && text.Length > 0)
        {
            if (text[0] == '[' && text.IndexOf(']') > 0) //find the key inside the string "level [5]"
            {
                //read out the key
                int indexClosingBracket = text.IndexOf(']');
                string key = text.Substring(1, indexClosingBracket - 1);
                //transform [5] to "1"
                string after = StringManager.Get(key);
                translatedText += after;
                //remove [5]
                text = text.Substring(indexClosingBracket + 1);
            }
            else
            {
                translatedText += text[0];
                text = text.Substring(1);
            }
        }

        // The translated string replaces text, so the bracketed keys are not kept and a second
        // call finds nothing left to translate.
        if (text != null)
        {
            text = translatedText;
        }
        if (uitextI == null || text == null)
        {
            return;
        }

        // Uses getColor so subclasses can supply the color that is drawn.
        uitextI.setText(textScale, textAlignMode, textVerticalAlignMode, text, getColor());

        uitextI.multiSprite.client.transform.parent = gameObject.transform;
        Utility.StopUIToolkitTransformChange(transform, transformBackup);
    }
}
