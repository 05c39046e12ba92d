/*
 * Shifts colors toward white, either per RGB channel or by raising HSL luminosity; the Html
 * variants parse an HTML color string, apply the Color method and format the result back.
 */
using System;
using System.Drawing;
using cyravik.Contract.Common;

namespace cyravik.Services.Helper
{
    public static class ColorHelper
    {
        public static string MultiplyHtmlColor(string htmlColor, float factor)
        {
            return ColorTranslator.ToHtml(MultiplyColor(ColorTranslator.FromHtml(htmlColor), factor));
        }

        public static Color MultiplyColor(Color color, float factor)
        {
            // Each channel moves the given fraction of its distance to 255, so R=100 with factor
            // 0.5 gives 177.5, truncated to 177 after clamping to 0..255.
            float r = ((255 - color.R) * factor) + color.R;
            float g = ((255 - color.G) * factor) + color.G;
            float b = ((255 - color.B) * factor) + color.B;
            // The three-argument FromArgb makes the result fully opaque, whatever the input alpha
            // was.
            return Color.FromArgb((int)Math.Max(Math.Min(r, 255), 0), (int)Math.Max(Math.Min(g, 255), 0), (int)Math.Max(Math.Min(b, 255), 0));
        }

        public static string LightenHtmlColor(string htmlColor, float factor)
        {
            return ColorTranslator.ToHtml(LightenColor(ColorTranslator.FromHtml(htmlColor), factor));
        }

        public static Color LightenColor(Color color, float factor)
        {
            HSLColor hslColor = new HSLColor(color);
            // A factor of 0.2 adds 20 to Luminosity, capped at 90.
            hslColor.Luminosity = Math.Min(hslColor.Luminosity + (factor * 100), 90);
            return hslColor;
        }
    }
}
