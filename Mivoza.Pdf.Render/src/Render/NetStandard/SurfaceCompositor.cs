/*
 * Composites one rendering surface onto another, one row at a time. It handles plain source-over
 * at a constant opacity, fills of a colour through a coverage span, source-over through a
 * one-byte-per-pixel mask surface, and PDF blend modes. Each entry point intersects the bounds
 * involved, walks the overlap row by row, pulls each source row with GetSpan and passes it to a
 * span routine chosen by component count. The span routines read the destination row or pixel into
 * a byte array, blend in place and write it back with SetSpan or SetPixel. The caller's buffer is
 * therefore shared scratch state that must fit a whole destination row, or offset 128 plus one
 * pixel in the generic per-pixel paths. The arithmetic treats colour as premultiplied, with alpha
 * as the last component.
 */
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class SurfaceCompositor
	{

		/// <summary>
		/// Rows are read with source.BuildControl bytes per pixel but handed on with
		/// destination.BuildControl as the component count, so both surfaces are expected to share
		/// a pixel layout.
		/// </summary>
		static public void Composite(PdfRenderingSurface destination, PdfRenderingSurface source, int opacity, byte[] buffer)
		{
			BoundingBox b = BoundingBox.Intersect(destination.Bounds, source.Bounds);

			int x = b.X1;
			int y = b.Y1;
			int width = b.X2 - b.X1;
			int height = b.Y2 - b.Y1;

			// The early return needs both width and height to be zero; with only one of them zero
			// the loop runs zero times or with zero-width rows.
			if ((width | height) == 0)
				return;

			byte[] span = new byte[width * source.BuildControl];

			while (height-- > 0)
			{
				// GetSpan takes coordinates relative to the surface origin, hence subtracting
				// source.X and source.Y from the shared coordinates; the same span array is reused
				// for every row.
				source.GetSpan(x - source.X, y - source.Y, width, span, 0);

				CompositeSpan(destination, x, y, span, 0, destination.BuildControl, width, opacity, buffer);

				y++;
			}
		}

		/// <summary>
		/// The source bounds are shifted by the offset before intersecting with the destination,
		/// and each read subtracts the offset again; for example, a source at X = 0 with offsetX =
		/// 10 and an overlap starting at x = 10 reads source column 0.
		/// </summary>
		static public void CompositeAtOffset(PdfRenderingSurface destination, PdfRenderingSurface source, int offsetX, int offsetY, byte[] colorBuffer)
		{
			BoundingBox b = new BoundingBox(source.Bounds);

			b.X1 += offsetX;
			b.Y1 += offsetY;
			b.X2 += offsetX;
			b.Y2 += offsetY;
			b = BoundingBox.Intersect(b, destination.Bounds);

			int x = b.X1;
			int y = b.Y1;
			int width = b.X2 - b.X1;
			int height = b.Y2 - b.Y1;

			if (width == 0 || height == 0)
				return;

			byte[] span = new byte[width * source.BuildControl];

			while (height-- > 0)
			{
				source.GetSpan(x - source.X - offsetX, y - source.Y - offsetY, width, span, 0);

				// With a destination colour space the first width source bytes are used as
				// per-pixel coverage and colorBuffer is the fill colour; without one the row is
				// composited fully opaque and colorBuffer is only scratch space for CompositeSpan.
				if (destination.ColorSpace != null)
				{
					FillSpan(destination, x, y, span, 0, destination.BuildControl, width, colorBuffer);
				}
				else
				{
					CompositeSpan(destination, x, y, span, 0, destination.BuildControl, width, 255, colorBuffer);
				}
				y++;
			}
		}

		static public void CompositeClipped(PdfRenderingSurface destination, PdfRenderingSurface source, int opacity, BoundingBox clipBounds, byte[] colorBuffer)
		{
			// The ref overload overwrites clipBounds, so after the two calls it holds the
			// intersection of clip, destination and source bounds.
			BoundingBox.Intersect(clipBounds, destination.Bounds, ref clipBounds);

			BoundingBox.Intersect(clipBounds, source.Bounds, ref clipBounds);

			int x = clipBounds.X1;
			int y = clipBounds.Y1;

			int width = clipBounds.X2 - clipBounds.X1;
			int height = clipBounds.Y2 - clipBounds.Y1;

			if (width == 0 || height == 0)
				return;

			byte[] span = new byte[width * source.BuildControl];


			while (height-- > 0)
			{
				source.GetSpan(x - source.X, y - source.Y, width, span, 0);

				CompositeSpan(destination, x, y, span, 0, destination.BuildControl, width, opacity, colorBuffer);

				y++;
			}
		}

		/// <summary>
		/// Only four and two components are handled; any other destination component count throws
		/// NotImplementedException.
		/// </summary>
		static public void FillSpan(PdfRenderingSurface destination, int x, int y, byte[] coverage, int coverageOffset, int components, int width, byte[] color)
		{
			if (components == 4)
			{
				FillSpanRgba(destination, x, y, coverage, coverageOffset, width, color);
			}
			else if (components == 2)
			{
				FillSpanGrayAlpha(destination, x, y, coverage, coverageOffset, width, color);
			}
			else
				throw new NotImplementedException();
		}

		static public void FillSpanGrayAlpha(PdfRenderingSurface destination, int x, int y, byte[] coverage, int coverageOffset, int width, byte[] color)
		{
			// Adding the top bit maps 0..255 onto 0..256: 255 becomes 256, 128 becomes 129 and 127
			// stays 127, so a full-strength product can be recognised exactly.
			int la = color[1] + (color[1] >> 7);
			int source = color[0];
			int ta = 0;

			byte[] span = new byte[width * 2];

			destination.GetSpan(x - destination.X, y - destination.Y, width, span, 0);

			for (int i = 0; i < width; i++)
			{
				ta = coverage[coverageOffset++];

				// Coverage is widened the same way and multiplied by the widened alpha, giving a
				// weight in 0..256; coverage 128 with alpha 255 gives (129 * 256) >> 8 = 129,
				// coverage 255 gives 256.
				ta = (ta + (ta >> 7)) * la >> 8;

				// A zero weight leaves the pixel exactly as read from the destination.
				if (ta > 0)
				{
					if (ta != 256)
					{
						// This interpolates from destination toward the fill value by ta/256,
						// since (s - d) * ta + d * 256 equals d * (256 - ta) + s * ta and stays
						// non-negative; d = 0, s = 200, ta = 129 gives 25800 >> 8 = 100. Alpha is
						// pulled toward 255 the same way.
						span[2 * i] = (byte)(((source - span[2 * i]) * ta + (span[2 * i] << 8)) >> 8);

						span[2 * i + 1] = (byte)(((255 - span[2 * i + 1]) * ta + (span[2 * i + 1] << 8)) >> 8);
					}
					else
					{
						// A weight of 256 means full replacement, so the fill value and opaque
						// alpha are stored directly.
						span[2 * i] = (byte)source;
						span[2 * i + 1] = (byte)255;
					}
				}
			}

			// The whole row goes back, untouched pixels included, because it was read in full
			// first.
			destination.SetSpan(x - destination.X, y - destination.Y, width, span, 0);
		}

		static public void FillSpanRgba(PdfRenderingSurface destination, int x, int y, byte[] coverage, int coverageOffset, int width, byte[] color)
		{
			// Byte 3 of color only sets the weight; bytes 0 to 2 are the channel values, and the
			// written alpha always heads toward 255.
			int a = color[3] + (color[3] >> 7);
			int r = color[0];
			int g = color[1];
			int b = color[2];

			int ta = 0;

			byte[] span = new byte[width * 4];

			destination.GetSpan(x - destination.X, y - destination.Y, width, span, 0);

			for (int i = 0; i < width; i++)
			{
				ta = coverage[coverageOffset++];

				ta = (ta + (ta >> 7)) * a >> 8;

				if (ta > 0)
				{
					// ta cannot exceed 256, so this branch takes every partial weight and the else
					// branch exactly 256.
					if (ta < 256)
					{
						span[4 * i] = (byte)(((r - span[4 * i]) * ta + (span[4 * i] << 8)) >> 8);

						span[4 * i + 1] = (byte)(((g - span[4 * i + 1]) * ta + (span[4 * i + 1] << 8)) >> 8);

						span[4 * i + 2] = (byte)(((b - span[4 * i + 2]) * ta + (span[4 * i + 2] << 8)) >> 8);

						span[4 * i + 3] = (byte)(((255 - span[4 * i + 3]) * ta + (span[4 * i + 3] << 8)) >> 8);
					}
					else
					{
						span[4 * i] = color[0];
						span[4 * i + 1] = color[1];
						span[4 * i + 2] = color[2];
						span[4 * i + 3] = (byte)255;
					}
				}
			}

			destination.SetSpan(x - destination.X, y - destination.Y, width, span, 0);
		}

		/// <summary>
		/// Opacity 255 uses the opaque routines; any other positive value uses the scaled ones,
		/// which interpolate by source alpha times opacity; zero or negative opacity leaves the
		/// destination untouched. One-component data has its own opaque routine but goes to the
		/// generic routine when scaled.
		/// </summary>
		static public void CompositeSpan(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int components, int width, int opacity, byte[] buffer)
		{
			if (opacity == 255)
			{
				if (components == 1)
				{
					CompositeOpaqueGray(destination, x, y, source, sourceOffset, width, buffer);
				}
				else if (components == 2)
				{
					CompositeOpaqueGrayAlpha(destination, x, y, source, sourceOffset, width, buffer);
				}
				else if (components == 4)
				{
					CompositeOpaqueRgba(destination, x, y, source, sourceOffset, width, buffer);
				}
				else
				{
					CompositeOpaqueAny(destination, x, y, source, sourceOffset, components, width, buffer);
				}
			}
			else
				if (opacity > 0)
			{
				if (components == 2)
				{
					CompositeScaledGrayAlpha(destination, x, y, source, sourceOffset, width, opacity, buffer);
				}
				else if (components == 4)
				{
					CompositeScaledRgba(destination, x, y, source, sourceOffset, width, opacity, buffer);
				}
				else
				{
					CompositeScaledAny(destination, x, y, source, sourceOffset, components, width, opacity, buffer);
				}
			}
		}

		static public void CompositeOpaqueGray(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int width, byte[] buffer)
		{
			int ba = 0;
			int j = 0;

			// buffer receives the destination row, is blended in place and written back, so it
			// must hold at least width bytes here.
			destination.GetSpan(x - destination.X, y - destination.Y, width, buffer, 0);

			while (j < width)
			{
				// The single component is read as the alpha before the index is advanced.
				ba = ColorMath.Widen(255 - source[sourceOffset]);
				buffer[j] = (byte)(source[sourceOffset++] + ColorMath.Scale(buffer[j], ba));
				j++;
			}

			destination.SetSpan(x - destination.X, y - destination.Y, width, buffer, 0);
		}

		static public void CompositeOpaqueGrayAlpha(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int width, byte[] buffer)
		{
			int ba = 0;
			int i = 0;

			destination.GetSpan(x - destination.X, y - destination.Y, width, buffer, 0);

			while (i < width)
			{
				// Alpha sits at offset + 1 and is read before sourceOffset steps over the pixel's
				// two bytes; buffer must hold 2 * width bytes.
				ba = ColorMath.Widen(255 - source[sourceOffset + 1]);

				buffer[2 * i] = (byte)(source[sourceOffset++] + ColorMath.Scale(buffer[2 * i], ba));
				buffer[2 * i + 1] = (byte)(source[sourceOffset++] + ColorMath.Scale(buffer[2 * i + 1], ba));
				i++;
			}

			destination.SetSpan(x - destination.X, y - destination.Y, width, buffer, 0);
		}

		static public void CompositeOpaqueRgba(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int width, byte[] buffer)
		{
			int ba = 0;
			int j = 0;
			destination.GetSpan(x - destination.X, y - destination.Y, width, buffer, 0);

			while (j < width)
			{
				// Alpha is the fourth source byte; all four channels, alpha included, become
				// source plus destination scaled by the widened inverse alpha, and buffer must
				// hold 4 * width bytes.
				ba = ColorMath.Widen(255 - source[sourceOffset + 3]);
				buffer[4 * j] = (byte)(source[sourceOffset++] + ColorMath.Scale(buffer[4 * j], ba));
				buffer[4 * j + 1] = (byte)(source[sourceOffset++] + ColorMath.Scale(buffer[4 * j + 1], ba));
				buffer[4 * j + 2] = (byte)(source[sourceOffset++] + ColorMath.Scale(buffer[4 * j + 2], ba));
				buffer[4 * j + 3] = (byte)(source[sourceOffset++] + ColorMath.Scale(buffer[4 * j + 3], ba));

				j++;
			}

			destination.SetSpan(x - destination.X, y - destination.Y, width, buffer, 0);
		}

		/// <summary>
		/// Each destination pixel is read into buffer at 128 and the result built at 0, so buffer
		/// needs 128 + components bytes and the regions stay apart while components is at most 128;
		/// the last source component is the alpha.
		/// </summary>
		static public void CompositeOpaqueAny(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int components, int width, byte[] buffer)
		{
			int ba = 0;
			int k = 0;
			// width is spent as the pixel counter while x moves one pixel right each pass.
			while (width-- > 0)
			{
				ba = ColorMath.Widen(255 - source[sourceOffset + components - 1]);

				k = 0;

				int apm = destination.GetPixel(x - destination.X, y - destination.Y, buffer, 128);

				while (k < components)
				{
					buffer[k] = (byte)(source[sourceOffset++] + ColorMath.Scale(buffer[128 + k], ba));
					k++;
				}

				destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);
				x++;
			}
		}

		static public void CompositeScaledGrayAlpha(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int width, int opacity, byte[] buffer)
		{
			// Opacity is widened once per row; each pixel's weight is its source alpha scaled by
			// it.
			opacity = ColorMath.Widen(opacity);

			int ba = 0;

			while (width-- > 0)
			{
				ba = ColorMath.Scale(source[sourceOffset + 1], opacity);

				int apm = destination.GetPixel(x - destination.X, y - destination.Y, buffer, 0);

				// The destination pixel is overwritten in place in buffer[0..1], which works
				// because each channel is read by Lerp before its own slot is written.
				buffer[0] = (byte)ColorMath.Lerp(source[sourceOffset++], buffer[0], ba);
				buffer[1] = (byte)ColorMath.Lerp(source[sourceOffset++], buffer[1], ba);

				destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);
				x++;
			}
		}

		static public void CompositeScaledRgba(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int width, int opacity, byte[] buffer)
		{
			opacity = ColorMath.Widen(opacity);

			int ba = 0;

			while (width-- > 0)
			{
				// The weight comes from the fourth source byte; buffer[0..3] holds the destination
				// pixel and is overwritten channel by channel.
				ba = ColorMath.Scale(source[sourceOffset + 3], opacity);
				int apm = destination.GetPixel(x - destination.X, y - destination.Y, buffer, 0);

				buffer[0] = (byte)ColorMath.Lerp(source[sourceOffset++], buffer[0], ba);
				buffer[1] = (byte)ColorMath.Lerp(source[sourceOffset++], buffer[1], ba);
				buffer[2] = (byte)ColorMath.Lerp(source[sourceOffset++], buffer[2], ba);
				buffer[3] = (byte)ColorMath.Lerp(source[sourceOffset++], buffer[3], ba);

				destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);
				x++;
			}
		}

		static public void CompositeScaledAny(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int components, int width, int opacity, byte[] buffer)
		{
			int k = 0;

			opacity = ColorMath.Widen(opacity);

			int ba = 0;

			while (width-- > 0)
			{
				ba = ColorMath.Scale(source[sourceOffset + components - 1], opacity);

				k = 0;

				// Same split as the opaque generic path: the destination pixel is read at 128 and
				// the result is written from 0.
				int apm = destination.GetPixel(x - destination.X, y - destination.Y, buffer, 128);

				while (k < components)
				{
					buffer[k] = (byte)ColorMath.Lerp(source[sourceOffset++], buffer[128 + k], ba);
					k++;
				}

				destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);
				x++;
			}
		}

		static public void CompositeMasked(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask)
		{
			// The walked area is the overlap of destination, source and mask, and the span routine
			// is chosen by the source component count.
			BoundingBox b = BoundingBox.Intersect(destination.Bounds, source.Bounds);

			b = BoundingBox.Intersect(b, mask.Bounds);

			int x = b.X1;
			int y = b.Y1;

			int width = b.X2 - b.X1;
			int height = b.Y2 - b.Y1;

			if (width == 0 || height == 0)
				return;

			int storageInfo = source.BuildControl;

			while (height-- > 0)
			{
				CompositeMaskedSpan(destination, source, mask, x, y, storageInfo, width);

				y++;
			}
		}

		static public void CompositeMaskedSpan(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int components, int width)
		{
			if (components == 2)
			{
				CompositeMaskedGrayAlpha(destination, source, mask, x, y, width);
			}
			else if (components == 4)
			{
				CompositeMaskedRgba(destination, source, mask, x, y, width);
			}
			else
			{
				CompositeMaskedAny(destination, source, mask, x, y, components, width);
			}
		}

		static public void CompositeMaskedGrayAlpha(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int width)
		{
			// Per-pixel scratch arrays are allocated once per row and reused for every pixel.
			byte[] cb = new byte[2];
			byte[] bb = new byte[2];
			byte[] sa = new byte[1];

			while (width-- > 0)
			{
				int apm = source.GetPixel(x - source.X, y - source.Y, cb, 0);
				int apm2 = destination.GetPixel(x - destination.X, y - destination.Y, bb, 0);
				int apm3 = mask.GetPixel(x - mask.X, y - mask.Y, sa, 0);

				int ba = sa[0];

				// The mask byte, widened, weights both source channels.
				ba = ColorMath.Widen(ba);

				// The destination keeps the widened complement of source alpha times mask, so a
				// zero mask leaves it as it was.
				int ga = ColorMath.Scale(cb[1], ba); ga = 255 - ga;

				ga = ColorMath.Widen(ga);
				bb[1] = (byte)ColorMath.ScaleSum(cb[1], ba, bb[1], ga);
				bb[0] = (byte)ColorMath.ScaleSum(cb[0], ba, bb[0], ga);

				destination.SetPixel(x - destination.X, y - destination.Y, bb, 0);

				x++;
			}
		}

		static public void CompositeMaskedRgba(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int width)
		{
			// Source and destination are stepped four bytes per pixel with alpha at index 3, so
			// both are taken as four-byte pixels; the mask advances one byte per pixel.
			int fa = destination.BuildControl;

			byte[] a = new byte[width * source.BuildControl];
			byte[] b = new byte[width * fa];
			byte[] sa = new byte[width];

			source.GetSpan(x - source.X, y - source.Y, width, a, 0);
			int i = 0;

			destination.GetSpan(x - destination.X, y - destination.Y, width, b, 0);
			int m = 0;

			mask.GetSpan(x - mask.X, y - mask.Y, width, sa, 0);
			int n = 0;

			int captionIndex = width;

			int ga;

			while (captionIndex-- > 0)
			{
				// A zero mask byte skips the pixel, leaving the destination bytes as read.
				ga = sa[n];

				//retrieve mask and blend

				if (ga > 0)
				{
					//shortcut - 100% mask
					if (ga == 255 && a[i + 3] == 255)
					{
						// This needs both a full mask and an opaque source alpha; anything else
						// takes the weighted formula.
						b[m + 3] = a[i + 3];
						b[m] = a[i];
						b[m + 1] = a[i + 1];
						b[m + 2] = a[i + 2];

					}//source alpha*mask and apply Over operator
					else
					{
						// Alpha and the three colour bytes all use the same pair of weights,
						// computed once per pixel.
						ga = ColorMath.Widen(ga);

						int ba = ColorMath.Scale(a[i + 3], ga); ba = 255 - ba;
						ba = ColorMath.Widen(ba);

						b[m + 3] = (byte)ColorMath.ScaleSum(a[i + 3], ga, b[m + 3], ba);
						b[m] = (byte)ColorMath.ScaleSum(a[i], ga, b[m], ba);
						b[m + 1] = (byte)ColorMath.ScaleSum(a[i + 1], ga, b[m + 1], ba);
						b[m + 2] = (byte)ColorMath.ScaleSum(a[i + 2], ga, b[m + 2], ba);
					}
				}

				n++;
				i += 4;
				m += 4;
			}

			// Skipped pixels are written back unchanged because b was filled from the destination
			// first.
			destination.SetSpan(x - destination.X, y - destination.Y, width, b, 0);
		}

		static public void CompositeMaskedAny(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int components, int width)
		{
			// Only the first components bytes of the destination pixel are blended, and the source
			// alpha is the last byte of the source pixel.
			byte[] sa;
			sa = new byte[source.BuildControl];
			byte[] ra;
			ra = new byte[destination.BuildControl];
			byte[] beckoningToken = new byte[1];
			int a = 0;

			while (width-- > 0)
			{
				a = 0;
				int apm = source.GetPixel(x - source.X, y - source.Y, sa, 0);
				int apm2 = destination.GetPixel(x - destination.X, y - destination.Y, ra, 0);
				int apm3 = mask.GetPixel(x - mask.X, y - mask.Y, beckoningToken, 0);

				int ga = beckoningToken[0];

				ga = ColorMath.Widen(ga);
				// orderData becomes the widened complement of source alpha times mask, used as the
				// destination weight.
				int orderData = ColorMath.Scale(sa[sa.Length - 1], ga);

				orderData = 255 - orderData;

				orderData = ColorMath.Widen(orderData);

				while (a < components)
				{
					ra[a] = (byte)ColorMath.ScaleSum(sa[a], ga, ra[a], orderData);
					a++;
				}

				destination.SetPixel(x - destination.X, y - destination.Y, ra, 0);
				x++;
			}
		}

		static public void CompositeBlended(PdfRenderingSurface destination, PdfRenderingSurface source, int opacity, byte[] buffer, PdfBlendMode blendMode)
		{
			BoundingBox b = BoundingBox.Intersect(destination.Bounds, source.Bounds);

			int x = b.X1;
			int y = b.Y1;
			int width = b.X2 - b.X1;
			int height = b.Y2 - b.Y1;

			if ((width | height) == 0)
				return;

			byte[] sa = new byte[width * source.BuildControl];

			// Non-separable handling depends on PdfBlendMode ordering, with Hue and everything
			// after it treated as non-separable; other component counts always take the separable
			// path.
			if (source.BuildControl == 4 && blendMode >= PdfBlendMode.Hue)
			{
				while (height-- > 0)
				{
					source.GetSpan(x - source.X, y - source.Y, width, sa, 0);

					BlendSpanNonSeparable(destination, x, y, sa, 0, width, blendMode, buffer);

					y++;
				}
				return;
			}

			while (height-- > 0)
			{
				source.GetSpan(x - source.X, y - source.Y, width, sa, 0);

				BlendSpanSeparable(destination, x, y, sa, 0, width, blendMode, buffer);

				y++;
			}
		}

		static public void BlendSpanSeparable(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int width, PdfBlendMode blendMode, byte[] buffer)
		{
			// The source is stepped with this destination count too, so both rows share a layout;
			// buffer must hold width times this many bytes.
			int ema = destination.BuildControl; // dst components number

			destination.GetSpan(x - destination.X, y - destination.Y, width, buffer, 0);

			int j = 0;
			int i;

			int dca = ema - 1;

			int pixelCount = width;

			while (pixelCount-- > 0)
			{
				//alpha
				int sa = source[sourceOffset + dca];
				int da = buffer[j + dca];
				// a is source alpha times backdrop alpha, the share where both layers overlap.
				int a = ColorMath.Multiply(sa, da);

				// 0xFF00 / alpha is a fixed-point reciprocal, so (c * isa) >> 8 approximates c *
				// 255 / alpha and undoes premultiplication; alpha 128 gives isa 510, and c = 64
				// gives 32640 >> 8 = 127. Zero alpha yields 0 instead of dividing.
				int isa = sa != 0 ? 0x00FF00 / sa : 0;
				int ida = da != 0 ? 0x00FF00 / da : 0;

				i = 0;
				while (i < dca)
				{
					int scm = (source[sourceOffset + i] * isa) >> 8;
					int dcm = (buffer[j + i] * ida) >> 8;
					// The starting 255 is what any mode without a case below blends with.
					int bm = 255;

					switch (blendMode)
					{
						case PdfBlendMode.Normal:
							bm = scm;//Normal
							break;

						case PdfBlendMode.Multiply:
							bm = ColorMath.Multiply(dcm, scm);//Multiply
							break;

						case PdfBlendMode.Screen:
							bm = ColorMath.Screen(dcm, scm);//Screen
							break;

						case PdfBlendMode.Overlay:

							// Overlay reuses HardLight with source and backdrop swapped.
							bm = ColorMath.HardLight(scm, dcm);//Overlay
							break;

						case PdfBlendMode.Darken:

							bm = dcm < scm ? dcm : scm;//Darken
							break;

						case PdfBlendMode.Lighten:

							bm = dcm > scm ? dcm : scm;//Lighten
							break;

						case PdfBlendMode.ColorDodge:

							bm = ColorMath.ColorDodge(dcm, scm);//ColorDodge
							break;

						case PdfBlendMode.ColorBurn:

							bm = ColorMath.ColorBurn(dcm, scm);//ColorBurn
							break;

						case PdfBlendMode.HardLight:

							bm = ColorMath.HardLight(dcm, scm);//HardLight
							break;

						case PdfBlendMode.SoftLight:

							bm = ColorMath.SoftLight(dcm, scm);//SoftLight
							break;

						case PdfBlendMode.Difference:

							bm = (int)Math.Abs(dcm - scm);//Difference
							break;

						case PdfBlendMode.Exclusion:
							// Exclusion is computed as d + s - 2 * d * s.
							bm = dcm + scm - (ColorMath.Multiply(dcm, scm) << 1);
							break;
					}

					// Each colour byte becomes (1 - sa) * backdrop + (1 - da) * source + sa * da *
					// blended, so where only one layer is present it stays unchanged; after the
					// loop i is the alpha index, which gets the union da + sa - a.
					buffer[j + i] = (byte)(ColorMath.Multiply(255 - sa, buffer[j + i]) + ColorMath.Multiply(255 - da, source[sourceOffset + i]) + ColorMath.Multiply(a, bm));

					i++;

				}

				//alpha
				buffer[j + i] = (byte)(da + sa - a);

				// Both offsets advance by the destination component count.
				sourceOffset += ema;
				j += ema;
			}

			destination.SetSpan(x - destination.X, y - destination.Y, width, buffer, 0);
		}

		/// <summary>
		/// Byte 2 is passed to the colour functions as the first channel and byte 0 as the third,
		/// and the results go back to the same positions, so the modes see the colour bytes in
		/// reverse memory order.
		/// </summary>
		static public void BlendSpanNonSeparable(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int width, PdfBlendMode blendMode, byte[] buffer)
		{
			destination.GetSpan(x - destination.X, y - destination.Y, width, buffer, 0);

			int j = 0;

			// These starting values are overwritten by the out parameters of whichever mode runs.
			int psy = 255;
			int o = 255;
			int p = 255;

			int pixelCount = width;

			while (pixelCount-- > 0)
			{
				//alpha
				int sa = source[sourceOffset + 3];
				int da = buffer[j + 3];
				int a = ColorMath.Multiply(sa, da);

				int isa = sa != 0 ? 0x00FF00 / sa : 0;
				int ida = da != 0 ? 0x00FF00 / da : 0;

				// Same fixed-point reciprocal un-premultiply as the separable path.
				int scrr = (source[sourceOffset + 2] * isa) >> 8;
				int scrg = (source[sourceOffset + 1] * isa) >> 8;
				int scrb = (source[sourceOffset + 0] * isa) >> 8;

				int dcrr = (buffer[j + 2] * ida) >> 8;
				int dcrg = (buffer[j + 1] * ida) >> 8;
				int dcrb = (buffer[j + 0] * ida) >> 8;


				switch (blendMode)
				{
					case PdfBlendMode.Saturation:
						ColorMath.SetSaturation(dcrr, dcrg, dcrb, scrr, scrg, scrb, out psy, out o, out p);
						break;

					case PdfBlendMode.Color:
						ColorMath.Color(dcrr, dcrg, dcrb, scrr, scrg, scrb, out psy, out o, out p);
						break;

					case PdfBlendMode.Luminosity:
						ColorMath.SetLuminosity(dcrr, dcrg, dcrb, scrr, scrg, scrb, out psy, out o, out p);
						break;

					case PdfBlendMode.Hue:
					// Any other mode value falls back to Hue.
					default:
						ColorMath.Hue(dcrr, dcrg, dcrb, scrr, scrg, scrb, out psy, out o, out p);
						break;
				}

				// Same three-term formula as the separable path for each colour byte, with alpha
				// set to the union da + sa - a.
				buffer[j + 2] = (byte)(ColorMath.Multiply(255 - sa, buffer[j + 2]) + ColorMath.Multiply(255 - da, source[sourceOffset + 2]) + ColorMath.Multiply(a, psy));
				buffer[j + 1] = (byte)(ColorMath.Multiply(255 - sa, buffer[j + 1]) + ColorMath.Multiply(255 - da, source[sourceOffset + 1]) + ColorMath.Multiply(a, o));
				buffer[j] = (byte)(ColorMath.Multiply(255 - sa, buffer[j]) + ColorMath.Multiply(255 - da, source[sourceOffset]) + ColorMath.Multiply(a, p));

				buffer[j + 3] = (byte)(da + sa - a);

				sourceOffset += 4;
				j += 4;

			}

			destination.SetSpan(x - destination.X, y - destination.Y, width, buffer, 0);
		}
	}
}
