/*
 * Extension methods that set an Image's color alpha and do nothing when the Image is null.
 */
using UnityEngine;
using UnityEngine.UI;
public static class UnityMethodExtensions
{
    public static void SetAlpha(this Image p_image, float p_alpha)
    {
        if (p_image != null)
        {
            Color color = p_image.color;
            color.a = p_alpha;
            p_image.color = color;
        }
    }

    public static void SetColorAndAlpha(this Image p_image, Color p_color, float p_alpha)
    {
        if (p_image != null)
        {
            // SetColorAndAlpha replaces the RGB with p_color and overrides p_color's own alpha,
            // while SetAlpha keeps the existing RGB.
            Color color = p_color;
            color.a = p_alpha;
            p_image.color = color;
        }
    }

}
