/*
 * Converts a gray surface with one byte per pixel into a black-and-white surface with one bit per
 * pixel. The base DisposeSymbol does nothing; each subclass decides per pixel whether to set the
 * destination bit. The subclasses use a fixed threshold, a tiled matrix of thresholds, or a
 * threshold of 128 that spreads each pixel's error to later pixels through a coefficient matrix.
 * Bits are written most significant first, in rows padded to whole bytes. Bits are only ever set,
 * so unset pixels read as zero only if the destination starts cleared.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
	public abstract class PdfBinarizationFilter
	{
		protected PdfBinarizationFilter()
		{ }

		internal virtual void DisposeSymbol(PdfByteRenderingSurface source, PdfBlackWhiteRenderingSurface destination)
		{ }
	}


	public class PdfErrorDiffusionDitheringFilter : PdfBinarizationFilter
	{
		private byte threshold;
		private int[][] diffusionMatrix;
		/// <summary>
		/// Every share in SaveToolbar is divided by this sum, so a matrix whose entries sum to zero
		/// makes that division fail.
		/// </summary>
		private int coefficientSum;


		private PdfErrorDiffusionDitheringFilter()
		{
			threshold = 128;
		}

		protected PdfErrorDiffusionDitheringFilter(int[][] coefficients) : this()
		{
			this.diffusionMatrix = coefficients;
			this.coefficientSum = 0;
			for (int row = 0; row < coefficients.Length; row++)
			{
			    for (int column = 0; column < coefficients[row].Length; column++)
			    {
			        coefficientSum += coefficients[row][column];
			    }
			}
		}

		internal override void DisposeSymbol(PdfByteRenderingSurface source, PdfBlackWhiteRenderingSurface destination)
		{
			int width;
			int height;
			byte white = 0;

			byte gray = 0;
			byte noise = 0;
			int error = 0;

			// bitPerPixel is the destination row stride in bytes; for example, a width of 10 gives
			// 2.
			int bitPerPixel = (destination.width + 7)/8;

			for (height = 0; height < source.height; height++)
			{
				for (width = 0; width < source.width; width++)
				{
					gray = source.Bitmap[height*source.width + width];
					// A pixel at or above 128 sets its bit and carries error gray - 255, which is
					// never positive; a darker pixel carries its own value. So 200 carries -55 and
					// 60 carries 60.
					if (gray >= threshold)
					{
						noise = 1;
						error = gray - 255;
					}
					else
					{
						noise = 0;
						error = gray;
					}

					// The error is added into source.Bitmap in place before later pixels are read,
					// so the filter changes the source surface.
					SaveToolbar(error, source.Bitmap, width, height, source.width,
					             source.height);

					if (noise == 1)
					{
						// Column x lands in byte x / 8 of the row at bit 7 - x % 8, so x = 10 sets
						// mask 0x20 in byte 1.
						white = destination.Bitmap[height*bitPerPixel + width/8];
						white = (byte) (white | (noise << (7 - (width%8))));
						destination.Bitmap[height*bitPerPixel + width/8] = white;
					}
				}
			}
		}

		/// <summary>
		/// The first matrix row feeds pixels to the right of x on the same row. Each later matrix
		/// row r feeds image row y + r, starting at x - length / 2. Each share is error *
		/// coefficient / coefficientSum with integer truncation, clamped to 0..255, and cells past
		/// either side are skipped. With the Sierra Lite matrix and error 100, (x+1, y) gets +50,
		/// and (x-1, y+1) and (x, y+1) get +25 each.
		/// </summary>
		internal void SaveToolbar(int error, byte[] pixels, int x, int y, int width, int height)
		{
			int value;
			var coefficients = this.diffusionMatrix[0];
			int diffX = 1;

			for (int xCountIndex = 0, coefficentsLength = coefficients.Length; xCountIndex < coefficentsLength; xCountIndex++)
			{
				if (x + diffX >= width)
				{
					break;
				}

				value = pixels[y*width + x + diffX] +
						error*coefficients[xCountIndex]/this.coefficientSum;
				value = value < 0 ? 0 : value > 255 ? 255 : value;

				pixels[y*width + x + diffX] = (byte) value;
				diffX++;
			}

			for (int cutCountIndex = 1; cutCountIndex < this.diffusionMatrix.Length; cutCountIndex++)
			{
				if (y + cutCountIndex >= height)
				{
					break;
				}
				y++;

				coefficients = this.diffusionMatrix[cutCountIndex];

				int coefficientIndex = 0;
				int coefficentsLength = coefficients.Length;
				int diffXCounter = -(int)(coefficentsLength >> 1);

				for (; coefficientIndex < coefficentsLength; coefficientIndex++)
				{
					if (x + diffXCounter >= width)
					{
						break;
					}
					if (x + diffXCounter >= 0)
					{
						value = pixels[y*width + x + diffXCounter] +
								error*coefficients[coefficientIndex]/this.coefficientSum;
						value = value < 0 ? 0 : value > 255 ? 255 : value;
						pixels[y*width + x + diffXCounter] = (byte) value;
					}
					diffXCounter++;
				}
			}
		}
	}

	public class PdfOrderedDitheringFilter : PdfBinarizationFilter
	{
		protected byte[,] matrix;
		private int matrixRows;
		private int matrixColumns;

		public PdfOrderedDitheringFilter()
		{
			matrix = new byte[,]
			               	{
			               		{15, 143, 47, 175},
			               		{207, 79, 239, 111},
			               		{63, 191, 31, 159},
			               		{255, 127, 223, 95}
			               	};
			matrixRows = 4;
			matrixColumns = 4;
		}

		/// <summary>
		/// The caller's array is kept by reference, so later changes to it affect this filter; the
		/// row and column counts come from its dimensions.
		/// </summary>
		internal PdfOrderedDitheringFilter(byte[,] ditherMatrix)
		{
			matrix = ditherMatrix;
			matrixRows = ditherMatrix.GetLength(0);
			matrixColumns = ditherMatrix.GetLength(1);
		}

		internal override void DisposeSymbol(PdfByteRenderingSurface source, PdfBlackWhiteRenderingSurface destination)
		{
			int width;
			int height;
			byte white = 0;

			byte noise = 0;

			int bitPerPixel = (destination.width + 7)/8;

			for (height = 0; height < source.height; height++)
			{
				for (width = 0; width < source.width; width++)
				{
					// A pixel sets its bit when it is at least the matrix entry at (row % rows,
					// column % columns); with the default matrix, pixel (0, 0) needs 15 or more,
					// and the pixel in row 3, column 0 needs 255.
					noise =
						(byte)
						(source.Bitmap[height*source.width + width] <
						 matrix[height%matrixRows, width%matrixColumns]
						 	? 0
						 	: 1);
					if (noise == 1)
					{
						white = destination.Bitmap[height*bitPerPixel + width/8];
						white = (byte)(white | (noise << (7 - (width % 8))));
						destination.Bitmap[height * bitPerPixel + width / 8] = white;
					}
				}
			}
		}
	}

	public class PdfSierraLiteDitheringFilter : PdfErrorDiffusionDitheringFilter
	{
		/// <summary>
		/// The weights sum to 4, so half the error goes right and a quarter goes to each of the
		/// cells below-left and directly below.
		/// </summary>
		public PdfSierraLiteDitheringFilter() : base(new[]{ new []{2}, new []{1,1} })
		{
		}
	}

	public class PdfThresholdFilter : PdfBinarizationFilter
	{
		private byte threshold;


		public PdfThresholdFilter(byte threshold)
		{
			this.threshold = threshold;
		}

		internal override void DisposeSymbol(PdfByteRenderingSurface source, PdfBlackWhiteRenderingSurface destination)
		{
			int width;
			int height;
			byte white = 0;

			byte noise = 0;

			int bitPerPixel = (destination.width + 7) / 8;

			for (height = 0; height < source.height; height++)
			{
				for (width = 0; width < source.width; width++)
				{
					// Values at or above threshold set the bit, so threshold 0 sets every pixel
					// and 255 sets only pixels equal to 255.
					noise = (byte)(source.Bitmap[height * source.width + width] < threshold ? 0 : 1);
					if (noise == 1)
					{
						white = destination.Bitmap[height * bitPerPixel + width / 8];
						white = (byte)(white | (noise << (7 - (width % 8))));
						destination.Bitmap[height * bitPerPixel + width / 8] = white;
					}
				}
			}
		}
	}
}
