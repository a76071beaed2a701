/*
 * Turns 0–255 integer channels into a Unity Color by scaling each by 1/255, and replaces a color's
 * alpha through a ref parameter.
 */
using UnityEngine;

public class ColorUtil
{
	public const float cColor256Scale = 1.0f / 255.0f;

	public static Color Color4ub( int pRed, int pGreen, int pBlue, int pAlpha )
	{
		// 128 gives about 0.502; inputs are not clamped.
		return new Color( pRed * cColor256Scale, pGreen * cColor256Scale, pBlue * cColor256Scale, pAlpha * cColor256Scale );
	}
	
	public static Color Color3ub( int pRed, int pGreen, int pBlue )
	{
		return new Color( pRed * cColor256Scale, pGreen * cColor256Scale, pBlue * cColor256Scale );
	}

	public static void SetAlpha( ref Color rColor, float pAlpha )
	{
		Color lModifiedColor = rColor;
		lModifiedColor.a = pAlpha;
		rColor = lModifiedColor;
	}
}
