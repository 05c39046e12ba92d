/*
 * Converts whole rendering surfaces between gray, RGB and CMYK row by row, and converts single
 * colour values to RGB or gray. ConvertSurface uses a direct routine for the common pairs. Other
 * pairs are decoded through the source colour space into an ARGB surface, and gray or CMYK is then
 * derived from that. Each surface routine reads one row with GetSpan into a reused buffer,
 * rewrites each pixel, and writes the row back with SetSpan. Pixels are 2 bytes for gray, 4 for
 * RGB (R, G, B, alpha) and 5 for CMYK (C, M, Y, K, alpha), and alpha is always the last byte and
 * is copied through.
 */
using System;

using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// All members are static and share no fields, so calls need no instance and no set order.
	/// </summary>
	internal class ColorSpaceConverter
	{

		#region Internal methods operating on rendering surfaces

		/// <summary>
		/// Selects a converter by source and target colour space; pairs without a direct routine go
		/// through the RGB path in ConvertSurfaceViaRgb.
		/// </summary>
		internal static PdfRenderingSurface ConvertSurface(PdfRenderingSurface source, Int32 width, Int32 height, PdfColorSpace targetSpace)
		{
			PdfRenderingSurface result = null;
			// Separation sources share the gray branch because the direct routines read them as
			// one tone byte plus alpha. Same-space pairs, such as Gray to Gray or Rgb to Rgb, have
			// no direct routine and are re-encoded through ConvertSurfaceViaRgb.
			if (source.ColorSpace.Type == PdfColorSpaceType.Gray || source.ColorSpace.Type == PdfColorSpaceType.Separation)
			{
				if (targetSpace.Type == PdfColorSpaceType.Rgb)
				{
					result = GraySurfaceToRgb(source, width, height);
				}
				else if (targetSpace.Type == PdfColorSpaceType.Cmyk)
				{
					result = GraySurfaceToCmyk(source, width, height);
				}
				else
				{
					result = ConvertSurfaceViaRgb(source, width, height, targetSpace);
				}
			}
			else if (source.ColorSpace.Type == PdfColorSpaceType.Rgb)
			{
				if (targetSpace.Type == PdfColorSpaceType.Gray)
				{
					result = RgbSurfaceToGray(source, width, height);
				}
				else if (targetSpace.Type == PdfColorSpaceType.Cmyk)
				{
					result = RgbSurfaceToCmyk(source, width, height);
				}
				else
				{
					result = ConvertSurfaceViaRgb(source, width, height, targetSpace);
				}
			}
			else if (source.ColorSpace.Type == PdfColorSpaceType.Cmyk)
			{
				if (targetSpace.Type == PdfColorSpaceType.Gray)
				{
					result = CmykSurfaceToGray(source, width, height);
				}
				else if (targetSpace.Type == PdfColorSpaceType.Rgb)
				{
					result = CmykSurfaceToRgb(source, width, height);
				}
				else
				{
					result = ConvertSurfaceViaRgb(source, width, height, targetSpace);
				}
			}
			else
			{
				// Any other source type, for example Indexed, is decoded by its own colour space
				// inside ConvertSurfaceViaRgb.
				result = ConvertSurfaceViaRgb(source, width, height, targetSpace);
			}
			return result;
		}

		private static PdfRenderingSurface ConvertSurfaceViaRgb(PdfRenderingSurface source, Int32 width, Int32 height, PdfColorSpace targetSpace)
		{
			PdfArgbIntRenderingSurface surfaceVariable = new PdfArgbIntRenderingSurface(width, height);
			PdfRenderingSurface result = surfaceVariable;
			Byte[] bytes = new Byte[width * 4];
			Double[] propStoreHandle = new Double[source.ColorSpace.ColorComponentCount];
			// Each source pixel holds its colour components plus one alpha byte, so a
			// three-component space reads width * 4 bytes per row. propStoreHandle is reused to
			// hold one pixel's components as doubles.
			Int32 componentCount = source.ColorSpace.ColorComponentCount + 1;
			Byte[] spans = new Byte[componentCount * width];

			// Init runs once, before any ConvertToRgb call on this colour space.
			source.ColorSpace.Init();

			for (Int32 loop = 0; loop < height; loop++)
			{
				source.GetSpan(0, loop, width, spans, 0);
				for (Int32 loop1 = 0; loop1 < width; loop1++)
				{
					// Component bytes are turned into doubles first because ConvertToRgb takes
					// doubles and writes the R, G and B bytes at 4 * loop1.
					ReadComponents(source.ColorSpace, spans, componentCount * loop1, source.ColorSpace.ColorComponentCount, propStoreHandle, 0);
					source.ColorSpace.ConvertToRgb(propStoreHandle, 0, bytes, 4 * loop1);
					// Alpha comes from the last byte of the source pixel and goes into the fourth
					// output byte.
					bytes[4 * loop1 + 3] = spans[componentCount * loop1 + componentCount - 1];
				}
				surfaceVariable.SetSpan(0, loop, width, bytes, 0);
			}

			// Any other target space returns the ARGB surface, so the result is RGB whatever
			// targetSpace asks for.
			if (targetSpace.Type == PdfColorSpaceType.Gray)
			{
				result = RgbSurfaceToGray(surfaceVariable, width, height);
			}
			else if (targetSpace.Type == PdfColorSpaceType.Cmyk)
			{
				result = RgbSurfaceToCmyk(surfaceVariable, width, height);
			}

			return result;
		}

		/// <summary>
		/// Indexed components stay as raw byte values because they are palette indices, not
		/// intensities. Other spaces are scaled to 0..1, so byte 255 becomes 1.0 and byte 51
		/// becomes 0.2. DeviceN throws NotSupportedException, which aborts the whole surface
		/// conversion.
		/// </summary>
		private static void ReadComponents(PdfColorSpace colorSpace, Byte[] source, Int32 sourceOffset, Int32 count, Double[] destination, Int32 destinationOffset)
		{
			if (colorSpace.Type == PdfColorSpaceType.DeviceN)
			{
				throw new NotSupportedException();
			}
			else if (colorSpace.Type == PdfColorSpaceType.Indexed)
			{
				for (Int32 loop = 0; loop < count; loop++)
				{
					destination[destinationOffset + loop] = source[sourceOffset + loop];
				}
			}
			else
			{
				for (Int32 loop = 0; loop < count; loop++)
				{
					destination[destinationOffset + loop] = source[sourceOffset + loop] / 255d;
				}
			}
		}

		internal static PdfRenderingSurface GraySurfaceToRgb(PdfRenderingSurface source, Int32 width, Int32 height)
		{
			PdfArgbIntRenderingSurface surfaceVariable = new PdfArgbIntRenderingSurface(width, height);

			Byte[] inBuffer = new Byte[width * 2];
			Byte[] outBuffer = new Byte[width * 4];

			for (Int32 loop = 0; loop < height; loop++)
			{
				source.GetSpan(0, loop, width, inBuffer, 0);
				for (Int32 loop1 = 0; loop1 < width; loop1++)
				{
					// The gray byte is copied into R, G and B, so gray 200 with alpha 255 becomes
					// (200, 200, 200, 255).
					outBuffer[4 * loop1 + 0] = outBuffer[4 * loop1 + 1] = outBuffer[4 * loop1 + 2] = inBuffer[2 * loop1 + 0];
					outBuffer[4 * loop1 + 3] = inBuffer[2 * loop1 + 1];
				}
				surfaceVariable.SetSpan(0, loop, width, outBuffer, 0);
			}

			return surfaceVariable;
		}

		internal static PdfRenderingSurface GraySurfaceToCmyk(PdfRenderingSurface source, Int32 width, Int32 height)
		{
			NChannelRenderingSurface surfaceVariable = new NChannelRenderingSurface(width, height, 5);

			Byte[] inBuffer = new Byte[width * 2];
			Byte[] outBuffer = new Byte[width * 5];

			for (Int32 loop = 0; loop < height; loop++)
			{
				source.GetSpan(0, loop, width, inBuffer, 0);
				for (Int32 loop1 = 0; loop1 < width; loop1++)
				{
					// Gray maps to pure black ink: C, M and Y stay zero and the inverted gray byte
					// becomes K.
					outBuffer[5 * loop1 + 0] = outBuffer[5 * loop1 + 1] = outBuffer[5 * loop1 + 2] = 0;
					// Example: gray 255 (white) gives K 0, and gray 0 gives K 255.
					outBuffer[5 * loop1 + 3] = (Byte)(255 - inBuffer[2 * loop1 + 0]);
					outBuffer[5 * loop1 + 4] = inBuffer[2 * loop1 + 1];
				}
				surfaceVariable.SetSpan(0, loop, width, outBuffer, 0);
			}

			return surfaceVariable;
		}

		internal static PdfRenderingSurface RgbSurfaceToGray(PdfRenderingSurface source, Int32 width, Int32 height)
		{
			PdfGrayscaleByteRenderingSurface surfaceVariable = new PdfGrayscaleByteRenderingSurface(width, height);

			Byte[] inBuffer = new Byte[width * 4];
			Byte[] outBuffer = new Byte[width * 2];

			for (Int32 loop = 0; loop < height; loop++)
			{
				source.GetSpan(0, loop, width, inBuffer, 0);
				for (Int32 loop1 = 0; loop1 < width; loop1++)
				{
					// RgbToGray reads only the three colour bytes at 4 * loop1; alpha is copied
					// separately into the second gray byte.
					outBuffer[2 * loop1 + 0] = RgbToGray(inBuffer, 4 * loop1);
					outBuffer[2 * loop1 + 1] = inBuffer[4 * loop1 + 3];
				}
				surfaceVariable.SetSpan(0, loop, width, outBuffer, 0);
			}

			return surfaceVariable;
		}

		internal static PdfRenderingSurface RgbSurfaceToCmyk(PdfRenderingSurface source, Int32 width, Int32 height)
		{
			NChannelRenderingSurface surfaceVariable = new NChannelRenderingSurface(width, height, 5);

			Byte[] inBuffer = new Byte[width * 4];
			Byte[] outBuffer = new Byte[width * 5];

			{
				Int32 r = 0, g = 0, b = 0, k = 0;
				for (Int32 loop = 0; loop < height; loop++)
				{
					source.GetSpan(0, loop, width, inBuffer, 0);
					for (Int32 loop1 = 0; loop1 < width; loop1++)
					{
						// Inverting RGB gives CMY ink amounts. The shared part becomes K and is
						// taken out of each, so at least one of C, M and Y ends up zero. Example:
						// RGB (100, 100, 100) gives r = g = b = 155, k = 155 and CMYK (0, 0, 0,
						// 155); RGB (255, 128, 0) gives CMYK (0, 127, 255, 0).
						r = (255 - (inBuffer[4 * loop1 + 0] & 0xFF));
						g = (255 - (inBuffer[4 * loop1 + 1] & 0xFF));
						b = (255 - (inBuffer[4 * loop1 + 2] & 0xFF));
						k = Math.Min(r, Math.Min(g, b));
						outBuffer[5 * loop1 + 0] = (Byte)(r - k);
						outBuffer[5 * loop1 + 1] = (Byte)(g - k);
						outBuffer[5 * loop1 + 2] = (Byte)(b - k);
						outBuffer[5 * loop1 + 3] = (Byte)(k);
						outBuffer[5 * loop1 + 4] = inBuffer[4 * loop1 + 3];
					}
					surfaceVariable.SetSpan(0, loop, width, outBuffer, 0);
				}
			}
			return surfaceVariable;
		}

		internal static PdfRenderingSurface CmykSurfaceToGray(PdfRenderingSurface source, Int32 width, Int32 height)
		{
			PdfGrayscaleByteRenderingSurface surfaceVariable = new PdfGrayscaleByteRenderingSurface(width, height);

			Byte[] inBuffer = new Byte[width * 5];
			Byte[] outBuffer = new Byte[width * 2];

			{
				Int32 r = 0, g = 0, b = 0;
				for (Int32 loop = 0; loop < height; loop++)
				{
					source.GetSpan(0, loop, width, inBuffer, 0);
					for (Int32 loop1 = 0; loop1 < width; loop1++)
					{
						// C, M and Y are weighted by the same 77, 150 and 28 used in RgbToGray,
						// and K is added. The sum is capped at 255 before inverting, so any total
						// of 255 or more gives gray 0.
						r = ColorMath.Multiply(inBuffer[5 * loop1 + 0], 77);
						g = ColorMath.Multiply(inBuffer[5 * loop1 + 1], 150);
						b = ColorMath.Multiply(inBuffer[5 * loop1 + 2], 28);
						outBuffer[2 * loop1 + 0] = (Byte)(255 - Math.Min(r + g + b + inBuffer[5 * loop1 + 3], 255));
						outBuffer[2 * loop1 + 1] = inBuffer[5 * loop1 + 4];
					}
					surfaceVariable.SetSpan(0, loop, width, outBuffer, 0);
				}
			}
			return surfaceVariable;
		}

		internal static PdfRenderingSurface CmykSurfaceToRgb(PdfRenderingSurface source, Int32 width, Int32 height)
		{
			PdfArgbIntRenderingSurface surfaceVariable = new PdfArgbIntRenderingSurface(width, height);

			Byte[] inBuffer = new Byte[width * 5];
			// flags holds the whole row as 0..1 doubles, alpha bytes included. ConvertCmykToRgb is
			// then given the offset of each pixel's C value.
			Double[] flags = new Double[width * 5];
			Byte[] outBuffer = new Byte[width * 4];

			{
				Double r = 0, g = 0, b = 0;
				for (Int32 loop = 0; loop < height; loop++)
				{
					source.GetSpan(0, loop, width, inBuffer, 0);
					for (Int32 loop1 = 0; loop1 < flags.Length; loop1++)
					{
						flags[loop1] = inBuffer[loop1] / 255d;
					}
					for (Int32 loop1 = 0; loop1 < width; loop1++)
					{
						PdfColorUtility.ConvertCmykToRgb(flags, 5 * loop1, ref r, ref g, ref b);
						// The +0.5 makes the cast round to nearest instead of truncating; for
						// example 0.5 * 255 = 127.5 becomes 128.
						outBuffer[4 * loop1 + 0] = (Byte)(r * 255 + 0.5);
						outBuffer[4 * loop1 + 1] = (Byte)(g * 255 + 0.5);
						outBuffer[4 * loop1 + 2] = (Byte)(b * 255 + 0.5);
						outBuffer[4 * loop1 + 3] = inBuffer[5 * loop1 + 4];
					}
					surfaceVariable.SetSpan(0, loop, width, outBuffer, 0);
				}
			}
			return surfaceVariable;
		}

		/// <summary>
		/// Converts one colour given as doubles and writes 0..1 values to destination: three for an
		/// RGB target and one for a gray target. Any other target throws NotSupportedException. RGB
		/// to RGB copies the three values unchanged. Other sources go through the space's
		/// byte-valued ConvertToRgb, so their results are quantised to steps of 1/255.
		/// </summary>
		internal static void ConvertColor(PdfColorSpace sourceSpace, Double[] source, Int32 sourceOffset, PdfColorSpace targetSpace, Double[] destination, Int32 destinationOffset)
		{
			if (targetSpace.Type == PdfColorSpaceType.Rgb)
			{
				if (sourceSpace.Type == PdfColorSpaceType.Rgb)
				{
					Array.Copy(source, sourceOffset, destination, destinationOffset, 3);
				}
				else
				{
					Byte[] rgb = new Byte[3];
					sourceSpace.ConvertToRgb(source, sourceOffset, rgb, 0);
					destination[destinationOffset + 0] = (rgb[0] & 0xFF) / 255d;
					destination[destinationOffset + 1] = (rgb[1] & 0xFF) / 255d;
					destination[destinationOffset + 2] = (rgb[2] & 0xFF) / 255d;
				}
			}
			else if (targetSpace.Type == PdfColorSpaceType.Gray)
			{
				Byte[] rgb = new Byte[3];
				sourceSpace.ConvertToRgb(source, sourceOffset, rgb, 0);

				// A gray target always goes through RGB bytes, even when the source is already
				// gray.
				Byte gray = RgbToGray(rgb, 0);
				destination[destinationOffset] = gray / 255d;
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// The weights 77, 150 and 28 sum to 255, and adding 1 to each channel before the shift
		/// lets white reach 255: (256 * 77 + 256 * 150 + 256 * 28) &gt;&gt; 8 = 255. Black gives
		/// 255 &gt;&gt; 8 = 0.
		/// </summary>
		internal static Byte RgbToGray(Byte[] rgb, Int32 offset)
		{
			return (Byte)((((rgb[offset] & 0xFF) + 1) * 77 + ((rgb[offset + 1] & 0xFF) + 1) * 150 + ((rgb[offset + 2] & 0xFF) + 1) * 28) >> 8);
		}

		#endregion

	}

}
