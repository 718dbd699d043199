using UnityEngine;

/// Represents a cross hair image
public class CrossHair
{
    /// <summary>
    /// These are the last position from PositionCrossHair, in centre-relative units that are halved
    /// on HD. IsPointWithin tests against them.
    /// </summary>
    private int x;
    private int y;

    private UITexture m_CrossHair;
    private bool m_Visible = false;

    private Vector3 m_Location = Vector3.zero;
    private Color m_Color = Color.white;

    private float m_TransitionStartTime = -1.0f;
    private const float FADE_TIME = 0.1f;
    private const float BOUNCE_TIME = 0.5f;
    private const float PULSE_CYCLE = 2.0f;

    // Constructor
    public CrossHair(GameBase game) 
    {
        // The cross hair starts at the screen centre, 30 units in front of the main camera.
        m_Location = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 30.0f));
        m_Color = Color.white;

        CreatePieces();
        
        // Set the default screen position and visibility
        PositionCrossHair();
        // The flag is already false here, so this call does nothing. The texture keeps the alpha
        // of 0 that CreatePieces gave it.
        SetVisible(false);
    }
    
    // Position methods

    // Get the position of the object
    // Return value: A vector containing the position of the object
    public Vector3 GetPosition()
    {
        return m_Location;
    }

    // Set the position of the object
    // pos: A vector containing the new position of the object
    public void SetPosition(Vector3 pos)
    {
        m_Location = pos;

        PositionCrossHair();
    }

    // Update method
    public void Update() 
    {
        if (m_Visible)
        {
            // While shown, the cross hair fades in over 0.1 s and does an elastic bounce over 0.5
            // s. After that it pulses with a 2 s period.
            float deltaTime = Time.time - m_TransitionStartTime;
            if (deltaTime < FADE_TIME)
                SetFade(deltaTime / FADE_TIME);
            else
                SetFade(1.0f);

            // First do a bounce
            if (deltaTime < BOUNCE_TIME)
            {
                float bounceTime = deltaTime / BOUNCE_TIME;
                SetScale(Tweens.rpElasticEaseOut(bounceTime));
            }
            else
            {
                // Now for a sinusoidal pulse
                float pulseTime = deltaTime - BOUNCE_TIME;
                
                // Cap off the pulse at certain length
                pulseTime = pulseTime % PULSE_CYCLE;

                // FADE_TIME also serves as the pulse amplitude, so the scale swings between 0.9
                // and 1.1.
                SetScale(Mathf.Sin((pulseTime / PULSE_CYCLE)* Mathf.PI * 2) * FADE_TIME + 1.0f);
            }
                
        }
        else
        {
            // Hiding fades and shrinks the cross hair to zero together over 0.1 s.
            float deltaTime = Time.time - m_TransitionStartTime;
            if (deltaTime < FADE_TIME)
            {
                SetFade(1.0f - deltaTime / FADE_TIME);
                SetScale(1.0f - deltaTime / FADE_TIME);
            }
            else
            {
                SetFade(0.0f);
                SetScale(0.0f);
            }
        }

            
    }

    // Visibility methods

    // Whether the object is visible or not
    // enable: if True, the object is visible. Otherwise, the object is hidden
    public void SetVisible(bool enable)
    {
        if (m_Visible != enable)
        {
            // It is re-centred only on a change to visible, so every show starts from the screen
            // centre.
            if (!m_Visible)
            {
                m_Location = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 30.0f));
                PositionCrossHair();
            }
            m_Visible = enable;
            // Each visibility change restarts the fade, bounce and pulse clock.
            m_TransitionStartTime = Time.time;

            // Get immediate feedback, for scale.
            Update();
        }
    }

    // Find out if the cross hair is visible
    // Returns: TRUE if it is visible, FALSE if not
    public bool IsVisible()
    {
        return m_Visible;
    }

    // Clear method
    public void Clear()
    {
        // After Clear, SetFade and SetScale do nothing.
        if (m_CrossHair != null)
            m_CrossHair.destroy();
        m_CrossHair = null;
    }

    // Sets the fade of the cross hair
    public void SetFade(float fade)
    {
        Color crossHairColor = new Color(m_Color.r, m_Color.g, m_Color.b, m_Color.a * fade);

        if (m_CrossHair != null)
        {
            m_CrossHair.color = crossHairColor;
        }
    }

    // Sets the scale of the cross hair sprites
    public void SetScale(float scale)
    {
        if (m_CrossHair != null)
        {
            m_CrossHair.localScale = new Vector3(scale, scale, 1.0f);
            m_CrossHair.updateTransform();
        }
    }
    
    private void SetVisible()
    {
        m_Visible = true;
    }

    private void CreatePieces() 
    {
        m_CrossHair = UITexture.create(UI.instance.getToolkit("cross_hair.png", UI.DefaultLayer), "cross_hair.png", 0, 0, 0);
        m_CrossHair.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }

    // Gets the screen location for the cross hair
    // x: A reference variable to store the value of X in
    // y: A reference variable to store the value of Y in
    private void GetScreenLocation(out int x, out int y)
    {
        Vector3 v3Value = Camera.main.WorldToViewportPoint(m_Location);
        // Viewport y runs upward. Flipping it matches the flip IsPointWithin applies to touch
        // positions.
        v3Value.y = 1.0f - v3Value.y;

        // Clamping to 5%–95% keeps the cross hair on screen. For a width of 1024, x 0.5 gives 0,
        // and x 1.2 clamps to 0.95, giving 972 - 512 = 460.
        float tweakedX = Mathf.Clamp(v3Value.x, 0.05f, 0.95f);
        float tweakedY = Mathf.Clamp(v3Value.y, 0.05f, 0.95f);

        x = (int)(tweakedX * Screen.width) - (Screen.width / 2);
        y = (int)(tweakedY * Screen.height) - (Screen.height / 2);

        if (UI.instance.isHD)
        {
            x = x / 2;
            y = y / 2;
        }
    }

    // Determine if there is a click within the cross hair or close around it.
    public bool IsPointWithin(Vector2 screenPos)
    {
        // First, calculate the cross hair's bounds to determine if the touch position is within the bounds.
        screenPos.y = Screen.height - screenPos.y;

        // Touch positions are converted the same way as the cross hair position: relative to the
        // centre, y flipped, and halved on HD.
        int screenX = (int)screenPos.x - (Screen.width / 2);
        int screenY = (int)screenPos.y - (Screen.height / 2);

        if (UI.instance.isHD)
        {
            screenX = screenX / 2;
            screenY = screenY / 2;
        }

        // Based on the size of the screen, calculate the tap area of the cross hair.
        int extendedPixels = Screen.height / 15;
        if (screenX < x - extendedPixels ||
            screenX > x + extendedPixels)
            return false;

        if (screenY < y - extendedPixels ||
            screenY > y + extendedPixels)
            return false;

        return true;
    }

    // Moves the cross hair to its screen location
    private void PositionCrossHair()
    {
        int x, y;

        GetScreenLocation(out x, out y);
        this.x = x;
        this.y = y;
        // pixelsFromCenter takes y before x.
        m_CrossHair.pixelsFromCenter(y, x);
    }

    public void Show()
    {
        SetVisible(true);
    }

    public void Hide()
    {
        SetVisible(false);
    }
}
