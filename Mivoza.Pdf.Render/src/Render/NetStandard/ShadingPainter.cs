/*
 * Rasterises PDF shadings straight into a page bitmap, with one static routine for each form:
 * function-based, axial, radial, free-form triangle mesh and lattice mesh. The single-pass forms
 * invert the device matrix so each destination pixel maps back into shading space. The mesh forms
 * take vertices that ShadingVertexReader has already moved into device space. Axial and radial
 * fills first build a 256-entry colour table. Meshes are cut into triangles and passed to
 * JoinProcess, which interpolates vertex colours row by row. Pixels are written into
 * PdfIntRenderingSurface or PdfByteRenderingSurface bitmaps.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Every member apart from the empty constructor is static, so the routines share no data
	/// between calls.
	/// </summary>
	internal class ShadingPainter
	{
		internal const int nColors = 256;

		public ShadingPainter()
		{
		}

		/// <summary>
		/// Paints a function-based shading. Domain gives the rectangle [x0 x1 y0 y1] on which the
		/// two-input function is evaluated, and pixels that map outside it are left untouched. If
		/// Domain has fewer than four entries, the method returns before drawing anything.
		/// </summary>
		internal static void DisconnectSelection(GraphicShading sh, PdfRenderingSurface dst, PdfMatrix mtx, int fillAlpha)
		{
			PdfCosArray pdfCosArray = sh.CosShading[PdfNames.Domain] as PdfCosArray;
			if (pdfCosArray == null || pdfCosArray.Length < 4)
			{
				return;
			}
			double elementAsNumber = pdfCosArray.GetElementAsNumber(0);
			double elementAsNumber2 = pdfCosArray.GetElementAsNumber(1);
			double elementAsNumber3 = pdfCosArray.GetElementAsNumber(2);
			double elementAsNumber4 = pdfCosArray.GetElementAsNumber(3);
			// The matrix stays the identity when the shading has no Matrix entry; otherwise it is
			// built from that entry's six numbers.
			PdfMatrix pdfMatrix = new PdfMatrix();
			PdfCosArray pdfCosArray2 = sh.CosShading[PdfNames.Matrix] as PdfCosArray;
			if (pdfCosArray2 != null)
			{
				pdfMatrix = new PdfMatrix(pdfCosArray2.GetElementAsNumber(0), pdfCosArray2.GetElementAsNumber(1), pdfCosArray2.GetElementAsNumber(2), pdfCosArray2.GetElementAsNumber(3), pdfCosArray2.GetElementAsNumber(4), pdfCosArray2.GetElementAsNumber(5));
			}
			// Combining the inverse of the device matrix with the inverse of the shading Matrix
			// lets one TransformPoint per pixel carry a device pixel straight back into
			// function-domain coordinates.
			PdfMatrix pdfMatrix2 = new PdfMatrix(mtx);
			pdfMatrix2.Invert();
			PdfMatrix pdfMatrix3 = new PdfMatrix(pdfMatrix);
			pdfMatrix3.Invert();
			pdfMatrix2.Multiply(pdfMatrix3, true);
			int width = dst.Width;
			int height = dst.Height;
			double[] colorComponents = new double[2];
			double[] rgb;
			// Bytes 0 to 2 are read as red, green and blue after conversion, and byte 3 keeps the
			// fill alpha for the byte-surface copy below.
			byte[] rgb2 = new byte[4] { 0, 0, 0, (byte)fillAlpha };
			if (dst is PdfIntRenderingSurface pdfIntRenderingSurface)
			{
				int[] bitmap = pdfIntRenderingSurface.Bitmap;
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++)
					{
						// Each pixel is sampled at its integer corner (j, i), not at its centre.
						float x = j;
						float y = i;
						pdfMatrix2.TransformPoint(ref x, ref y);
						// The bounds are inclusive, so a point lying exactly on a Domain edge is
						// still painted.
						if (!((double)x < elementAsNumber) && !((double)x > elementAsNumber2) && !((double)y < elementAsNumber3) && !((double)y > elementAsNumber4))
						{
							colorComponents[0] = x;
							colorComponents[1] = y;
							rgb = sh.CalculateColor(colorComponents);
							sh.ColorSpace.ConvertToRgb(rgb, 0, rgb2, 0);
							// The pixel is packed as 0xAARRGGBB. For example, alpha 255 with RGB
							// (10, 20, 30) gives 0xFF0A141E, which is negative as an int but keeps
							// the intended bits.
							bitmap[i * width + j] = (fillAlpha << 24) + (rgb2[0] << 16) + (rgb2[1] << 8) + rgb2[2];
						}
					}
				}
			}
			else if (dst is PdfByteRenderingSurface pdfByteRenderingSurface)
			{
				byte[] bitmap2 = pdfByteRenderingSurface.Bitmap;
				for (int k = 0; k < height; k++)
				{
					for (int l = 0; l < width; l++)
					{
						float x2 = l;
						float y2 = k;
						pdfMatrix2.TransformPoint(ref x2, ref y2);
						if (!((double)x2 < elementAsNumber) && !((double)x2 > elementAsNumber2) && !((double)y2 < elementAsNumber3) && !((double)y2 > elementAsNumber4))
						{
							colorComponents[0] = x2;
							colorComponents[1] = y2;
							rgb = sh.CalculateColor(colorComponents);
							sh.ColorSpace.ConvertToRgb(rgb, 0, rgb2, 0);
							// Byte surfaces store four bytes per pixel in R, G, B, A order, copied
							// from rgb2 in one block.
							Buffer.BlockCopy(rgb2, 0, bitmap2, (k * width + l) * 4, 4);
						}
					}
				}
			}
		}

		/// <summary>
		/// Paints an axial shading. Each pixel is projected onto the axis from (x0, y0) to (x1, y1)
		/// in Coords, and that projection selects one of 256 precomputed colours. If Coords has
		/// fewer than four entries, the method returns at once; Domain defaults to [0 1].
		/// </summary>
		internal static void BatchBuildMenu(GraphicShading sh, PdfRenderingSurface dst, PdfMatrix mtx, int fillAlpha)
		{
			PdfCosArray pdfCosArray = sh.CosShading[PdfNames.Coords] as PdfCosArray;
			if (pdfCosArray == null || pdfCosArray.Length < 4)
			{
				return;
			}
			double elementAsNumber = pdfCosArray.GetElementAsNumber(0);
			double elementAsNumber2 = pdfCosArray.GetElementAsNumber(1);
			double elementAsNumber3 = pdfCosArray.GetElementAsNumber(2);
			double elementAsNumber4 = pdfCosArray.GetElementAsNumber(3);
			double num = 0.0;
			double num2 = 1.0;
			PdfCosArray pdfCosArray2 = sh.CosShading[PdfNames.Domain] as PdfCosArray;
			if (pdfCosArray2 != null && pdfCosArray2.Length > 1)
			{
				num = pdfCosArray2.GetElementAsNumber(0);
				num2 = pdfCosArray2.GetElementAsNumber(1);
			}
			int width = dst.Width;
			int height = dst.Height;
			// These are the axis vector (dx, dy) and its squared length. Dividing the projection
			// by the squared length makes the parameter 0 at the start point and 1 at the end
			// point.
			double num3 = elementAsNumber3 - elementAsNumber;
			double num4 = elementAsNumber4 - elementAsNumber2;
			double num5 = num3 * num3 + num4 * num4;
			PdfMatrix pdfMatrix = new PdfMatrix(mtx);
			pdfMatrix.Invert();
			Array array = null;
			int num6 = 0;
			int num7 = 0;
			int num8 = 0;
			int num9 = 0;
			// These are the channel offsets inside each four-byte table entry. For int bitmaps,
			// the memory order B, G, R, A reads back as 0xAARRGGBB on a little-endian machine, the
			// same packing the function-based fill uses. Byte bitmaps use R, G, B, A.
			if (dst is PdfIntRenderingSurface pdfIntRenderingSurface)
			{
				array = pdfIntRenderingSurface.Bitmap;
				num9 = 3;
				num6 = 2;
				num7 = 1;
				num8 = 0;
			}
			else if (dst is PdfByteRenderingSurface pdfByteRenderingSurface)
			{
				num6 = 0;
				num7 = 1;
				num8 = 2;
				num9 = 3;
				array = pdfByteRenderingSurface.Bitmap;
			}
			if (array != null)
			{
				double[] colorComponents = new double[1];
				double[] rgb;
				// The lookup table holds 256 four-byte pixels laid out so that one
				// Buffer.BlockCopy moves a finished pixel into either bitmap type.
				byte[] array2 = new byte[1024];
				byte[] rgb2 = new byte[3];
				for (int i = 0; i < 256; i++)
				{
					// Entry i samples t = t0 + (t1 - t0) * i / 256, so with Domain [0 1] entry 128
					// samples 0.5.
					colorComponents[0] = (num2 - num) * (double)i / 256.0 + num;
					rgb = sh.CalculateColor(colorComponents);
					sh.ColorSpace.ConvertToRgb(rgb, 0, rgb2, 0);
					array2[4 * i + num9] = (byte)fillAlpha;
					array2[4 * i + num6] = rgb2[0];
					array2[4 * i + num7] = rgb2[1];
					array2[4 * i + num8] = rgb2[2];
				}
				for (int j = 0; j < height; j++)
				{
					for (int k = 0; k < width; k++)
					{
						float x = k;
						float y = j;
						pdfMatrix.TransformPoint(ref x, ref y);
						// The projection is scaled to 0..255 and truncated toward zero. For
						// example, Coords [0 0 100 0] and a pixel mapping to (50, 0) give 50 * 100
						// / 10000 = 0.5, so index 127.
						int num10 = (int)(((double)(x - elementAsNumber) * num3 + (double)(y - elementAsNumber2) * num4) / num5 * 255.0);
						// Points before the start or past the end are skipped unless the matching
						// Extend flag is set, in which case they take the end colour. Index 256 is
						// reached only once the projection is at least 256/255, so points just
						// beyond the end still fall in entry 255.
						if (num10 < 0)
						{
							if (!sh.Extend[0])
							{
								continue;
							}
							num10 = 0;
						}
						else if (num10 >= 256)
						{
							if (!sh.Extend[1])
							{
								continue;
							}
							num10 = 255;
						}
						// The byte offset (row * width + column) * 4 works for both bitmaps
						// because Buffer.BlockCopy counts bytes even when the target is the int
						// array.
						Buffer.BlockCopy(array2, num10 * 4, array, (j * width + k) * 4, 4);
					}
				}
			}
		}

		/// <summary>
		/// Paints a radial shading between circle (x0, y0, r0) and circle (x1, y1, r1) from Coords.
		/// For each pixel it solves for the parameter s whose interpolated circle passes through
		/// that pixel, then looks s up in a 256-entry colour table. If Coords has fewer than six
		/// entries, the method returns at once; Domain defaults to [0 1].
		/// </summary>
		internal static void ConnectRegistry(GraphicShading sh, PdfRenderingSurface dst, PdfMatrix mtx, int fillAlpha)
		{
			PdfCosArray pdfCosArray = sh.CosShading[PdfNames.Coords] as PdfCosArray;
			if (pdfCosArray == null || pdfCosArray.Length < 6)
			{
				return;
			}
			double elementAsNumber = pdfCosArray.GetElementAsNumber(0);
			double elementAsNumber2 = pdfCosArray.GetElementAsNumber(1);
			double elementAsNumber3 = pdfCosArray.GetElementAsNumber(2);
			double elementAsNumber4 = pdfCosArray.GetElementAsNumber(3);
			double elementAsNumber5 = pdfCosArray.GetElementAsNumber(4);
			double elementAsNumber6 = pdfCosArray.GetElementAsNumber(5);
			double num = 0.0;
			double num2 = 1.0;
			PdfCosArray pdfCosArray2 = sh.CosShading[PdfNames.Domain] as PdfCosArray;
			if (pdfCosArray2 != null && pdfCosArray2.Length > 1)
			{
				num = pdfCosArray2.GetElementAsNumber(0);
				num2 = pdfCosArray2.GetElementAsNumber(1);
			}
			// This is the coefficient a = |c1 - c0|^2 - (r1 - r0)^2 of a*s^2 + b*s + c = 0, where
			// the circle at s has centre c0 + s(c1 - c0) and radius r0 + s(r1 - r0). It does not
			// depend on the pixel, so it is computed once.
			double num3 = (elementAsNumber - elementAsNumber4) * (elementAsNumber - elementAsNumber4) + (elementAsNumber2 - elementAsNumber5) * (elementAsNumber2 - elementAsNumber5) - (elementAsNumber3 - elementAsNumber6) * (elementAsNumber3 - elementAsNumber6);
			int width = dst.Width;
			int height = dst.Height;
			PdfMatrix pdfMatrix = new PdfMatrix(mtx);
			pdfMatrix.Invert();
			bool flag = false;
			// The flag is set when the start circle is larger and the centre distance, truncated
			// to an int, is less than r0 - r1, meaning the end circle lies inside the start
			// circle. It changes which root is preferred below.
			if (elementAsNumber3 > elementAsNumber6 && (int)Math.Sqrt((elementAsNumber - elementAsNumber4) * (elementAsNumber - elementAsNumber4) + (elementAsNumber2 - elementAsNumber5) * (elementAsNumber2 - elementAsNumber5)) < elementAsNumber3 - elementAsNumber6)
			{
				flag = true;
			}
			Array array = null;
			int num4 = 0;
			int num5 = 0;
			int num6 = 0;
			int num7 = 0;
			if (dst is PdfIntRenderingSurface pdfIntRenderingSurface)
			{
				array = pdfIntRenderingSurface.Bitmap;
				num7 = 3;
				num4 = 2;
				num5 = 1;
				num6 = 0;
			}
			else if (dst is PdfByteRenderingSurface pdfByteRenderingSurface)
			{
				num4 = 0;
				num5 = 1;
				num6 = 2;
				num7 = 3;
				array = pdfByteRenderingSurface.Bitmap;
			}
			if (array != null)
			{
				// The fill uses the same 256-entry colour table and channel layout as the axial
				// fill.
				double[] colorComponents = new double[1];
				double[] rgb;
				byte[] array2 = new byte[1024];
				byte[] rgb2 = new byte[3];
				for (int i = 0; i < 256; i++)
				{
					colorComponents[0] = (num2 - num) * (double)i / 256.0 + num;
					rgb = sh.CalculateColor(colorComponents);
					sh.ColorSpace.ConvertToRgb(rgb, 0, rgb2, 0);
					array2[4 * i + num7] = (byte)fillAlpha;
					array2[4 * i + num4] = rgb2[0];
					array2[4 * i + num5] = rgb2[1];
					array2[4 * i + num6] = rgb2[2];
				}
				for (int j = 0; j < height; j++)
				{
					for (int k = 0; k < width; k++)
					{
						float x = k;
						float y = j;
						pdfMatrix.TransformPoint(ref x, ref y);
						// These are b and c of the quadratic for this pixel: b = -2((p - c0)·(c1 -
						// c0) + r0(r1 - r0)) and c = |p - c0|^2 - r0^2.
						double num8 = -2.0 * ((double)(x - elementAsNumber) * (elementAsNumber4 - elementAsNumber) + (double)(y - elementAsNumber2) * (elementAsNumber5 - elementAsNumber2) + elementAsNumber3 * (elementAsNumber6 - elementAsNumber3));
						double num9 = (double)(x - elementAsNumber) * (double)(x - elementAsNumber) + (double)(y - elementAsNumber2) * (double)(y - elementAsNumber2) - elementAsNumber3 * elementAsNumber3;
						double num10;
						// When a is 0 the equation is linear and s = -c / b. The negative-radius
						// check further down is not applied on this branch.
						if (num3 == 0.0)
						{
							num10 = (0.0 - num9) / num8;
						}
						else
						{
							// A negative discriminant means no interpolated circle passes through
							// the pixel, so the pixel stays unpainted.
							double num11 = num8 * num8 - 4.0 * num3 * num9;
							if (num11 < 0.0)
							{
								continue;
							}
							double num12 = Math.Sqrt(num11);
							double num13;
							double num14;
							// The roots are ordered so num13 is the smaller and num14 the larger,
							// whatever the sign of a. For example, concentric circles at the
							// origin with r0 = 0 and r1 = 100 give a = -10000. A pixel at (50, 0)
							// then has b = 0 and c = 2500, the roots are -0.5 and 0.5, s = 0.5 and
							// the index is 127.
							if (num3 > 0.0)
							{
								num13 = (0.0 - num8 - num12) / (2.0 * num3);
								num14 = (0.0 - num8 + num12) / (2.0 * num3);
							}
							else
							{
								num14 = (0.0 - num8 - num12) / (2.0 * num3);
								num13 = (0.0 - num8 + num12) / (2.0 * num3);
							}
							// When the end circle lies inside the start circle, the smaller root
							// wins unless it falls before 0 without Extend[0]. Otherwise the
							// larger root wins unless it falls past 1 without Extend[1].
							if (flag)
							{
								if (num13 < 0.0 && !sh.Extend[0])
								{
									num10 = num14;
								}
								else
								{
									num10 = num13;
								}
							}
							else if (num14 > 1.0 && !sh.Extend[1])
							{
								num10 = num13;
							}
							else
							{
								num10 = num14;
							}
							// A root whose interpolated radius is negative gives no real circle,
							// so the pixel is skipped.
							if (elementAsNumber3 + num10 * (elementAsNumber6 - elementAsNumber3) < 0.0)
							{
								continue;
							}
						}
						// s becomes a table index as in the axial fill: below 0, or from 256
						// upward, the pixel is either skipped or clamped to the end colour
						// depending on Extend.
						int num15 = (int)(num10 * 255.0);
						if (num15 < 0)
						{
							if (!sh.Extend[0])
							{
								continue;
							}
							num15 = 0;
						}
						if (num15 >= 256)
						{
							if (!sh.Extend[1])
							{
								continue;
							}
							num15 = 255;
						}
						Buffer.BlockCopy(array2, num15 * 4, array, (j * width + k) * 4, 4);
					}
				}
			}
		}

		/// <summary>
		/// Paints a free-form triangle mesh in which each vertex record carries an edge flag
		/// deciding how the new vertex joins the previous triangle. The reader must accept the
		/// shading first. Vertices are then read until its stream has no more data, and each
		/// assembled triangle is filled straight away.
		/// </summary>
		internal static void UpdateActivator(GraphicShading sh, PdfRenderingSurface dst, PdfMatrix mtx, int fillAlpha)
		{
			ShadingVertexReader conditionQueue = new ShadingVertexReader();
			if (!conditionQueue.FreePlugin(sh))
			{
				return;
			}
			// This array is a sliding window holding the current triangle's three vertices.
			RgbMeshVertex[] array = new RgbMeshVertex[3]
			{
				new RgbMeshVertex(),
				new RgbMeshVertex(),
				new RgbMeshVertex()
			};
			while (!conditionQueue.SortTextFile)
			{
				RgbMeshVertex vertex = new RgbMeshVertex();
				int num = conditionQueue.AttachStub(vertex, mtx);
				// Flag 0 starts a new triangle from this vertex and the next two records, whose
				// own flags are read but ignored.
				if (num == 0)
				{
					array[0] = vertex;
					for (int i = 1; i < 3; i++)
					{
						conditionQueue.AttachStub(array[i], mtx);
					}
				}
				else
				{
					// Flag 1 keeps the previous triangle's last two vertices, giving (vb, vc,
					// new). Flag 2, and also flag 3 because the flag is masked to two bits, keeps
					// the first and last, giving (va, vc, new).
					if (num == 1)
					{
						array[0] = array[1];
					}
					array[1] = array[2];
					array[2] = vertex;
				}
				JoinProcess(dst, fillAlpha, array);
			}
		}

		/// <summary>
		/// Paints a lattice-form mesh with VerticesPerRow vertices in each row, joining every row
		/// to the one before it with two triangles per cell. Counts below 2 or above int.MaxValue /
		/// 2 are rejected, so twice the count cannot overflow.
		/// </summary>
		internal static void DisposeSymbol(GraphicShading sh, PdfRenderingSurface dst, PdfMatrix mtx, int fillAlpha)
		{
			int num = (int)sh.CosShading.GetKeyValueAsNumber(PdfNames.VerticesPerRow, 0.0);
			if (num < 2 || num > int.MaxValue / 2)
			{
				return;
			}
			ShadingVertexReader conditionQueue = new ShadingVertexReader();
			if (conditionQueue.FreePlugin(sh))
			{
				int total = num * 2;
				// The array holds two rows but starts at no more than 1024 slots and doubles as
				// slots are filled. Only the first row is read here, so if the stream ends during
				// that row, the method returns before the array grows much past the vertices
				// actually read.
				RgbMeshVertex[] array = new RgbMeshVertex[Math.Min(total, 1024)];
				for (int i = 0; i < total; i++)
				{
					if (i == array.Length)
					{
						Array.Resize(ref array, (int)Math.Min((long)array.Length * 2, total));
					}
					array[i] = new RgbMeshVertex();
					if (i < num && !conditionQueue.HideServer(array, i, 1, mtx))
					{
						return;
					}
				}
				// num2 picks the half of the array that holds the previous row. The next row is
				// read into the other half, then num2 flips, so rows alternate without copying.
				// For example, with 3 vertices per row the first pass reads into slots 3..5 and
				// draws (1,3,0), (1,3,4), (2,4,1) and (2,4,5); the next pass reads into slots
				// 0..2.
				int num2 = 0;
				while (true)
				{
					int num3 = num2 * num;
					int num4 = (1 - num2) * num;
					// The loop stops when a full next row cannot be read, so a partly read row is
					// never drawn.
					if (!conditionQueue.HideServer(array, num4, num, mtx))
					{
						break;
					}
					RgbMeshVertex[] array2 = new RgbMeshVertex[3];
					for (int j = 1; j < num; j++)
					{
						array2[0] = array[num3 + j];
						array2[1] = array[num4 + j - 1];
						array2[2] = array[num3 + j - 1];
						JoinProcess(dst, fillAlpha, array2);
						array2[2] = array[num4 + j];
						JoinProcess(dst, fillAlpha, array2);
					}
					num2 = 1 - num2;
				}
			}
		}

		/// <summary>
		/// Finds where the edge (qx, qy)-(rx, ry) crosses scanline y. A horizontal edge never
		/// counts, the y range includes both ends, and x is interpolated linearly. For example,
		/// edge (0, 0)-(10, 20) at y = 5 gives x = 2.5.
		/// </summary>
		private static bool SaveToolbar(int y, double qx, double qy, double rx, double ry, ref double x)
		{
			if (ry == qy)
			{
				return false;
			}
			if (ry < qy)
			{
				if ((double)y < ry || (double)y > qy)
				{
					return false;
				}
			}
			else if ((double)y < qy || (double)y > ry)
			{
				return false;
			}
			x = qx + (rx - qx) * (double)(y - qy) / (ry - qy);
			return true;
		}

		/// <summary>
		/// Fills one triangle with linearly interpolated colour. For each scanline it finds where
		/// two edges cross, interpolates the vertex colours (doubles in 0..1) to those crossings,
		/// then steps the colour across the span between them.
		/// </summary>
		private static void JoinProcess(PdfRenderingSurface dst, int fillAlpha, RgbMeshVertex[] triangle)
		{
			double y = triangle[0].y;
			double num = triangle[0].y;
			for (int i = 1; i < 3; i++)
			{
				if (y > triangle[i].y)
				{
					y = triangle[i].y;
				}
				if (num < triangle[i].y)
				{
					num = triangle[i].y;
				}
			}
			// A triangle of zero height covers no scanlines, so it is dropped.
			if (y == num)
			{
				return;
			}
			// The scanline range runs from the floor of the lowest y to the ceiling of the
			// highest, clamped to the bitmap's rows.
			int num2 = (int)Math.Floor(y);
			int num3 = (int)Math.Ceiling(num);
			if (num2 < 0)
			{
				num2 = 0;
			}
			int width = dst.Width;
			int height = dst.Height;
			byte[] array = new byte[4];
			double[] array2 = new double[3];
			double[] array3 = new double[3];
			double[] array4 = new double[3];
			double[] array5 = new double[3];
			Array array6 = null;
			int num4 = 0;
			int num5 = 0;
			int num6 = 0;
			int num7 = 0;
			if (dst is PdfIntRenderingSurface pdfIntRenderingSurface)
			{
				array6 = pdfIntRenderingSurface.Bitmap;
				num7 = 3;
				num4 = 2;
				num5 = 1;
				num6 = 0;
			}
			else if (dst is PdfByteRenderingSurface pdfByteRenderingSurface)
			{
				num4 = 0;
				num5 = 1;
				num6 = 2;
				num7 = 3;
				array6 = pdfByteRenderingSurface.Bitmap;
			}
			// Alpha is fixed for the whole triangle; only the colour channels change from pixel to
			// pixel.
			array[num7] = (byte)fillAlpha;
			if (num3 >= height)
			{
				num3 = height - 1;
			}
			for (int j = num2; j <= num3; j++)
			{
				int num8 = 0;
				for (int k = 0; k < 3; k++)
				{
					RgbMeshVertex vertex = triangle[k];
					RgbMeshVertex vertex2 = triangle[(k + 1) % 3];
					if (SaveToolbar(j, vertex.x, vertex.y, vertex2.x, vertex2.y, ref array2[num8]))
					{
						// The colour at the crossing is interpolated along the edge by the same
						// fraction of the edge's height used for x.
						array3[num8] = vertex.r + (vertex2.r - vertex.r) * (double)(j - vertex.y) / (vertex2.y - vertex.y);
						array4[num8] = vertex.g + (vertex2.g - vertex.g) * (double)(j - vertex.y) / (vertex2.y - vertex.y);
						array5[num8] = vertex.b + (vertex2.b - vertex.b) * (double)(j - vertex.y) / (vertex2.y - vertex.y);
						num8++;
					}
				}
				// A row is filled only when exactly two edges are met.
				if (num8 != 2)
				{
					continue;
				}
				int num9;
				int num10;
				int num11;
				// num11 records which crossing is leftmost so the colour gradient runs left to
				// right, and the span is widened outward to whole columns.
				if (array2[0] < array2[1])
				{
					num9 = (int)Math.Floor(array2[0]);
					num10 = (int)Math.Ceiling(array2[1]);
					num11 = 0;
				}
				else
				{
					num9 = (int)Math.Floor(array2[1]);
					num10 = (int)Math.Ceiling(array2[0]);
					num11 = 1;
				}
				int num12 = num9;
				int num13 = num10;
				// The span is clamped to the bitmap width, but the unclamped start num9 still
				// anchors the colour ramp, so a span cut at column 0 begins partway along its
				// gradient.
				if (num12 < 0)
				{
					num12 = 0;
				}
				if (num13 > width)
				{
					num13 = width;
				}
				// These are the per-column colour steps. When both crossings round to the same
				// column the span is empty, so the step produced by dividing by zero is never
				// used.
				double num14 = (array3[num11 ^ 1] - array3[num11]) / (double)(num10 - num9);
				double num15 = (array4[num11 ^ 1] - array4[num11]) / (double)(num10 - num9);
				double num16 = (array5[num11 ^ 1] - array5[num11]) / (double)(num10 - num9);
				double num17 = array3[num11] + (double)(num12 - num9) * num14;
				double num18 = array4[num11] + (double)(num12 - num9) * num15;
				double num19 = array5[num11] + (double)(num12 - num9) * num16;
				for (int l = num12; l < num13; l++)
				{
					// The step is added before each write, so even the first pixel is one step
					// past the left crossing's colour.
					num17 += num14;
					num18 += num15;
					num19 += num16;
					// Components in 0..1 are scaled to bytes with rounding; for example, 0.5
					// becomes 128.
					array[num4] = (byte)(num17 * 255.0 + 0.5);
					array[num5] = (byte)(num18 * 255.0 + 0.5);
					array[num6] = (byte)(num19 * 255.0 + 0.5);
					Buffer.BlockCopy(array, 0, array6, (j * width + l) * 4, 4);
				}
			}
		}
	}
}
