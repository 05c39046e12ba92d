/*
 * Lightens a System.Drawing colour in HSL space. LightenColor reads hue, saturation and brightness
 * and raises the luminosity. FromHsl then rebuilds RGB, calling ToChannel once per channel with
 * the hue shifted by a third.
 */
using System;
using System.Drawing;

namespace cyravik.AdminClient.Helper
{
    public static class ColorHelper
    {
        /// <summary>
        /// Raises the colour's HSL luminosity by factor * 100 points (0.2 adds 20), capped at 90
        /// so the colour never turns white; hue and saturation stay.
        /// </summary>
        public static Color LightenColor(Color color, float factor)
        {
            double hue = color.GetHue();
            double saturation = color.GetSaturation();
            // For example, brightness 0.5 with factor 0.2 gives (50 + 20) / 100 = 0.7, while
            // brightness 0.8 gives 100, which is capped to 0.9.
            double luminosity = Math.Min(color.GetBrightness() * 100 + factor * 100, 90) / 100;
            return FromHsl(hue, saturation, luminosity);
        }

        private static Color FromHsl(double hue, double saturation, double luminosity)
        {
            // Zero saturation is a grey: the hue is ignored and all three channels take the
            // luminosity.
            if (saturation == 0)
            {
                int grey = (int)Math.Round(luminosity * 255);
                return Color.FromArgb(grey, grey, grey);
            }
            double q = luminosity < 0.5 ? luminosity * (1 + saturation) : luminosity + saturation - luminosity * saturation;
            double p = 2 * luminosity - q;
            double h = hue / 360;
            // The three-argument FromArgb makes the result fully opaque, whatever the input's
            // alpha.
            return Color.FromArgb(ToChannel(p, q, h + 1.0 / 3), ToChannel(p, q, h), ToChannel(p, q, h - 1.0 / 3));
        }

        private static int ToChannel(double p, double q, double t)
        {
            // Wraps the shifted hue back into 0..1 before picking the segment.
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            double value;
            if (t < 1.0 / 6) value = p + (q - p) * 6 * t;
            else if (t < 0.5) value = q;
            else if (t < 2.0 / 3) value = p + (q - p) * (2.0 / 3 - t) * 6;
            else value = p;
            // Clamping to 0..1 before scaling keeps the channel within 0..255.
            return (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
        }
    }
}
