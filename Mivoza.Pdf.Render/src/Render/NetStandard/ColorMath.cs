/*
 * Integer blend-mode arithmetic on 0..255 channels. The separable modes combine one channel pair
 * at a time and replace division by 255 with shifts and rounding. Hue and Color combine whole RGB
 * triples through SetLuminosity and SetSaturation and return through out parameters. Alphas are
 * 8-bit factors up to 256, and the gamut corrections use 16.16 fixed-point scales.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	using System;
	
	/// <summary>
	/// Integer color arithmetic used by the blend modes.
	/// </summary>
	internal class ColorMath
	{
		public ColorMath()
		{
		}

		/// <summary>
		/// Maps 0..255 onto 0..256, so a widened alpha passed to Scale leaves a value unchanged at
		/// full opacity: 255 becomes 256, 128 becomes 129 and 127 stays 127.
		/// </summary>
		internal static int Widen(int value)
		{
			return value + (value >> 7);
		}

		/// <summary>
		/// Divides by 256 and truncates, so Scale(200, 128) is 100.
		/// </summary>
		internal static int Scale(int value, int alpha)
		{
			return value*alpha >> 8;
		}

		internal static int ScaleSum(int value1, int alpha1, int value2, int alpha2)
		{
			return (value1*alpha1 >> 8) + (value2*alpha2 >> 8);
		}

		/// <summary>
		/// Weights each ARGB channel of each color by its alpha out of 256 and adds the two. The
		/// byte cast keeps only the low eight bits of each channel sum before the channels are
		/// repacked.
		/// </summary>
		internal static int MixArgb(int color1, int alpha1, int color2, int alpha2)
		{
			byte alpha = (byte)(((color1 >> 24 & 0xff) * alpha1 >> 8) + ((color2 >> 24 & 0xff) * alpha2 >> 8));
			byte red = (byte)(((color1 >> 16 & 0xff) * alpha1 >> 8) + ((color2 >> 16 & 0xff) * alpha2 >> 8));
			byte green = (byte)(((color1 >> 8 & 0xff) * alpha1 >> 8) + ((color2 >> 8 & 0xff) * alpha2 >> 8));
			byte blue = (byte)(((color1 & 0xff) * alpha1 >> 8) + ((color2 & 0xff) * alpha2 >> 8));

			return (alpha << 24) + (red << 16) + (green << 8) + blue;
		}

		internal static int UpdateActivator(int color1, int alpha1, int color2, int alpha2)
		{
			byte alpha = (byte)(((color1 >> 24 & 0xff) * alpha1 >> 8) + ((color2 >> 24 & 0xff) * alpha2 >> 8));
			byte red = (byte)(((color1 >> 16 & 0xff) * alpha1 >> 8) + ((color2 >> 16 & 0xff) * alpha2 >> 8));
			byte green = (byte)(((color1 >> 8 & 0xff) * alpha1 >> 8) + ((color2 >> 8 & 0xff) * alpha2 >> 8));
			byte blue = (byte)(((color1 & 0xff) * alpha1 >> 8) + ((color2 & 0xff) * alpha2 >> 8));
	
			return (alpha << 24) + (red << 16) + (green << 8) + blue;
		}

		/// <summary>
		/// Moves backdrop toward source by alpha/256: source 200, backdrop 100 and alpha 128 give
		/// (12800 + 25600) &gt;&gt; 8 = 150.
		/// </summary>
		internal static int Lerp(int source, int backdrop, int alpha)
		{
			return (((source - backdrop)*alpha) + (backdrop << 8)) >> 8;
		}

		/// <summary>
		/// Gives a rounded first*second/255 without dividing: adding 128 and then the high byte
		/// corrects the shift by 256. So 255*255 gives 255 and 128*128 gives 64.
		/// </summary>
		internal static int Multiply(int first, int second)
		{
			int product = first*second + 128;
			return ((product + (product >> 8)) >> 8);
		}

		internal static int Screen(int first, int second)
		{
			return first + second - Multiply(first, second);
		}

		/// <summary>
		/// Hard light: the source is doubled and used to multiply when dark and to screen when
		/// light; above 127 the screen takes the doubled source less 255.
		/// </summary>
		internal static int HardLight(int backdrop, int source)
		{
			int amt2 = source << 1;
			if(source <= 127)
			{
				return Multiply(backdrop, amt2);
			}
			else
			{
				return Screen(backdrop, amt2 - 255);
			}
		}

		internal static int ColorDodge(int backdrop, int source)
		{
			// Works on the inverted source. A zero backdrop stays 0, and a backdrop at or above
			// the inverted source saturates, which also covers source 255. Otherwise
			// backdrop*255/(255-source) is rounded by adding half the divisor: backdrop 50 and
			// source 155 give (25500+100)/200 = 128.
			source = 255 - source;
			if(backdrop == 0)
			{
				return 0;
			}
			else if(backdrop >= source)
			{
				return 255;
			}
			else
			{
				return ((2*255*backdrop) + source)/(2*source);
			}
		}

		internal static int ColorBurn(int backdrop, int source)
		{
			// Mirrors ColorDodge on the inverted backdrop. A white backdrop stays 255, and an
			// inverted backdrop at or above source gives 0, which also covers source 0. Backdrop
			// 205 and source 100 give 255 - 25600/200 = 127.
			backdrop = 255 - backdrop;
			if(backdrop == 0)
			{
				return 255;
			}
			else if(backdrop >= source)
			{
				return 0;
			}
			else
			{
				return 255 - ((510*backdrop + source)/(source << 1));
			}
		}

		internal static int SoftLight(int backdrop, int source)
		{
			if(source < 128)
			{
				int amt = Multiply(255 - (source << 1), backdrop);
				return backdrop - Multiply(amt, 255 - backdrop);
			}
			else
			{
				int visibility;
				// Below 64 the lightening curve is a cubic in backdrop. From 64 up it is the
				// square root of backdrop/255 rescaled to 0..255, so backdrop 255 gives 255.
				if(backdrop < 64)
				{
					visibility = Multiply(Multiply((backdrop << 4) - 12*255, backdrop) + 4*255, backdrop);
				}
				else
				{
					visibility = (int)Math.Sqrt(backdrop*255);
				}

				return backdrop + Multiply((source << 1) - 255, visibility - backdrop);
			}
		}

		internal static void Color(int red1, int green1, int blue1, int red2, int green2, int blue2, out int resultRed, out int resultGreen, out int resultBlue)
		{
			// Color keeps the hue and saturation of the second color and the luminance of the
			// first, so the arguments are swapped here.
			SetLuminosity(red2, green2, blue2, red1, green1, blue1, out resultRed, out resultGreen, out resultBlue);
			return;		
		}

		internal static void Hue(int red1, int green1, int blue1, int red2, int green2, int blue2, out int resultRed, out int resultGreen, out int resultBlue)
		{
			int lumRed, lumGreen, lumBlue;

			// Moves color2 to the luminance of color1, then stretches that result's channel spread
			// to color1's max-min range.
			SetLuminosity(red2, green2, blue2, red1, green1, blue1, out lumRed, out lumGreen, out lumBlue);  
			SetSaturation(lumRed, lumGreen, lumBlue, red1, green1, blue1, out resultRed, out resultGreen, out resultBlue);
			return;
		}

		internal static void SetLuminosity(int sourceRed, int sourceGreen, int sourceBlue, int lumRed, int lumGreen, int lumBlue, out int resultRed, out int resultGreen, out int resultBlue)
		{			
			// The weights 77, 151 and 28 sum to 256, so the shift by 8 gives a weighted luminance
			// difference, and the 128 rounds it.
			int sLum = ((lumRed - sourceRed) * 77 + (lumGreen - sourceGreen) * 151 + (lumBlue - sourceBlue) * 28 + 128) >> 8;
			int scale;
			int red, green, blue;
			int maxOutOfGamut;
			int minOutOfGamut;

			red = sourceRed + sLum;
			green = sourceGreen + sLum;
			blue = sourceBlue + sLum;

			// With inputs in 0..255, each channel now lies in -255..510, where bit 8 is set
			// exactly when the channel is below 0 or above 255.
			if ( ((red | green | blue) & 256) != 0)
			{
				// One or more components are out of gamut, so they must be scaled into the RGB cube linearly along the gray axis
				int lum = (lumRed * 77 + lumGreen * 151 + lumBlue * 28 + 128) >> 8;
				// Builds a 16.16 factor that pulls the channels toward lum. After an upward shift
				// the brightest channel lands on 255, otherwise the darkest lands on 0, and adding
				// 32768 rounds. Source (0,0,255) moved to gray 128 gives (100,100,355), scale
				// 36665, then (112,112,255).
				if (sLum > 0)
				{
					maxOutOfGamut = Math.Max(red, Math.Max(green, blue));
					scale = ((255 - lum) << 16)/(maxOutOfGamut - lum);
				} 
				else
				{
					minOutOfGamut = Math.Min(red, Math.Min(green, blue));
					scale = (lum << 16)/(lum - minOutOfGamut);
				}                

				red = lum + ((red - lum) * scale + 32768 >> 16);
				green = lum + ((green - lum) * scale + 32768 >> 16);
				blue = lum + ((blue - lum) * scale + 32768 >> 16);
			}

			resultRed = red;
			resultGreen = green;
			resultBlue = blue;

			return;
		}

		internal static void SetSaturation(int sourceRed, int sourceGreen, int sourceBlue, int satRed, int satGreen, int satBlue, out int resultRed, out int resultGreen, out int resultBlue)
		{
			int outRed1, outGreen1, outBlue1;

			int minInColor = Math.Min(sourceRed, Math.Min(sourceGreen, sourceBlue));
			int maxInColor = Math.Max(sourceRed, Math.Max(sourceGreen, sourceBlue));
			// A gray source has no spread to stretch, and its channels are equal, so it comes back
			// as is.
			if(minInColor == maxInColor)
			{
				resultRed = sourceGreen;
				resultGreen = sourceGreen;
				resultBlue = sourceGreen;
				return;
			}

			int minOutvalue = Math.Min(satRed, Math.Min(satGreen, satBlue));
			int maxOutvalue = Math.Max(satRed, Math.Max(satGreen, satBlue));
			int slope;
			int sLum;
			int scale;
			int minOutOfGamut, maxOutOfGamut;

			// The 16.16 ratio of the target's max-min range to the source's multiplies each
			// channel's distance from the source's rounded luminance.
			slope = ((maxOutvalue - minOutvalue) << 16)/(maxInColor - minInColor);
			sLum = sourceRed*77 + sourceGreen*151 + sourceBlue*28 + 128 >> 8;
			outRed1 = sLum + ((sourceRed - sLum)*slope + 32768 >> 16);
			outGreen1 = sLum + ((sourceGreen - sLum)*slope + 32768 >> 16);
			outBlue1 = sLum + ((sourceBlue - sLum)*slope + 32768 >> 16);

			if( ((outRed1 | outGreen1 | outBlue1) & 256) != 0)
			{
				// One or more components are out of gamut, so they must be scaled into the RGB cube linearly along the gray axis
				minOutOfGamut = Math.Min(outRed1, Math.Min(outGreen1, outBlue1));
				maxOutOfGamut = Math.Max(outRed1, Math.Max(outGreen1, outBlue1));

				// Computes separate factors so the darkest channel reaches 0 and the brightest
				// reaches 255, and the smaller factor satisfies both. A side already in range
				// keeps 65536, which is 1.0.
				int negScale, posScale;
				if (minOutOfGamut < 0)
				{
					negScale = (sLum << 16)/(sLum - minOutOfGamut);
				}
				else
				{
					negScale = (1 << 16);
				}

				if (maxOutOfGamut > 255)
				{
					posScale = ((255 - sLum) << 16)/(maxOutOfGamut - sLum);
				} 
				else
				{
					posScale = (1 << 16);
				}
		
				scale = Math.Min(negScale, posScale);

				outRed1 = sLum + ((outRed1 - sLum)*scale + 32768 >> 16);
				outGreen1 = sLum + ((outGreen1 - sLum)*scale + 32768 >> 16);
				outBlue1 = sLum + ((outBlue1 - sLum)*scale + 32768 >> 16);
			}

			resultRed = outRed1;
			resultGreen = outGreen1;
			resultBlue = outBlue1;
			return;
		}
	}
}
