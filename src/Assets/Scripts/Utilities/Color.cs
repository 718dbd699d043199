/*
 * Converts between RGB and HSV with every component in 0..1, and blends two colours in HSV space.
 * ToHSV and ColorHSV.ToRGB follow the usual hexcone model in opposite directions. HSVLerp converts
 * both ends to HSV, interpolates each channel, and converts back, taking hue the short way round
 * the circle.
 */
using UnityEngine;

public static class ColorExtensions
{
	public static ColorHSV ToHSV ( this Color c )
	{
		ColorHSV hsv = new ColorHSV();
		hsv.a = c.a;
       	float r = c.r;
        float g = c.g;
        float b = c.b;
       
        float min = Mathf.Min(r, Mathf.Min(g, b));
        float max = Mathf.Max(r, Mathf.Max(g, b));
        float delta = max - min;
        hsv.v = max;
       
       	// max == min means there is no hue, so h and s are both 0 and v carries the grey level.
       	if (delta == 0)
        {
            // grey
            hsv.h = 0;
            hsv.s = 0;
        }
        else
        {
	        // not grey
	        hsv.s = delta / max;
	   
	        float deltaR = ( ( ( max - r ) / 6f ) + ( delta / 2f ) ) / delta;
	        float deltaG = ( ( ( max - g ) / 6f ) + ( delta / 2f ) ) / delta;
	        float deltaB = ( ( ( max - b ) / 6f ) + ( delta / 2f ) ) / delta;
	       	// Pure red (1,0,0) gives deltaR 0.5 and deltaG = deltaB = 2/3, so h = 0. Pure green
	       	// gives 1/3 + 2/3 - 2/3 = 1/3.
	       	if (r == max) {
				hsv.h = deltaB - deltaG;
			}
	        else if (g == max) {
				hsv.h = ( 1f / 3f ) + deltaR - deltaB;
	        }
	        else if (b == max) {
				hsv.h = ( 2f / 3f ) + deltaG - deltaR;
	        }
	        if (hsv.h < 0)
	            hsv.h += 1;
	        if (hsv.h > 1)
	            hsv.h -= 1;
        }
       
        return hsv;
	}
	
	public static Color HSVLerp(this Color c1, float t, Color c2) {
		ColorHSV hsv1 = c1.ToHSV();
		ColorHSV hsv2 = c2.ToHSV();
		ColorHSV hsv = new ColorHSV();

		// dh is folded into -0.5..0.5. Going from h 0.1 to 0.9, dh 0.8 becomes -0.2, so t 0.5
		// gives 0.0 rather than 0.5.
		float dh = hsv2.h - hsv1.h;
		if (dh < 0)
		{
			dh += 1;
		}
		if (dh > 0.5f)
		{
		   dh = -(1-dh);
		}
		float ds = hsv2.s - hsv1.s;
		float dv = hsv2.v - hsv1.v;
		float da = hsv2.a - hsv1.a;
		
		hsv.h = hsv1.h + dh * t;
		hsv.s = hsv1.s + ds * t;
		hsv.v = hsv1.v + dv * t;
		hsv.a = hsv1.a + da * t;
		
		if (hsv.h < 0)
		{
		   hsv.h += 1;
		}
		if (hsv.h > 1)
		{
		   hsv.h -= 1;
		}
		
		return hsv.ToRGB();
	}	
}

public class ColorHSV
{
	public float h = 1.0f;
	public float s = 1.0f;
	public float v = 1.0f;
	public float a = 1.0f;
	
	public ColorHSV () {}

	public ColorHSV (float _h, float _s, float _v, float _a = 1.0f)
	{
		h = _h;
		s = _s;
		v = _v;
		a = _a;
	}
	
	/// <summary>
	/// delta is in degrees. C# % keeps the sign, so h 0.1 shifted by -72 gives -0.1, which is then
	/// wrapped to 0.9.
	/// </summary>
	public void ShiftHue (float delta) {
		h += delta / 360f;
		h = h % 1f;
		if (h < 0)
			h += 1;
	}

	public Color ToRGB ()
	{
	    Color c;
	    c = new Color ();
	    c.a = a;

	    if (s == 0)
	    {
	        c.r = v;
	        c.g = v;
	        c.b = v;
	    }

	    else
	    {
	        float varH = h * 6;

	        // An h of exactly 1 wraps to the first sector instead of reaching a seventh.
	        if (varH == 6)
	            varH = 0;

	        int varI = (int)varH;
	       
	        float minValue = v * (1 - s);
	        float fallingValue = v * (1 - s * (varH - varI));
	        float risingValue = v * (1 - s * (1 - (varH - varI)));

			// varI picks one of six sectors, and varH - varI is the position within that sector.
			// For example, h 0.5, s 1, v 1 gives sector 3 with fraction 0, so the result is (0, 1,
			// 1).
			if (varI == 0) {
				c.r = v; c.g = risingValue; c.b = minValue;
	       } else if (varI == 1) {
				c.r = fallingValue; c.g = v; c.b = minValue;
	       } else if (varI == 2) {
				c.r = minValue; c.g = v; c.b = risingValue;
	       } else if (varI == 3) {
				c.r = minValue; c.g = fallingValue; c.b = v;
	       } else if (varI == 4) {
				c.r = risingValue; c.g = minValue; c.b = v;
	       } else {
				c.r = v; c.g = minValue; c.b = fallingValue;
	       }

	    }

	    return c;
	}
}
