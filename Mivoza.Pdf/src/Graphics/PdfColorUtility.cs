/*
 * Provides static helpers for converting between CMYK and RGB. One version works in bytes from 0
 * to 255 and one works in doubles from 0 to 1. An internal routine splits three values into a k
 * part and three scaled parts.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfColorUtility
	{
		public PdfColorUtility()
		{
		}

		public static void ConvertCmykToRgb(byte[] cmyk, int cmykOffset, byte[] rgb, int rgbOffset)
		{
			//cyan
			double C = 255 - cmyk[cmykOffset];
			//magenta
			double M = 255 - cmyk[cmykOffset + 1];
			//yellow
			double Y = 255 - cmyk[cmykOffset + 2];
			//key
			double K = 255 - cmyk[cmykOffset + 3];
				
			// Each ink is inverted first, so 0 ink becomes 255. With no ink at all, r works out to
			// about 255.2 here, becomes 255.7 after the 0.5 offset below, and is clamped to 255.
			double r = 80.0 + 0.5882 * C - 0.3529 * M - 0.1373 * Y + 0.00185 * C * M + 0.00046 * Y * C;
			double g = 66.0 - 0.1961 * C + 0.2745 * M - 0.0627 * Y + 0.00215 * C * M + 0.00008 * Y * C + 0.00062 * Y * M;
			double b = 86.0 - 0.3255 * C - 0.1569 * M + 0.1647 * Y + 0.00046 * C * M + 0.00123 * Y * C + 0.00215 * Y * M;

			// Scaling by K/255 darkens all three channels with the black ink: cmyk[3]=255 makes K
			// zero, so each channel becomes 0.5 and casts to 0.
			r = r * K / 255.0 + 0.5;
			if (r > 255)
			{
				r = 255.0;
			}
			if(r < 0)
			{
				r = 0.0;
			}

			g = g * K / 255.0 + 0.5;
			if (g > 255)
			{
				g = 255.0;
			}
			if (g < 0)
			{
				g = 0.0;
			}

			b = b * K / 255.0 + 0.5;
			if (b > 255)
			{
				b = 255.0;
			}
			if (b < 0)
			{
				b = 0.0;
			}

			rgb[rgbOffset] = (byte)r;
			rgb[rgbOffset + 1] = (byte)g;
			rgb[rgbOffset + 2] = (byte)b;
		}

		public static void ConvertCmykToRgb(double[] cmyk, int cmykOffset, ref double r, ref double g, ref double b)
		{
			//cyan
			double C = 1 - cmyk[cmykOffset];
			//magenta
			double M = 1 - cmyk[cmykOffset + 1];
			//yellow
			double Y = 1 - cmyk[cmykOffset + 2];
			//key
			double K = 1 - cmyk[cmykOffset + 3];

			//00*
			double rgb = C * M * Y * K;
			// Interpolates over the corners of the CMYK unit cube. Each term's weight is a product
			// of every input or its complement, and its coefficients are that corner's RGB.
			// Because this first term is assigned rather than added, the incoming r, g and b are
			// ignored.
			r = g = b = rgb;

			// 01+
			rgb = C * M * Y * cmyk[cmykOffset + 3];

			// For inputs in 0..1 the weights sum to at most 1 and every coefficient lies in 0..1,
			// so the results stay in 0..1. The all-ink corner has no term, so it adds nothing.
			// Example: 0,0,0,0 gives 1,1,1, and 0,0,0,1 gives 0.1373, 0.1216, 0.1255.
			r = r + 0.1373 * rgb;
			g = g + 0.1216 * rgb;
			b = b + 0.1255 * rgb;

			//0*1+
			rgb = C * M * cmyk[cmykOffset + 2] * K;

			r = r + rgb;

			g = g + 0.9490 * rgb;

			//0*11
			rgb = C * M * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];

			r = r + 0.1098 * rgb;
			g = g + 0.1020 * rgb;

			//1**0
			rgb = C * cmyk[cmykOffset + 1] * Y * K;

			r = r + 0.9255 * rgb;
			b = b + 0.5490 * rgb;

			//10+1
			rgb = C * cmyk[cmykOffset + 1] * Y * cmyk[cmykOffset + 3];

			r = r + 0.1412 * rgb;

			//1*10
			rgb = C * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * K;

			r = r + 0.9294 * rgb;
			g = g + 0.1098 * rgb;
			b = b + 0.1412 * rgb;

			//1111
			rgb = C * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];

			r = r + 0.1333 * rgb;


			//*000
			rgb = cmyk[cmykOffset] * M * Y * K;

			g = g + 0.6784 * rgb;
			b = b + 0.9373 * rgb;


			//*001
			rgb = cmyk[cmykOffset] * M * Y * cmyk[cmykOffset + 3];

			g = g + 0.0588 * rgb;
			b = b + 0.1412 * rgb;

			//*010
			rgb = cmyk[cmykOffset] * M * cmyk[cmykOffset + 2] * K;

			g = g + 0.6510 * rgb;
			b = b + 0.3137 * rgb;

			//*011
			rgb = cmyk[cmykOffset] * M * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];

			g = g + 0.0745 * rgb;

			//*100
			rgb = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * Y * K;

			r = r + 0.1804 * rgb;
			g = g + 0.1922 * rgb;
			b = b + 0.5725 * rgb;

			//*101
			rgb = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * Y * cmyk[cmykOffset + 3];

			b = b + 0.0078 * rgb;

			//*110
			rgb = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * K;

			r = r + 0.2118 * rgb;
			g = g + 0.2119 * rgb;
			b = b + 0.2235 * rgb;
		}

		internal static void ToggleToolbox(double c, double m, double y, out double r, out double g, out double b, out double k)
		{
			// When c, m and y are all zero, k would be 1 and the divisions below would divide by
			// zero, so fixed values are returned instead.
			if( c == 0.0 && m == 0.0 && y == 0.0)
			{
				r = g = b = 0.0;
				k = 1.0;

				return;
			}

			// Example: c=0.6, m=0.2, y=0 gives k=0.4, then r=0, g≈0.667 and b=1.
			k = 1 - Math.Max(c, Math.Max(m, y));

			r = (1.0 - c - k) / (1.0 - k);
			g = (1.0 - m - k) / (1.0 - k);
			b = (1.0 - y - k) / (1.0 - k);
		}
	}
}
