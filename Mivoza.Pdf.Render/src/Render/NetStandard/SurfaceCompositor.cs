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
		/// Composites the source surface onto the destination with a constant opacity, one row at a
		/// time, over the area where the two surfaces overlap.
		/// </summary>
		static public void Composite(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, int userDataLength, byte[] propStoreMap)
		{
			BoundingBox b = BoundingBox.Intersect(variableToken.Bounds, rootSession.Bounds);

			int x = b.X1;
			int y = b.Y1;
			int width = b.X2 - b.X1;
			int height = b.Y2 - b.Y1;

			// This exits early only when both extents are zero. A zero width with rows remaining
			// still runs the loop, using empty spans.
			if ((width | height) == 0)
				return;

			// One row buffer is allocated once and reused for every row. It is sized from the
			// source's component count because GetSpan fills it from the source.
			byte[] variableMap = new byte[width * rootSession.BuildControl];

			while (height-- > 0)
			{
				rootSession.GetSpan(x - rootSession.X, y - rootSession.Y, width, variableMap, 0);

				CompositeSpan(variableToken, x, y, variableMap, 0, variableToken.BuildControl, width, userDataLength, propStoreMap);

				y++;
			}
		}

		static public void CompositeAtOffset(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, int userDataLength, int propStoreMap, byte[] generatorAvailable)
		{
			// The source bounds are moved by the offset into destination space, and only then
			// clipped against the destination.
			BoundingBox b = new BoundingBox(rootSession.Bounds);

			b.X1 += userDataLength;
			b.Y1 += propStoreMap;
			b.X2 += userDataLength;
			b.Y2 += propStoreMap;
			b = BoundingBox.Intersect(b, variableToken.Bounds);

			int x = b.X1;
			int y = b.Y1;
			int width = b.X2 - b.X1;
			int height = b.Y2 - b.Y1;

			if (width == 0 || height == 0)
				return;

			byte[] variableMap = new byte[width * rootSession.BuildControl];

			while (height-- > 0)
			{
				// The offset is subtracted again so the read uses the source's own coordinates for
				// the same destination pixel.
				rootSession.GetSpan(x - rootSession.X - userDataLength, y - rootSession.Y - propStoreMap, width, variableMap, 0);

				// Without a colour space the source is composited at full opacity (255). With one,
				// the bytes are used as coverage for the fill colour.
				if (variableToken.ColorSpace != null)
				{
					FillSpan(variableToken, x, y, variableMap, 0, variableToken.BuildControl, width, generatorAvailable);
				}
				else
				{
					CompositeSpan(variableToken, x, y, variableMap, 0, variableToken.BuildControl, width, 255, generatorAvailable);
				}
				y++;
			}
		}

		static public void CompositeClipped(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, int userDataLength, BoundingBox propStoreMap, byte[] generatorAvailable)
		{
			// The clip rectangle is narrowed to the part that lies inside both surfaces before the
			// extents are taken from it.
			BoundingBox.Intersect(propStoreMap, variableToken.Bounds, ref propStoreMap);

			BoundingBox.Intersect(propStoreMap, rootSession.Bounds, ref propStoreMap);

			int x = propStoreMap.X1;
			int y = propStoreMap.Y1;

			int width = propStoreMap.X2 - propStoreMap.X1;
			int height = propStoreMap.Y2 - propStoreMap.Y1;

			if (width == 0 || height == 0)
				return;

			byte[] variableMap = new byte[width * rootSession.BuildControl];


			while (height-- > 0)
			{
				rootSession.GetSpan(x - rootSession.X, y - rootSession.Y, width, variableMap, 0);

				CompositeSpan(variableToken, x, y, variableMap, 0, variableToken.BuildControl, width, userDataLength, generatorAvailable);

				y++;
			}
		}

		/// <summary>
		/// Fills with a solid colour through a coverage span. Only 4-component and 2-component
		/// destinations are handled; any other count throws.
		/// </summary>
		static public void FillSpan(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, int urlHandle, byte[] propStoreInstance)
		{
			if (captionHandle == 4)
			{
				FillSpanRgba(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle, propStoreInstance);
			}
			else if (captionHandle == 2)
			{
				FillSpanGrayAlpha(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle, propStoreInstance);
			}
			else
				throw new NotImplementedException();
		}

		static public void FillSpanGrayAlpha(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, byte[] urlHandle)
		{
			// Adding the top bit maps 0..255 onto 0..256, so that 255 becomes exactly 256 and ">>
			// 8" acts as a division by 256 with no loss at full value. For example, 255 -> 256,
			// 128 -> 129 and 127 -> 127.
			int la = urlHandle[1] + (urlHandle[1] >> 7);
			int source = urlHandle[0];
			int ta = 0;

			byte[] variableMap = new byte[captionHandle * 2];

			variableToken.GetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, variableMap, 0);

			for (int i = 0; i < captionHandle; i++)
			{
				ta = propStoreMap[generatorAvailable++];

				// Coverage and colour alpha are combined into the same 0..256 range. The result
				// reaches 256 only when both are 255, because (255 + 1) * 256 >> 8 = 256.
				ta = (ta + (ta >> 7)) * la >> 8;

				// Zero coverage leaves the destination byte untouched.
				if (ta > 0)
				{
					if (ta != 256)
					{
						// Linear interpolation from the destination toward the colour: d + (s - d)
						// * t / 256. For example, s = 200, d = 100, t = 128 gives (100 * 128 +
						// 25600) >> 8 = 150.
						variableMap[2 * i] = (byte)(((source - variableMap[2 * i]) * ta + (variableMap[2 * i] << 8)) >> 8);

						// Alpha is interpolated toward fully opaque in the same way.
						variableMap[2 * i + 1] = (byte)(((255 - variableMap[2 * i + 1]) * ta + (variableMap[2 * i + 1] << 8)) >> 8);
					}
					else
					{
						variableMap[2 * i] = (byte)source;
						variableMap[2 * i + 1] = (byte)255;
					}
				}
			}

			variableToken.SetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, variableMap, 0);
		}

		static public void FillSpanRgba(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, byte[] urlHandle)
		{
			int a = urlHandle[3] + (urlHandle[3] >> 7);
			int r = urlHandle[0];
			int g = urlHandle[1];
			int b = urlHandle[2];

			int ta = 0;

			byte[] variableMap = new byte[captionHandle * 4];

			variableToken.GetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, variableMap, 0);

			for (int i = 0; i < captionHandle; i++)
			{
				ta = propStoreMap[generatorAvailable++];

				ta = (ta + (ta >> 7)) * a >> 8;

				if (ta > 0)
				{
					// The largest possible value here is 256, so "< 256" is equivalent to the "!=
					// 256" test used in the 2-component fill.
					if (ta < 256)
					{
						variableMap[4 * i] = (byte)(((r - variableMap[4 * i]) * ta + (variableMap[4 * i] << 8)) >> 8);

						variableMap[4 * i + 1] = (byte)(((g - variableMap[4 * i + 1]) * ta + (variableMap[4 * i + 1] << 8)) >> 8);

						variableMap[4 * i + 2] = (byte)(((b - variableMap[4 * i + 2]) * ta + (variableMap[4 * i + 2] << 8)) >> 8);

						variableMap[4 * i + 3] = (byte)(((255 - variableMap[4 * i + 3]) * ta + (variableMap[4 * i + 3] << 8)) >> 8);
					}
					else
					{
						// At full coverage the colour bytes are copied directly instead of
						// interpolated.
						variableMap[4 * i] = urlHandle[0];
						variableMap[4 * i + 1] = urlHandle[1];
						variableMap[4 * i + 2] = urlHandle[2];
						variableMap[4 * i + 3] = (byte)255;
					}
				}
			}

			variableToken.SetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, variableMap, 0);
		}

		/// <summary>
		/// Dispatch by opacity and component count. At 255 the opaque routines are chosen by 1, 2,
		/// 4 or n components. Between 1 and 254 the scaled routines are used. At 0, or below,
		/// nothing is written.
		/// </summary>
		static public void CompositeSpan(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, int urlHandle, int propStoreInstance, byte[] activeHandler)
		{
			if (propStoreInstance == 255)
			{
				if (captionHandle == 1)
				{
					CompositeOpaqueGray(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle, activeHandler);
				}
				else if (captionHandle == 2)
				{
					CompositeOpaqueGrayAlpha(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle, activeHandler);
				}
				else if (captionHandle == 4)
				{
					CompositeOpaqueRgba(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle, activeHandler);
				}
				else
				{
					CompositeOpaqueAny(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, captionHandle, urlHandle, activeHandler);
				}
			}
			else
				if (propStoreInstance > 0)
			{
				if (captionHandle == 2)
				{
					CompositeScaledGrayAlpha(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle, propStoreInstance, activeHandler);
				}
				else if (captionHandle == 4)
				{
					CompositeScaledRgba(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle, propStoreInstance, activeHandler);
				}
				else
				{
					CompositeScaledAny(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, captionHandle, urlHandle, propStoreInstance, activeHandler);
				}
			}
		}

		static public void CompositeOpaqueGray(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, byte[] urlHandle)
		{
			int ba = 0;
			int j = 0;

			variableToken.GetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, urlHandle, 0);

			while (j < captionHandle)
			{
				// The single component is read as the alpha before the index is advanced.
				ba = ColorMath.Widen(255 - propStoreMap[generatorAvailable]);
				urlHandle[j] = (byte)(propStoreMap[generatorAvailable++] + ColorMath.Scale(urlHandle[j], ba));
				j++;
			}

			variableToken.SetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, urlHandle, 0);
		}

		static public void CompositeOpaqueGrayAlpha(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, byte[] urlHandle)
		{
			int ba = 0;
			int i = 0;

			variableToken.GetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, urlHandle, 0);

			while (i < captionHandle)
			{
				// For 2-component pixels the alpha is the second byte of each pair. It is read
				// before the two increments move the index past it.
				ba = ColorMath.Widen(255 - propStoreMap[generatorAvailable + 1]);

				urlHandle[2 * i] = (byte)(propStoreMap[generatorAvailable++] + ColorMath.Scale(urlHandle[2 * i], ba));
				urlHandle[2 * i + 1] = (byte)(propStoreMap[generatorAvailable++] + ColorMath.Scale(urlHandle[2 * i + 1], ba));
				i++;
			}

			variableToken.SetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, urlHandle, 0);
		}

		static public void CompositeOpaqueRgba(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, byte[] urlHandle)
		{
			int ba = 0;
			int j = 0;
			variableToken.GetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, urlHandle, 0);

			while (j < captionHandle)
			{
				// For 4-component pixels the alpha is the fourth byte. All four channels share the
				// factor computed from it.
				ba = ColorMath.Widen(255 - propStoreMap[generatorAvailable + 3]);
				urlHandle[4 * j] = (byte)(propStoreMap[generatorAvailable++] + ColorMath.Scale(urlHandle[4 * j], ba));
				urlHandle[4 * j + 1] = (byte)(propStoreMap[generatorAvailable++] + ColorMath.Scale(urlHandle[4 * j + 1], ba));
				urlHandle[4 * j + 2] = (byte)(propStoreMap[generatorAvailable++] + ColorMath.Scale(urlHandle[4 * j + 2], ba));
				urlHandle[4 * j + 3] = (byte)(propStoreMap[generatorAvailable++] + ColorMath.Scale(urlHandle[4 * j + 3], ba));

				j++;
			}

			variableToken.SetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, urlHandle, 0);
		}

		static public void CompositeOpaqueAny(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, int urlHandle, byte[] propStoreInstance)
		{
			int ba = 0;
			int k = 0;
			while (urlHandle-- > 0)
			{
				// The last component of each n-component pixel is taken as its alpha.
				ba = ColorMath.Widen(255 - propStoreMap[generatorAvailable + captionHandle - 1]);

				k = 0;

				// The pixel is read into the scratch buffer at offset 128 and the result is
				// written from offset 0. The buffer must therefore hold at least 128 +
				// component-count bytes, and the two areas must not overlap.
				int apm = variableToken.GetPixel(rootSession - variableToken.X, userDataLength - variableToken.Y, propStoreInstance, 128);

				while (k < captionHandle)
				{
					propStoreInstance[k] = (byte)(propStoreMap[generatorAvailable++] + ColorMath.Scale(propStoreInstance[128 + k], ba));
					k++;
				}

				variableToken.SetPixel(rootSession - variableToken.X, userDataLength - variableToken.Y, propStoreInstance, 0);
				rootSession++;
			}
		}

		static public void CompositeScaledGrayAlpha(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, int urlHandle, byte[] propStoreInstance)
		{
			// The opacity is transformed once here, not once per pixel.
			urlHandle = ColorMath.Widen(urlHandle);

			int ba = 0;

			while (captionHandle-- > 0)
			{
				// The per-pixel factor combines the source alpha (second byte) with the
				// transformed opacity.
				ba = ColorMath.Scale(propStoreMap[generatorAvailable + 1], urlHandle);

				int apm = variableToken.GetPixel(rootSession - variableToken.X, userDataLength - variableToken.Y, propStoreInstance, 0);

				propStoreInstance[0] = (byte)ColorMath.Lerp(propStoreMap[generatorAvailable++], propStoreInstance[0], ba);
				propStoreInstance[1] = (byte)ColorMath.Lerp(propStoreMap[generatorAvailable++], propStoreInstance[1], ba);

				variableToken.SetPixel(rootSession - variableToken.X, userDataLength - variableToken.Y, propStoreInstance, 0);
				rootSession++;
			}
		}

		static public void CompositeScaledRgba(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, int urlHandle, byte[] propStoreInstance)
		{
			urlHandle = ColorMath.Widen(urlHandle);

			int ba = 0;

			while (captionHandle-- > 0)
			{
				ba = ColorMath.Scale(propStoreMap[generatorAvailable + 3], urlHandle);
				int apm = variableToken.GetPixel(rootSession - variableToken.X, userDataLength - variableToken.Y, propStoreInstance, 0);

				propStoreInstance[0] = (byte)ColorMath.Lerp(propStoreMap[generatorAvailable++], propStoreInstance[0], ba);
				propStoreInstance[1] = (byte)ColorMath.Lerp(propStoreMap[generatorAvailable++], propStoreInstance[1], ba);
				propStoreInstance[2] = (byte)ColorMath.Lerp(propStoreMap[generatorAvailable++], propStoreInstance[2], ba);
				propStoreInstance[3] = (byte)ColorMath.Lerp(propStoreMap[generatorAvailable++], propStoreInstance[3], ba);

				variableToken.SetPixel(rootSession - variableToken.X, userDataLength - variableToken.Y, propStoreInstance, 0);
				rootSession++;
			}
		}

		static public void CompositeScaledAny(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, int urlHandle, int propStoreInstance, byte[] activeHandler)
		{
			int k = 0;

			// The opacity is transformed once, before the loop.
			propStoreInstance = ColorMath.Widen(propStoreInstance);

			int ba = 0;

			while (urlHandle-- > 0)
			{
				ba = ColorMath.Scale(propStoreMap[generatorAvailable + captionHandle - 1], propStoreInstance);

				k = 0;

				int apm = variableToken.GetPixel(rootSession - variableToken.X, userDataLength - variableToken.Y, activeHandler, 128);

				while (k < captionHandle)
				{
					activeHandler[k] = (byte)ColorMath.Lerp(propStoreMap[generatorAvailable++], activeHandler[128 + k], ba);
					k++;
				}

				variableToken.SetPixel(rootSession - variableToken.X, userDataLength - variableToken.Y, activeHandler, 0);
				rootSession++;
			}
		}

		/// <summary>
		/// Composites the source onto the destination through a third surface that holds a one-byte
		/// mask per pixel. Only the area shared by all three surfaces is processed.
		/// </summary>
		static public void CompositeMasked(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, PdfRenderingSurface userDataLength)
		{
			BoundingBox b = BoundingBox.Intersect(variableToken.Bounds, rootSession.Bounds);

			b = BoundingBox.Intersect(b, userDataLength.Bounds);

			int x = b.X1;
			int y = b.Y1;

			int width = b.X2 - b.X1;
			int height = b.Y2 - b.Y1;

			if (width == 0 || height == 0)
				return;

			int storageInfo = rootSession.BuildControl;

			while (height-- > 0)
			{
				CompositeMaskedSpan(variableToken, rootSession, userDataLength, x, y, storageInfo, width);

				y++;
			}
		}

		/// <summary>
		/// Dispatch by the source component count: 2, 4, or general n.
		/// </summary>
		static public void CompositeMaskedSpan(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, PdfRenderingSurface userDataLength, int propStoreMap, int generatorAvailable, int captionHandle, int urlHandle)
		{
			if (captionHandle == 2)
			{
				CompositeMaskedGrayAlpha(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle);
			}
			else if (captionHandle == 4)
			{
				CompositeMaskedRgba(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, urlHandle);
			}
			else
			{
				CompositeMaskedAny(variableToken, rootSession, userDataLength, propStoreMap, generatorAvailable, captionHandle, urlHandle);
			}
		}

		static public void CompositeMaskedGrayAlpha(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, PdfRenderingSurface userDataLength, int propStoreMap, int generatorAvailable, int captionHandle)
		{
			byte[] cb = new byte[2];
			byte[] bb = new byte[2];
			byte[] sa = new byte[1];

			while (captionHandle-- > 0)
			{
				int apm = rootSession.GetPixel(propStoreMap - rootSession.X, generatorAvailable - rootSession.Y, cb, 0);
				int apm2 = variableToken.GetPixel(propStoreMap - variableToken.X, generatorAvailable - variableToken.Y, bb, 0);
				int apm3 = userDataLength.GetPixel(propStoreMap - userDataLength.X, generatorAvailable - userDataLength.Y, sa, 0);

				int ba = sa[0];

				ba = ColorMath.Widen(ba);

				// The inverse factor is derived from the source alpha after scaling it by the
				// mask, which gives the Over operator with a masked source.
				int ga = ColorMath.Scale(cb[1], ba); ga = 255 - ga;

				ga = ColorMath.Widen(ga);
				// The alpha byte is computed before the colour byte. Both use the source values
				// read for this pixel, so the order does not change the result.
				bb[1] = (byte)ColorMath.ScaleSum(cb[1], ba, bb[1], ga);
				bb[0] = (byte)ColorMath.ScaleSum(cb[0], ba, bb[0], ga);

				variableToken.SetPixel(propStoreMap - variableToken.X, generatorAvailable - variableToken.Y, bb, 0);

				propStoreMap++;
			}
		}

		static public void CompositeMaskedRgba(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, PdfRenderingSurface userDataLength, int propStoreMap, int generatorAvailable, int captionHandle)
		{
			int fa = variableToken.BuildControl;

			byte[] a = new byte[captionHandle * rootSession.BuildControl];
			byte[] b = new byte[captionHandle * fa];
			byte[] sa = new byte[captionHandle];

			rootSession.GetSpan(propStoreMap - rootSession.X, generatorAvailable - rootSession.Y, captionHandle, a, 0);
			int i = 0;

			variableToken.GetSpan(propStoreMap - variableToken.X, generatorAvailable - variableToken.Y, captionHandle, b, 0);
			int m = 0;

			userDataLength.GetSpan(propStoreMap - userDataLength.X, generatorAvailable - userDataLength.Y, captionHandle, sa, 0);
			int n = 0;

			int captionIndex = captionHandle;

			int ga;

			while (captionIndex-- > 0)
			{
				ga = sa[n];

				//retrieve mask and blend

				if (ga > 0)
				{
					//shortcut - 100% mask
					if (ga == 255 && a[i + 3] == 255)
					{
						b[m + 3] = a[i + 3];
						b[m] = a[i];
						b[m + 1] = a[i + 1];
						b[m + 2] = a[i + 2];

					}//source alpha*mask and apply Over operator
					else
					{
						ga = ColorMath.Widen(ga);

						int ba = ColorMath.Scale(a[i + 3], ga); ba = 255 - ba;
						ba = ColorMath.Widen(ba);

						b[m + 3] = (byte)ColorMath.ScaleSum(a[i + 3], ga, b[m + 3], ba);
						b[m] = (byte)ColorMath.ScaleSum(a[i], ga, b[m], ba);
						b[m + 1] = (byte)ColorMath.ScaleSum(a[i + 1], ga, b[m + 1], ba);
						b[m + 2] = (byte)ColorMath.ScaleSum(a[i + 2], ga, b[m + 2], ba);
					}
				}

				// The mask advances one byte per pixel, while both colour buffers advance four
				// bytes per pixel.
				n++;
				i += 4;
				m += 4;
			}

			variableToken.SetSpan(propStoreMap - variableToken.X, generatorAvailable - variableToken.Y, captionHandle, b, 0);
		}

		static public void CompositeMaskedAny(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, PdfRenderingSurface userDataLength, int propStoreMap, int generatorAvailable, int captionHandle, int urlHandle)
		{
			byte[] sa;
			sa = new byte[rootSession.BuildControl];
			byte[] ra;
			ra = new byte[variableToken.BuildControl];
			byte[] beckoningToken = new byte[1];
			int a = 0;

			while (urlHandle-- > 0)
			{
				a = 0;
				int apm = rootSession.GetPixel(propStoreMap - rootSession.X, generatorAvailable - rootSession.Y, sa, 0);
				int apm2 = variableToken.GetPixel(propStoreMap - variableToken.X, generatorAvailable - variableToken.Y, ra, 0);
				int apm3 = userDataLength.GetPixel(propStoreMap - userDataLength.X, generatorAvailable - userDataLength.Y, beckoningToken, 0);

				int ga = beckoningToken[0];

				ga = ColorMath.Widen(ga);
				// The last byte of the source pixel is treated as alpha, whatever the component
				// count.
				int orderData = ColorMath.Scale(sa[sa.Length - 1], ga);

				orderData = 255 - orderData;

				orderData = ColorMath.Widen(orderData);

				while (a < captionHandle)
				{
					ra[a] = (byte)ColorMath.ScaleSum(sa[a], ga, ra[a], orderData);
					a++;
				}

				variableToken.SetPixel(propStoreMap - variableToken.X, generatorAvailable - variableToken.Y, ra, 0);
				propStoreMap++;
			}
		}

		/// <summary>
		/// Composites with a blend mode. Non-separable modes are handled only for 4-component
		/// sources; every other case takes the separable path.
		/// </summary>
		static public void CompositeBlended(PdfRenderingSurface variableToken, PdfRenderingSurface rootSession, int userDataLength, byte[] propStoreMap, PdfBlendMode generatorAvailable)
		{
			BoundingBox b = BoundingBox.Intersect(variableToken.Bounds, rootSession.Bounds);

			int x = b.X1;
			int y = b.Y1;
			int width = b.X2 - b.X1;
			int height = b.Y2 - b.Y1;

			if ((width | height) == 0)
				return;

			byte[] sa = new byte[width * rootSession.BuildControl];

			// This relies on the enum order: every mode from Hue onward is treated as
			// non-separable.
			if (rootSession.BuildControl == 4 && generatorAvailable >= PdfBlendMode.Hue)
			{
				while (height-- > 0)
				{
					rootSession.GetSpan(x - rootSession.X, y - rootSession.Y, width, sa, 0);

					BlendSpanNonSeparable(variableToken, x, y, sa, 0, width, generatorAvailable, propStoreMap);

					y++;
				}
				return;
			}

			while (height-- > 0)
			{
				rootSession.GetSpan(x - rootSession.X, y - rootSession.Y, width, sa, 0);

				BlendSpanSeparable(variableToken, x, y, sa, 0, width, generatorAvailable, propStoreMap);

				y++;
			}
		}

		static public void BlendSpanSeparable(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, PdfBlendMode urlHandle, byte[] propStoreInstance)
		{
			// The last destination component is alpha, so dca is both its index and the number of
			// colour components.
			int ema = variableToken.BuildControl; // dst components number

			variableToken.GetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, propStoreInstance, 0);

			int j = 0;
			int i;

			int dca = ema - 1;

			int pixelCount = captionHandle;

			while (pixelCount-- > 0)
			{
				//alpha
				int sa = propStoreMap[generatorAvailable + dca];
				int da = propStoreInstance[j + dca];
				int a = ColorMath.Multiply(sa, da);

				// Reciprocal in 8.8 fixed point, used to un-premultiply. For example, sa = 128
				// gives 510, and a colour of 64 becomes 64 * 510 >> 8 = 127. A zero alpha gives 0,
				// so the colour becomes 0.
				int isa = sa != 0 ? 0x00FF00 / sa : 0;
				int ida = da != 0 ? 0x00FF00 / da : 0;

				i = 0;
				while (i < dca)
				{
					int scm = (propStoreMap[generatorAvailable + i] * isa) >> 8;
					int dcm = (propStoreInstance[j + i] * ida) >> 8;
					// Any mode not listed below leaves the blend result at 255.
					int bm = 255;

					switch (urlHandle)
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
							// Exclusion: d + s - 2ds.
							bm = dcm + scm - (ColorMath.Multiply(dcm, scm) << 1);
							break;
					}

					// Composite formula: (1 - sa) * dst + (1 - da) * src + a * B, where a is the
					// product of the two alphas and B is the blended colour.
					propStoreInstance[j + i] = (byte)(ColorMath.Multiply(255 - sa, propStoreInstance[j + i]) + ColorMath.Multiply(255 - da, propStoreMap[generatorAvailable + i]) + ColorMath.Multiply(a, bm));

					i++;

				}

				//alpha
				propStoreInstance[j + i] = (byte)(da + sa - a);

				// Both spans advance by the destination component count, so source and destination
				// are assumed to share a layout.
				generatorAvailable += ema;
				j += ema;
			}

			variableToken.SetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, propStoreInstance, 0);
		}

		/// <summary>
		/// Non-separable blending for 4-byte pixels. Bytes 0, 1 and 2 are passed as the third,
		/// second and first colour arguments, and byte 3 is alpha.
		/// </summary>
		static public void BlendSpanNonSeparable(PdfRenderingSurface variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, int captionHandle, PdfBlendMode urlHandle, byte[] propStoreInstance)
		{
			variableToken.GetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, propStoreInstance, 0);

			int j = 0;

			// These hold the blended channels written by the out parameters of whichever mode
			// runs.
			int psy = 255;
			int o = 255;
			int p = 255;

			int pixelCount = captionHandle;

			while (pixelCount-- > 0)
			{
				//alpha
				int sa = propStoreMap[generatorAvailable + 3];
				int da = propStoreInstance[j + 3];
				int a = ColorMath.Multiply(sa, da);

				int isa = sa != 0 ? 0x00FF00 / sa : 0;
				int ida = da != 0 ? 0x00FF00 / da : 0;

				int scrr = (propStoreMap[generatorAvailable + 2] * isa) >> 8;
				int scrg = (propStoreMap[generatorAvailable + 1] * isa) >> 8;
				int scrb = (propStoreMap[generatorAvailable + 0] * isa) >> 8;

				int dcrr = (propStoreInstance[j + 2] * ida) >> 8;
				int dcrg = (propStoreInstance[j + 1] * ida) >> 8;
				int dcrb = (propStoreInstance[j + 0] * ida) >> 8;


				switch (urlHandle)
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
					// Any mode not matched above falls through to Hue.
					default:
						ColorMath.Hue(dcrr, dcrg, dcrb, scrr, scrg, scrb, out psy, out o, out p);
						break;
				}

				propStoreInstance[j + 2] = (byte)(ColorMath.Multiply(255 - sa, propStoreInstance[j + 2]) + ColorMath.Multiply(255 - da, propStoreMap[generatorAvailable + 2]) + ColorMath.Multiply(a, psy));
				propStoreInstance[j + 1] = (byte)(ColorMath.Multiply(255 - sa, propStoreInstance[j + 1]) + ColorMath.Multiply(255 - da, propStoreMap[generatorAvailable + 1]) + ColorMath.Multiply(a, o));
				propStoreInstance[j] = (byte)(ColorMath.Multiply(255 - sa, propStoreInstance[j]) + ColorMath.Multiply(255 - da, propStoreMap[generatorAvailable]) + ColorMath.Multiply(a, p));

				// The alpha is written last, because the channel formulas above still need the
				// original da through its local copy and the unmodified source alpha.
				propStoreInstance[j + 3] = (byte)(da + sa - a);

				generatorAvailable += 4;
				j += 4;

			}

			variableToken.SetSpan(rootSession - variableToken.X, userDataLength - variableToken.Y, captionHandle, propStoreInstance, 0);
		}
	}
}
