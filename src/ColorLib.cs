/*
 * Changes a UI widget's color but keeps its alpha, or its alpha but keeps its color, by editing
 * and reassigning a copied Color.
 */
using UnityEngine;

public class ColorLib
{
    public const float cColor256Scale = 1.0f / 255.0f;

    public static void SetWidgetColor(UIWidget pWidget, Color pColor)
    {
        Color lColor = pColor;
        lColor.a = pWidget.alpha;
        pWidget.color = lColor;
    }

    public static void SetWidgetAlpha(UIWidget pWidget, float pAlpha)
    {
        Color lColor = pWidget.color;
        lColor.a = pAlpha;
        pWidget.color = lColor;
    }
}
