/*
 * Normalizes a color string by adding a leading '#' when it is missing, so "ff0000" becomes
 * "#ff0000". Null, empty and whitespace input comes back unchanged.
 */
using System;

namespace Brisalia.Commons.Utils
{
    public static class ColorUtils
    {
        public static string EnsureHexColorFormat(string color)
        {
            if (String.IsNullOrWhiteSpace(color))
            {
                return color;
            }

            if (!color.StartsWith("#"))
            {
                return "#" + color;
            }

            return color;
        }
    }
}
