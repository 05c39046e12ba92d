using cyravik.Contract.Common;
using System;
using System.Drawing;

namespace cyravik.Admin.Helpers
{
	/// <summary>
	/// Helper class for Html color operations
	/// </summary>
	public static class ColorHelper
	{
		/// <summary>
		/// Multiplies a Html color by a factor
		/// </summary>
		/// <param name="htmlColor">Html color</param>
		/// <param name="factor">Factor</param>
		/// <returns>Resulting Html color</returns>
		/// <remarks>
		/// see https://stackoverflow.com/a/29824835
		/// </remarks>
		public static string MultiplyHtmlColor(string htmlColor, float factor)
		{
			return ColorTranslator.ToHtml(MultiplyColor(ColorTranslator.FromHtml(htmlColor), factor));
		}

		/// <summary>
		/// Multiplies a color by a factor
		/// </summary>
		/// <param name="color">Color to multiply with</param>
		/// <param name="factor">The multiplcation factor (0...1). Colors get closer to white when factor increases</param>
		/// <returns>Resulting color</returns>
		/// <remarks>
		/// see https://stackoverflow.com/a/29824835
		/// </remarks>
		public static Color MultiplyColor(Color color, float factor)
		{
			// Factor moves each channel toward 255: 0 keeps the colour and 1 gives white. For
			// example, R=100 with factor 0.5 gives 155*0.5+100 = 177.5, which becomes 177.
			float r = (0xff - color.R) * factor + color.R;
			float g = (0xff - color.G) * factor + color.G;
			float b = (0xff - color.B) * factor + color.B;
			// Clamping keeps factors outside 0..1 from reaching Color.FromArgb, which throws above
			// 255 or below 0. The cast truncates, and alpha is not carried over, so the result is
			// always opaque.
			return Color.FromArgb((int)Math.Max(Math.Min(r, 0xff), 0), (int)Math.Max(Math.Min(g, 0xff), 0), (int)Math.Max(Math.Min(b, 0xff), 0));
		}

		/// <summary>
		/// Lightens a Html color in HSL luminosity
		/// </summary>
		/// <param name="htmlColor">Html color</param>
		/// <param name="factor">Factor</param>
		/// <returns>Resulting Html color</returns>
		/// <remarks>
		/// see https://stackoverflow.com/a/24348933
		/// </remarks>
		public static string LightenHtmlColor(string htmlColor, float factor)
		{
			return ColorTranslator.ToHtml(LightenColor(ColorTranslator.FromHtml(htmlColor), factor));
		}

		/// <summary>
		/// Lightens a <see cref="Color"/> in HSL luminosity
		/// </summary>
		/// <param name="color">Color</param>
		/// <param name="factor">Factor</param>
		/// <returns>Resulting <see cref="Color"/></returns>
		/// <remarks>
		/// see https://stackoverflow.com/a/24348933
		/// </remarks>
		public static Color LightenColor(Color color, float factor)
		{
			var hsv = new HSLColor(color);
			// Factor is scaled by 100, so 0.1 adds 10 to Luminosity. With Luminosity 85 and factor
			// 0.1 the result is 90, not 95. A negative factor darkens and has no lower bound here.
			hsv.Luminosity = Math.Min(hsv.Luminosity + (factor * 100), 90); //max. color lightness is 90%!
			return (Color)hsv;
		}
	}
}
