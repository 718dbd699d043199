using UnityEngine;				// BalconyShot
using System.Collections;		// BalconyShot-Phone

/*!
    \brief A helper class for making UI popups
    
    This is a simple helper class for BalconyShot to create popups that must not overlap 
    each other.  It fades them in and out synchronized with the 3D scene which makes them
    less jarring to the user.\n
    
    \b Requires:  uses the image \c longSplat.png

    Usage:
    \code

    // Score value popup
    BSPopUp m_ShotPopUp = new BSPopUp(Game, (int) (hitComp.m_Points), (int) (hitComp.m_Time), "", hit.point, Color.white, Color.yellow);

    // Multiplier popup
    m_MultiPopUp = new BSPopUp(Game, mult, MultiColor(mult), Color.white);

    // timer over easy lettering popup
    BSPopUp m_NoTime = new BSPopUp(this, -1, -1, StringExtensions.Translate("NoTime"),
                        AngryNetObj.transform.position, 
                        Color.white, Color.red);
    \endcode
*/
public class BSPopUp
{
    // pass-in values
    private int m_Points;
    private int m_Time;
    private string m_Comment;

    // UI text instances
    private UITextInstance m_NumberText;
    private UITextInstance m_SuffixText;
    private UITextInstance m_CommentText;

    // splat
    private UITexture m_Splat;

    // special UIText system.. storage for the fonts
    private UIText m_MediumFont;
    private UIText m_LargeFont;

    // private data
    protected bool m_Visible;
    protected float FADE_IN_TIME = 0.1f;
    protected float FADE_OUT_TIME = 0.1f;
    protected float LIFE_TIME = 0.85f;

    protected Vector3 m_Location = Vector3.zero;
    private Color m_Color = Color.white;
    private Color m_Color2 = Color.white;
    protected float m_ShowTime = -1f;
    private bool m_Immortal;

    // The following is used for pop-ups that are not tied to a specific point in the gameworld,
    // but instead have a fixed screen location, given as fractions of the screen size.
    private bool m_SpecialPositioning;
    private Vector2 m_SpecialPosition = Vector2.zero;

    // Clamps pop-ups tied to the gameworld so they stay on screen
    protected bool m_bClampNonSpecialPositioningPopups;

    /*!
        \brief Normal pop-up for things like points, bonus, and no time.
    
        This pop-up is tied to a specific gameworld location.
    
        \param game The current GameBase we're making a pop-up to.  This is an artifact of making it at first
              be only for BalconyShot, but later generalized
        \param points The points to display at the beginning of this pop-up.  Will say "+<points>"
               followed by the points suffix, which is localized
        \param time The time to display at the beginning of the pop up.  Will say "+<time> Seconds".  If
               specified, will override comment
               If you don't want a time, just pass in 0 or negative.
        \param comment A comment to display on the second line.  If no
               comment is to be shown, make this null
        \param position The gameworld location the pop-up is shown at.
        \param textColor The color of the text of the pop-up
        \param bkgndColor The color of the underlying sprite
    */
    public BSPopUp(GameBase game, int points, int time, string comment, Vector3 position,
                    Color textColor, Color bkgndColor)
    {
        m_Points = points;
        m_Time = time;
        // Null stays null, which later means no comment line.
        m_Comment = (comment == null ? null : StringExtensions.Translate(comment));
        m_Location = position;
        m_Color = bkgndColor;
        m_Color2 = textColor;

        m_MediumFont = game.AsText("BSFontSmall");
        m_LargeFont = game.AsText("BSFontLarge");

        // HACK FOR PHONES - Clamp normal priority pop-ups to not go off the top of the screen or to the far right
        // (where there is no screenSafeArea padding so they can otherwise be off screen)
        if (game is BalconyShot)
        {
            m_bClampNonSpecialPositioningPopups = true;
        }
        else
        {
            m_bClampNonSpecialPositioningPopups = false;
            // Outside BalconyShot, pop-ups are not clamped and live 1.2 seconds instead of 0.85.
            LIFE_TIME = 1.2f;
        }

        Show();
    }

    /*!
        \brief Special version for streak pop-ups
    
        This has pop-up properties specifically for the streak pop-up, which is not tied to
        the gameworld but shown at a fixed screen location.
    
        \param game The current GameBase we're making the pop-up in.
        \param points How many points the pop-up is for.  Used for the "+<points>"
        \param streak This is how many in a row the streak that's associated with this is.
        \param textColor The color of the text of the pop-up.
        \param bkgndColor The color of the underlying sprite.
    */
    public BSPopUp(GameBase game, int points, int streak, Color textColor, Color bkgndColor)
    {
        m_Points = points;
        m_Comment = string.Format(StringExtensions.Translate("StreakX"), streak);
        m_Color = bkgndColor;
        m_Color2 = textColor;
        m_SpecialPositioning = true;

        // Fractions of the screen size, converted to offsets from the centre in GetScreenLocation.
        m_SpecialPosition = new Vector2( 0.84f, 0.90f );

        m_MediumFont = game.AsText("BSFontSmall");
        m_LargeFont = game.AsText("BSFontLarge");

        Show();
    }

    /*!
        \brief Special version for multiplier pop-ups
    
        This pop-up won't fade out or ever be
        deleted, unless something calls hide on it externally.
    
        \param game The current GameBase we're making the pop-up in.
        \param multiplier The multiplier currently being shown
        \param textColor The color of the text of the pop-up.
        \param bkgndColor The color of the underlying sprite.
    */
    public BSPopUp(GameBase game, int multiplier, Color textColor, Color bkgndColor)
    {
        // m_Points stays 0, so this pop-up never creates the number and suffix texts.
        m_Comment = string.Format(StringExtensions.Translate("MultiX"), multiplier);
        m_Color = bkgndColor;
        m_Color2 = textColor;
        // Update never hides an immortal pop-up; only Hide removes it.
        m_Immortal = true;
        m_SpecialPositioning = true;
        m_SpecialPosition = new Vector2(0.31f, 0.05f);

        m_MediumFont = game.AsText("BSFontSmall");
        m_LargeFont = game.AsText("BSFontSmall");
        Show();
    }

    /*!
        \brief Combines two points and times into one
    
        Combines the points and times, and resets the pop-up with this value.
        Use this instead of two popups overlapping each other.
    */
    public void Absorb(BSPopUp other)
    {
		// Past half the lifetime (0.425 s at the default 0.85), the old totals are dropped rather
		// than added to.
		if( Time.time - m_ShowTime > LIFE_TIME/2f)
		{
			m_Points = 0;
			m_Time = 0;
			m_Comment = null;
		}
        m_Points += other.m_Points;
        m_Time += other.m_Time;
        if (other.m_Comment != null) { m_Comment = other.m_Comment; }
        m_Color = other.m_Color;
        m_Color2 = other.m_Color2;
        // Show rebuilds the pieces and restarts the lifetime, but the other pop-up is left
        // untouched.
        Show();
    }

    /*!
        \brief Updates the opacity of the pop-up if it is visible
    
        Based on how long has passed and the current time, this function figures out a nice amount
        of transparency to blend the colors with to ease it in and out to make a nice effect rather 
        than just occur on the next frame.
    */
    public virtual void Update()
    {
        // With the defaults, opacity rises over 0–0.1 s, stays full until 0.75 s, falls to 0 at
        // 0.85 s, and the pop-up is then hidden.
        if (m_Visible)
        {
            // if this pop up is immortal, don't hide it, but update graceful fade ins
            if (m_Immortal)
            {
                float elapsed = Time.time - m_ShowTime;
                if (elapsed < FADE_IN_TIME)
                {
                    SetFade(elapsed / FADE_IN_TIME);
                }
                else
                { // if it is immortal and fully opaque, it is good to go
                    SetFade(1f);
                }
            }
            else
            {
                float elapsed = Time.time - m_ShowTime;
                if (elapsed > LIFE_TIME)
                {
                    Hide();
                }
                else if (elapsed < FADE_IN_TIME)
                {
                    SetFade(elapsed / FADE_IN_TIME);
                }
                else if (elapsed > LIFE_TIME - FADE_OUT_TIME)
                {
                    // Goes from 1 down to 0 across the last FADE_OUT_TIME.
                    SetFade((LIFE_TIME - elapsed) / FADE_OUT_TIME);
                }
                else
                {
                    SetFade(1f);
                }
            }
        }
        else
        {
            // After Hide the pieces are null, so this only touches whatever still exists.
            SetFade(0f);
        }
    }

    /** \brief Set this pop-up to visible.  Don't call this if creating/showing */
    public void SetVisible(bool enable)
    {
        m_Visible = enable;
        // Update is called here so the new opacity applies immediately, not on the next frame.
        Update();
    }

    /*!
        \brief Is this pop-up overlapping the other pop-up?
    
        Returns whether or not the sprite used for the bkgnd of this pop-up overlaps
        the sprite of the other pop up.  Not exact.<br>
        Why?<br>
        If this pop-up is adjusted to a new location after the splats are made, obviously
        we'd have to keep a command tied to the gameworld position and update it here, thus making
        us need to store possibly hundreds of popups waiting to be processed.
    */
    public bool Overlaps(BSPopUp other)
    {
        // Returns false when this pop-up has no splat, for example after Hide.
        if (m_Splat == null) { return false; }

        if (m_Splat.Overlaps(other.m_Splat))
        {
            return true;
        }
        return false;
    }

    /*! \brief Is this pop-up currently showing? */
    public bool IsVisible()
    {
        return m_Visible;
    }

	/*! \brief Clears and destroys stuff.  It was basically this, or start turning off ObjectTweaks (NamedClassTweaks) 
      * Needless to say, that sounds a bit more time-consuming. */
    public void Clear()
    {
        if (m_NumberText != null) { m_NumberText.destroy(); }
        if (m_SuffixText != null) { m_SuffixText.destroy(); }
        if (m_CommentText != null) { m_CommentText.destroy(); }
        if (m_Splat != null) { m_Splat.destroy(); }
        m_NumberText = null;
        m_SuffixText = null;
        m_CommentText = null;
        m_Splat = null;
    }

    /** \brief Sets the opacity of the text and sprite, respectively */
    public void SetFade(float fade)
    {
        // Alpha is scaled rather than replaced, so partly transparent colors stay proportionally
        // faint.
        Color bkgndfade = new Color(m_Color.r, m_Color.g, m_Color.b, m_Color.a * fade);
        Color textfade = new Color(m_Color2.r, m_Color2.g, m_Color2.b, m_Color2.a * fade);

        if (m_NumberText != null) { m_NumberText.color = textfade; }
        if (m_SuffixText != null) { m_SuffixText.color = textfade; }
        if (m_CommentText != null) { m_CommentText.color = textfade; }
        if (m_Splat != null) { m_Splat.color = bkgndfade; }
    }

    /*! \brief Private function used to determine when to start, which changes how it fades in */
    private void SetStartingTime()
    {
        float elapsed = 0f;

        // Backdates m_ShowTime so that re-showing a visible pop-up continues from its current
        // opacity instead of flashing back to zero.
        if (m_Visible)
        {
            elapsed = Time.time - m_ShowTime;
            if (elapsed < FADE_IN_TIME)
            {
                elapsed = elapsed;
            }
            else if (elapsed > LIFE_TIME - FADE_IN_TIME)
            {
                // Mirrors the fade-out into the fade-in. With the defaults, elapsed 0.8 becomes
                // 0.05, so opacity stays at 0.5.
                elapsed = LIFE_TIME - elapsed;
            }
            else
            {
                // In the fully opaque phase, the pop-up restarts already fully faded in.
                elapsed = FADE_IN_TIME;
            }
        }
        m_ShowTime = Time.time - elapsed;
    }

    /*! \brief Private function, makes the popup visible */
    private void SetVisible()
    {
        m_Visible = true;
    }

    /*! \brief Private function, returns "+<points/time>" */
    private string GetPlusString()
    {
        string result = StringExtensions.Translate("PlusX");
        result = string.Format(result, m_Points);
        return result;
    }

    /*! \brief Private function, returns "Points" localized */
    private string GetSuffixString()
    {
        return StringExtensions.Translate("_Points");
    }

    /*! \brief Private function, returns comment text or "+<time> Seconds" localized */
    private string GetCommentString()
    {
        string result = null;
        // A positive time takes priority over the comment.
        if (m_Time > 0)
        {
            result = StringExtensions.Translate("BS_XSeconds");
            result = string.Format(result, m_Time);
        }
        else if (m_Comment != null)
        {
            result = m_Comment;
        }
        return result;
    }

    /*! 
        \brief private function, creates UI objects with m_Color as the bkgnd sprite's color, and
               m_Color2 as the color of the texts used.
    */
    private void CreatePieces()
    {
        // sprites
        m_Splat = UITexture.create(UI.instance.getToolkit("longSplat.png", UI.DefaultLayer), "longSplat.png", 0, 0, 0);

        // numbers
        if (m_Points > 0)
        {
            m_NumberText = m_LargeFont.addTextInstance(GetPlusString(), 0, 0);
            m_SuffixText = m_MediumFont.addTextInstance(GetSuffixString(), 0, 0);
        }

        // comment
        string comment = GetCommentString();
        if (comment != null)
        {
            m_CommentText = m_MediumFont.addTextInstance(comment, 0, 0);
        }
    }

    /*! \brief Returns the center location to center the popup at */
    public virtual void  GetScreenLocation(out int x, out int y)
    {
        if (m_SpecialPositioning)
        {
            // Offsets are from the screen centre. For example, (0.84, 0.90) on 1024×768 gives x =
            // 860 − 512 = 348 and y = 691 − 384 = 307.
            x = (int)(m_SpecialPosition.x * Screen.width) - Screen.width / 2;
            y = (int)(m_SpecialPosition.y * Screen.height) - Screen.height / 2;
        }
        else
        {
			// Clamped on the top and left to keep pop-ups from being offscreen
            Vector3 pos = Camera.main.WorldToViewportPoint(m_Location);
            // Viewport y is 0 at the bottom. After flipping, 0 is the top, so the 0.1 bound keeps
            // clamped pop-ups below the top edge.
            pos.y = 1f - pos.y;
			
			// When clamped, x stays between 20% and 80% of the width, and y stays between 10% and
			// 80% of the height.
			float xPos = (m_bClampNonSpecialPositioningPopups) ? Mathf.Clamp(pos.x, 0.2f, 0.8f) : pos.x;
			float yPos = (m_bClampNonSpecialPositioningPopups) ? Mathf.Clamp(pos.y, 0.1f, 0.8f) : pos.y;
			
			x = (int)(xPos*Screen.width) - Screen.width / 2;
			y = (int)(yPos*Screen.height)     - Screen.height / 2;
        }

        // must get the non-HD version in case we're on iPad
        if (UI.instance.isHD)
        {
            // Integer division halves the offset, so odd values lose their remainder.
            x /= 2;
            y /= 2;
        }
    }

    /*! 
        \brief Returns width values of the texts used
    
        Why is this here?  Because bkgnd is centered at screen location
    */
    private void GetPointWidths(out int numberWidth, out int suffixWidth)
    {
        // Each width is padded by a quarter of the large font's line height. Both texts must
        // exist, which callers check.
        numberWidth = (int)m_NumberText.width + (int)(m_LargeFont.lineHeight * 0.25f);
        suffixWidth = (int)m_SuffixText.width + (int)(m_LargeFont.lineHeight * 0.25f);
        if (UI.instance.isHD)
        {
            numberWidth /= 2;
            suffixWidth /= 2;
        }
    }

    /*! \brief Returns the height of the lines of text in UI units based on the isHD parameter */
    private int GetLineHeight()
    {
        // Lines are spaced at 75% of the large font's line height.
        int lineHeight = (int)(m_LargeFont.lineHeight * 0.75f);
        if (UI.instance.isHD)
        {
            lineHeight /= 2;
        }
        return lineHeight;
    }

    /*! 
        \brief Returns the scale the splat should be scaled at
    
        \return x = 1.5f, y = 2f if both texts are shown, else x = 1.5f, y = 1.2f
    */
    private Vector3 GetSplatScale()
    {
        if (m_CommentText != null && m_NumberText != null)
        {
            return new Vector3(1.5f, 2.0f, 1f);
        }
        else
        {
            return new Vector3(1.5f, 1.2f, 1f);
        }
    }

    /*! \brief Positions splat for when both texts are being shown */
    private void PositionLargeSplat()
    {
        int xLoc, yLoc;
        GetScreenLocation(out xLoc, out yLoc);
        int lineHeight = GetLineHeight();

        m_Splat.scale = GetSplatScale();
        // Shifted up by an eighth of a line to sit behind both lines.
        m_Splat.pixelsFromCenter(yLoc - lineHeight / 8, xLoc);
    }

    /*! \brief Positions splat for when one texts is being shown */
    private void PositionSmallSplat()
    {
        if (m_Splat != null)
        {
            int xLoc, yLoc;
            GetScreenLocation(out xLoc, out yLoc);

            m_Splat.scale = GetSplatScale();
            m_Splat.pixelsFromCenter(yLoc, xLoc);
        }
    }

    /*! 
        \brief Positions the points text
    
        \param offset is vertically offset from the center
    */
    private void PositionPoints(int offset)
    {
        if (m_NumberText != null && m_SuffixText != null)
        {
            int XLoc, YLoc;
            this.GetScreenLocation(out XLoc, out YLoc);

            int numWidth, sufWidth;
            GetPointWidths(out numWidth, out sufWidth);

            // Centres the number and suffix pair as a whole. For widths 40 and 60, halfLine is
            // -10, so the number spans X-50..X-10 and the suffix spans X-10..X+50.
            int halfLine = (numWidth - sufWidth) / 2;

            m_NumberText.pixelsFromCenter(YLoc + offset, XLoc - numWidth / 2 + halfLine);
            m_SuffixText.pixelsFromCenter(YLoc + offset, XLoc + sufWidth / 2 + halfLine);
        }
    }

    /*! 
        \brief Positions the comment text
    
        \param offset is vertically offset from the center
    */
    private void PositionComment(int offset)
    {
        if (m_CommentText != null)
        {
            int XLoc, YLoc;
            this.GetScreenLocation(out XLoc, out YLoc);

            m_CommentText.pixelsFromCenter(YLoc + offset, XLoc);
        }
    }

    /*! \brief Helper method that positions objects when both texts are being shown. */
    private void PositionFull()
    {
        PositionLargeSplat();
        int lineHeight = this.GetLineHeight();
        // The points line sits half a line above centre and the comment half a line below.
        PositionPoints(-lineHeight / 2);
        PositionComment(lineHeight / 2);
    }

    /*! \brief Helper method that positions objects when only the points text is being shown. */
    private void PositionPointsOnly()
    {
        PositionSmallSplat();
        PositionPoints(0);
    }

    /*! \brief Helper method that positions objects when only the comment text is being shown. */
    private void PositionCommentOnly()
    {
        PositionSmallSplat();
        PositionComment(0);
    }

    /*! \brief Looks at the existing pointers to the texts and calls the above helpers apropriately */
    protected void PositionPieces()
    {
        if (m_CommentText != null && m_NumberText != null)
        {
            PositionFull();
        }
        else if (m_NumberText != null)
        {
            PositionPointsOnly();
        }
        else
        {
            // Also reached when neither text exists; then only the splat is placed.
            PositionCommentOnly();
        }
    }

    /*! \brief Makes this pop up visible, and sets time to use elapsed in the update function */
    public void Show()
    {
        // The old pieces are destroyed first so they don't leak. m_Visible is untouched so
        // SetStartingTime can still read it.
        Clear();
        SetStartingTime();
        // Must come after SetStartingTime, which needs the previous visibility.
        SetVisible();
        CreatePieces();
        // If this is the streak pop up, don't position here.  It will be positioned by the update function
        if (this is SSPopUp) { }
        else {
            PositionPieces();
            this.Update();
        }
    }

    /*! \brief Hides this pop-up and clears all Texts and splats */
    public virtual void Hide()
    {
        // Clear destroys the pieces; later Update calls then only set fade 0.
        this.Clear();
        m_Visible = false;
    }
}
