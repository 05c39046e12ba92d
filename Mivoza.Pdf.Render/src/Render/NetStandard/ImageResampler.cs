/*
 * Scales a rendering surface onto an integer-aligned destination rectangle with a separable
 * two-pass integer filter. Resample inspects the matrix: a pure scale, or a matrix whose diagonal
 * is zero and whose off-diagonal is not, goes to ResampleSpan with the matching translation and
 * signed sizes, and any other matrix falls back to a plain width×height target. ResampleSpan
 * derives the covering pixel rectangle and fractional offsets, gets per-axis contributor tables
 * from ResampleWeights, then picks a path: a 1×1 source is replicated, a one-row or one-column
 * source is scaled along one axis and copied across the other, and otherwise each needed source
 * row is scaled horizontally into a ring buffer before WriteRow blends buffered rows vertically.
 * Every pass reads one table layout: Records[i] points to destination i's entry of first source
 * index, tap count and that many weights.
 */
using System;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ImageResampler
	{
		public ImageResampler()
		{
		}

		internal static PdfRenderingSurface Resample(PdfRenderingSurface source,
			Mivoza.Pdf.Graphics.PdfMatrix matrix, int offsetX, int offsetY, int width,
			int height, bool flag)
		{
			PdfRenderingSurface result = null;
			// Components below 1e-8 in magnitude count as zero, so tiny rounding noise still
			// selects the axis-aligned paths.
			bool m11Zero = Math.Abs(matrix.M11) < 0.00000001;
			bool m12Zero = Math.Abs(matrix.M12) < 0.00000001;
			bool m21Zero = Math.Abs(matrix.M21) < 0.00000001;
			bool m22Zero = Math.Abs(matrix.M22) < 0.00000001;
			// Scale and translation only: TX, TY give the destination origin and signed M11, M22
			// its size, a negative size mirroring that axis.
			if (!m11Zero & m12Zero & m21Zero)
			{
				if (!m22Zero)
				{
					result = ResampleSpan(source, matrix.TX, matrix.TY, matrix.M11, matrix.M22,
						flag);
					if (result == null) return null;
					// On success the matrix fields are overwritten with the result surface's
					// integer size and origin.
					matrix.M11 = result.Width;
					matrix.M22 = result.Height;
					matrix.TX = result.X;
					matrix.TY = result.Y;
					return result;
				}
			}

			// Axes exchanged: TY and M12 drive the horizontal span, TX and M21 the vertical one,
			// and the results are written back in the same swapped order.
			if (m11Zero & !m12Zero & !m21Zero & m22Zero)
			{
				result = ResampleSpan(source, matrix.TY, matrix.TX, matrix.M12, matrix.M21,
					flag);
				if (result == null) return null;
				matrix.M12 = result.Width;
				matrix.M21 = result.Height;
				matrix.TY = result.X;
				matrix.TX = result.Y;
				return result;
			}

			// Any other matrix: a positive requested size is resampled at the origin without
			// mirroring; otherwise null is returned.
			if (width > 0 && height > 0)
			{
				result = ResampleSpan(source, 0, 0, width, height, flag);
				return result;
			}

			return result;
		}

		/// <summary>
		/// x, y give the destination origin and width, height its signed size, a negative size
		/// mirroring that axis; returns null when a weight table cannot be built.
		/// </summary>
		internal static PdfRenderingSurface ResampleSpan(PdfRenderingSurface source, double x,
			double y, double width, double height, bool flag)
		{
			ResampleFilter filter = ResampleFilter.HermiteFilter;
			ResampleWeights horizontal = null, vertical = null;
			PdfRenderingSurface result = null;
			int[] buffer = null;
			int sourceRow, rowLength, windowRows, destWidth, destHeight, destX, destY;
			bool flipX = width < 0;
			if (flipX)
			{
				width = -width;
				// Mirrored: the span runs from x − width to x and the offset is measured back from
				// ceil(x); x = 6.8, width = −4.5 gives destX = floor(2.3) = 2, right = 7, x = 0.2
				// and destWidth = 7 − 2 = 5.
				destX = (int) Math.Floor((x) - width);
				double right = Math.Ceiling(x);
				destWidth = (int) right;
				x = right - x;
				destWidth -= destX;
			}
			else
			{
				// Example: x = 2.3, width = 4.5 gives destX = 2, fractional x = 0.3 and destWidth
				// = ceil(4.8) = 5, covering device columns 2 through 6.
				destX = (int) Math.Floor(x);
				x -= destX;
				destWidth = (int) Math.Ceiling(x + width);
			}

			bool flipY = height < 0;
			if (flipY)
			{
				height = -height;
				destY = (int) Math.Floor((y) - height);
				destHeight = (int) Math.Ceiling(y) - destY;
			}
			else
			{
				// y is moved to the span's far edge before the shared step below; y = 1.25, height
				// = 3.5 gives destY = 1, y = 4.75 and destHeight = 5 − 1 = 4.
				destY = (int) Math.Floor(y);
				y += height;
				destHeight = (int) Math.Ceiling(y) - destY;
			}

			// Both branches reduce y to ceil(y) − y, so 4.75 becomes 0.25.
			y = Math.Ceiling(y) - y;
			// A one-pixel-wide source has nothing to interpolate horizontally, so no table is
			// built and its column is replicated instead.
			if (source.Width == 1)
			{
				horizontal = null;
			}
			else
			{
				// The horizontal table is built with axis 0 and the vertical with 1; a null table
				// aborts the whole resample.
				horizontal = ResampleWeights.PublishDevice(source.Width, x, width, filter, 0, destWidth,
					source.BuildControl, flipX);
				if (horizontal == null) return null;
			}

			if (source.Height == 1)
			{
				vertical = null;
			}
			else
			{
				vertical = ResampleWeights.PublishDevice(source.Height, y, height, filter, 1,
					destHeight, source.BuildControl, flipY);
				if (vertical == null) return null;
			}

			// The destination surface is created before any pass, so every path below fills this
			// same object.
			result = source.CreateCompatibleSurface(destX, destY, destWidth, destHeight);
			if (vertical == null)
			{
				if (horizontal == null)
				{
					FillSolid(result, source, destWidth, destHeight);
				}
				else
				{
					ScaleHorizontal(result, source, horizontal, source.Width, destHeight);
				}
			}
			else if (horizontal == null)
			{
				ScaleVertical(result, source, vertical, source.Height, destWidth, flipY);
			}
			else
			{
				SampleAccumulator accumulate = null;
				// rowLength is one horizontally scaled row in ints (destination columns ×
				// channels); windowRows such rows form a ring buffer.
				rowLength = horizontal.SaveToolbar * source.BuildControl;
				windowRows = vertical.JoinProcess;
				// The division check keeps rowLength × windowRows within int; if it or rowLength >
				// 0 fails, result is returned as created with nothing written.
				if (rowLength > 0 && windowRows < (int.MaxValue / rowLength))
				{
					buffer = new int[rowLength * windowRows];
					// Channel counts 1, 2 and 4 get specialised accumulators; 3 and every other
					// count use the generic per-channel loop.
					switch (source.BuildControl)
					{
						case 1:
							accumulate = AccumulateOneChannel;
							break;
						case 2:
							accumulate = AccumulateTwoChannels;
							break;
						case 3:
							accumulate = AccumulateChannels;
							break;
						case 4:
							accumulate = AccumulateFourChannels;
							break;
						default:
							accumulate = new SampleAccumulator(AccumulateChannels);

							break;
					}

					// sourceRow persists across destination rows, so each source row is scaled
					// horizontally once even when neighbouring destination rows share it.
					sourceRow = 0;
					var destRow = 0;
					while (destRow < vertical.SaveToolbar)
					{
						var index = vertical.Records[destRow];
						var first = vertical.Records[index++];
						// Fills the ring up to the last source row this destination row needs; row
						// r lands in slot r % windowRows, so with windowRows = 3 row 4 overwrites
						// slot 1. Flipped passes read source rows bottom-up, and r × Width is the
						// pixel index of the row start.
						for (var count = vertical.Records[index++]; sourceRow < (first + count);
							sourceRow++)
							accumulate(buffer, rowLength * (sourceRow % windowRows), source,
								(flipY ? source.Height - 1 - sourceRow : sourceRow) * source.Width, horizontal);

						// Blends the buffered rows with this row's vertical weights into row
						// destRow of result.
						WriteRow(result, destRow * result.Width, buffer, vertical, rowLength, destRow,
							flag);
						destRow++;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Used for a 1×1 source: its single pixel is copied into every destination pixel.
		/// </summary>
		private static void FillSolid(PdfRenderingSurface target, PdfRenderingSurface source, int width,
			int height)
		{
			var pixel = new byte[source.BuildControl];
			source.GetPixel(0, 0, pixel, 0);
			for (var row = 0; row < height; row++)
			for (var column = 0; column < width; column++)
				target.SetPixel(column, row, pixel, 0);
		}

		/// <summary>
		/// Handles a one-row source: builds destination row 0 from the horizontal table, then
		/// copies it to every other row.
		/// </summary>
		private static void ScaleHorizontal(PdfRenderingSurface target, PdfRenderingSurface source, ResampleWeights contributors,
			int sourceWidth, int destHeight)
		{
			var weights = contributors.Records;
			var position = contributors.Records[0];
			// sums has room for 32 channels, the most this pass can hold per pixel.
			var sums = new int[32];
			var channels = contributors.NavigateMemory;
			byte[] pixel = new byte[channels];
			var destIndex = 0;
			int channel;
			// InsertGroup set means mirrored output: entries are written from the last column back
			// to column 0.
			if (contributors.InsertGroup)
			{
				destIndex += contributors.SaveToolbar - 1;
				var remaining = contributors.SaveToolbar;
				while (remaining > 0)
				{
					var sourceIndex = weights[position];
					position++;
					var count = weights[position];
					position++;
					channel = 0;
					while (channel < channels) sums[channel++] = 0;
					while (count-- > 0)
					{
						source.GetNthPixel(sourceIndex, pixel, 0);
						channel = 0;
						while (channel < channels)
						{
							sums[channel] += pixel[channel] * weights[position];
							channel++;
						}

						sourceIndex++;
						position++;
					}

					channel = 0;
					while (channel < channels)
					{
						// The sum is rounded, shifted down 8 bits and clamped to a byte; pixel 200
						// × weight 256 gives (51,200 + 128) >> 8 = 200.
						var value = (sums[channel] + 128) >> 8;
						if (value < 0)
							value = 0;
						else if (value > 255) value = 255;
						pixel[channel] = (byte) value;
						channel++;
					}

					target.SetNthPixel(destIndex, pixel, 0);
					destIndex--;
					remaining--;
				}

				destIndex++;
			}
			else
			{
				var remaining = contributors.SaveToolbar;
				while (remaining > 0)
				{
					var sourceIndex = weights[position];
					position++;
					var count = weights[position];
					position++;
					channel = 0;
					while (channel < channels) sums[channel++] = 0;
					while (count-- > 0)
					{
						source.GetNthPixel(sourceIndex, pixel, 0);
						channel = 0;
						while (channel < channels)
						{
							sums[channel] += pixel[channel] * weights[position];
							channel++;
						}

						sourceIndex++;
						position++;
					}

					channel = 0;
					while (channel < channels)
					{
						var value = (sums[channel] + 128) >> 8;
						if (value < 0)
							value = 0;
						else if (value > 255) value = 255;
						pixel[channel] = (byte) value;
						channel++;
					}

					target.SetNthPixel(destIndex, pixel, 0);
					destIndex++;
					remaining--;
				}
			}

			// Row 0 is read once and copied to rows destHeight − 1 down to 1; destHeight = 4
			// writes rows 3, 2 and 1, and destHeight = 1 copies nothing.
			var row = new byte[target.Width * target.BuildControl];
			target.GetSpan(0, 0, target.Width, row, 0);
			while (--destHeight > 0)
				target.SetSpan(0, destHeight, target.Width, row, 0);
		}

		/// <summary>
		/// Handles a one-column source: each destination row gets one filtered pixel copied across
		/// the whole row; mirroring comes from flip, not from InsertGroup.
		/// </summary>
		private static void ScaleVertical(PdfRenderingSurface target, PdfRenderingSurface source, ResampleWeights contributors,
			int sourceHeight, int destWidth, bool flip)
		{
			var weights = contributors.Records;
			var position = contributors.Records[0];
			var sums = new int[32];
			var channels = source.BuildControl;
			byte[] pixel = new byte[channels];
			var destIndex = 0;
			if (flip)
			{
				// With sourceHeight reduced to H − 1, first index f maps to row H − 1 − f and taps
				// walk upward; H = 10, f = 2 reads rows 7, 6, 5 and on.
				sourceHeight--;
				destWidth--;
				var remaining = contributors.SaveToolbar;
				while (remaining > 0)
				{
					var sourceIndex = weights[position];
					position++;
					var count = weights[position];
					position++;
					sourceIndex = sourceHeight - sourceIndex;
					var channel = 0;
					while (channel < channels) sums[channel++] = 0;
					while (count-- > 0)
					{
						source.GetNthPixel(sourceIndex, pixel, 0);
						channel = 0;
						while (channel < channels)
						{
							sums[channel] += pixel[channel] * weights[position];
							channel++;
						}

						sourceIndex--;
						position++;
					}

					channel = 0;
					while (channel < channels)
					{
						var value = (sums[channel] + 128) >> 8;
						if (value < 0)
							value = 0;
						else if (value > 255) value = 255;
						pixel[channel] = (byte) value;
						channel++;
					}

					target.SetNthPixel(destIndex, pixel, 0);
					destIndex++;
					channel = destWidth;
					while (channel > 0)
					{
						target.GetNthPixel(destIndex - 1, pixel, 0);
						target.SetNthPixel(destIndex, pixel, 0);
						destIndex++;
						channel--;
					}

					remaining--;
				}
			}
			else
			{
				// destWidth becomes the copies after the first pixel; destIndex runs on across
				// rows, so with width 3 row 0 fills indices 0–2 and row 1 starts at 3.
				destWidth--;
				var remaining = contributors.SaveToolbar;
				while (remaining > 0)
				{
					var sourceIndex = weights[position];
					position++;
					var count = weights[position];
					position++;
					var channel = 0;
					while (channel < channels) sums[channel++] = 0;
					while (count-- > 0)
					{
						source.GetNthPixel(sourceIndex, pixel, 0);
						channel = 0;
						while (channel < channels)
						{
							sums[channel] += pixel[channel] * weights[position];
							channel++;
						}

						sourceIndex++;
						position++;
					}

					channel = 0;
					while (channel < channels)
					{
						var value = (sums[channel] + 128) >> 8;
						if (value < 0)
							value = 0;
						else if (value > 255) value = 255;
						pixel[channel] = (byte) value;
						channel++;
					}

					target.SetNthPixel(destIndex, pixel, 0);
					destIndex++;
					channel = destWidth;
					while (channel > 0)
					{
						target.GetNthPixel(destIndex - 1, pixel, 0);
						target.SetNthPixel(destIndex, pixel, 0);
						destIndex++;
						channel--;
					}

					remaining--;
				}
			}
		}

		/// <summary>
		/// Generic horizontal pass for the source row starting at pixel index pixelOffset: writes
		/// per-channel sums of pixel × weight for each destination column into buffer at offset,
		/// unshifted, so WriteRow applies the combined scaling.
		/// </summary>
		private static void AccumulateChannels(int[] buffer, int offset, PdfRenderingSurface source, int pixelOffset,
			ResampleWeights contributors)
		{
			var weights = contributors.Records;
			var position = contributors.Records[0];
			int count, channel, remaining;
			var channels = contributors.NavigateMemory;
			int sourceIndex;
			byte[] pixel = new byte[channels];
			if (contributors.InsertGroup)
			{
				// Mirrored: start at the last column's slot and step back one pixel after each
				// entry.
				offset += (contributors.SaveToolbar - 1) * channels;
				remaining = contributors.SaveToolbar;
				while (remaining > 0)
				{
					sourceIndex = pixelOffset + weights[position++];
					count = weights[position++];
					channel = 0;
					while (channel < channels) buffer[offset + channel++] = 0;
					while (count-- > 0)
					{
						source.GetNthPixel(sourceIndex, pixel, 0);
						channel = channels;
						while (channel > 0)
						{
							// channels − channel runs from 0 up to channels − 1; offset advances
							// per channel and is rewound after each tap, so every tap adds into
							// the same slots.
							buffer[offset++] += pixel[channels - channel] * weights[position];
							channel--;
						}

						sourceIndex++;
						offset -= channels;
						position++;
					}

					offset -= channels;
					remaining--;
				}

				return;
			}

			remaining = contributors.SaveToolbar;
			while (remaining > 0)
			{
				sourceIndex = pixelOffset + weights[position++];
				count = weights[position++];
				channel = 0;
				while (channel < channels)
				{
					buffer[offset + channel] = 0;
					channel++;
				}

				while (count-- > 0)
				{
					source.GetNthPixel(sourceIndex, pixel, 0);
					channel = channels;
					while (channel > 0)
					{
						buffer[offset++] += pixel[channels - channel] * weights[position];
						channel--;
					}

					sourceIndex++;
					offset -= channels;
					position++;
				}

				offset += channels;
				remaining--;
			}
		}

		/// <summary>
		/// One-channel pass: each entry's taps are read in one GetNthPixels call into a scratch
		/// array of NavigateMemory × 1024 bytes, which they must fit.
		/// </summary>
		private static void AccumulateOneChannel(int[] buffer, int offset, PdfRenderingSurface source, int pixelOffset,
			ResampleWeights contributors)
		{
			var weights = contributors.Records;
			var position = contributors.Records[0];
			int count, index, first, sum, remaining;
			var pixels = new byte[contributors.NavigateMemory * 1024];
			if (contributors.InsertGroup)
			{
				// Mirrored: offset starts one past the last column and is decremented before each
				// store, so the first entry lands in the last column.
				offset += contributors.SaveToolbar;
				remaining = contributors.SaveToolbar;
				while (remaining > 0)
				{
					sum = 0;
					index = 0;
					first = weights[position++];
					count = weights[position++];
					source.GetNthPixels(pixelOffset + first, count, pixels, 0);
					while (index < count)
					{
						sum += pixels[index] * weights[position++];
						index++;
					}

					offset--;
					buffer[offset] = sum;
					remaining--;
				}

				return;
			}

			remaining = contributors.SaveToolbar;
			while (remaining > 0)
			{
				sum = 0;
				index = 0;
				first = weights[position++];
				count = weights[position++];
				source.GetNthPixels(pixelOffset + first, count, pixels, 0);
				while (count-- > 0)
				{
					sum += pixels[index] * weights[position++];
					index++;
				}

				buffer[offset++] = sum;
				remaining--;
			}
		}

		/// <summary>
		/// Two-channel pass: the scratch array holds a whole source row, with channel pairs
		/// interleaved at index × 2 and index × 2 + 1.
		/// </summary>
		private static void AccumulateTwoChannels(int[] buffer, int offset, PdfRenderingSurface source, int pixelOffset,
			ResampleWeights contributors)
		{
			var weights = contributors.Records;
			var position = contributors.Records[0];
			int count, index, first, remaining;
			var pixels = new byte[source.BuildControl * source.Width];
			if (contributors.InsertGroup)
			{
				offset += 2 * contributors.SaveToolbar;
				remaining = contributors.SaveToolbar;
				while (remaining > 0)
				{
					var firstSum = 0;
					var secondSum = 0;
					index = 0;
					first = weights[position++];
					count = weights[position++];
					source.GetNthPixels(pixelOffset + first, count, pixels, 0);
					while (index < count)
					{
						firstSum += pixels[index * 2] * weights[position];
						secondSum += pixels[index * 2 + 1] * weights[position];
						position++;
						index++;
					}

					// Going backwards, the second sum is stored before the first so channel order
					// inside each pixel is unchanged.
					offset--;
					buffer[offset] = secondSum;
					offset--;
					buffer[offset] = firstSum;
					remaining--;
				}

				return;
			}

			remaining = contributors.SaveToolbar;
			while (remaining > 0)
			{
				var firstSum = 0;
				var secondSum = 0;
				index = 0;
				first = weights[position++];
				count = weights[position++];
				source.GetNthPixels(pixelOffset + first, count, pixels, 0);
				while (count-- > 0)
				{
					firstSum += pixels[index * 2] * weights[position];
					secondSum += pixels[index * 2 + 1] * weights[position];
					position++;
					index++;
				}

				buffer[offset++] = firstSum;
				buffer[offset++] = secondSum;
				remaining--;
			}
		}

		/// <summary>
		/// Four-channel pass using a scratch array of NavigateMemory × 2048 bytes, with taps
		/// strided by NavigateMemory.
		/// </summary>
		private static void AccumulateFourChannels(int[] buffer, int offset, PdfRenderingSurface source, int pixelOffset,
			ResampleWeights contributors)
		{
			var weights = contributors.Records;
			var position = contributors.Records[0];
			int firstSum, index, count, first, secondSum, thirdSum, fourthSum, remaining;
			var channels = contributors.NavigateMemory;
			var pixels = new byte[channels * 2048];
			if (contributors.InsertGroup)
			{
				offset += 4 * contributors.SaveToolbar;
				remaining = contributors.SaveToolbar;
				while (remaining > 0)
				{
					var zero = 0;
					fourthSum = zero;
					thirdSum = zero;
					secondSum = zero;
					firstSum = zero;
					index = 0;
					first = weights[position++];
					count = weights[position++];
					source.GetNthPixels(pixelOffset + first, count, pixels, 0);
					while (index < count)
					{
						firstSum += pixels[index * channels] * weights[position];
						secondSum += pixels[index * channels + 1] * weights[position];
						thirdSum += pixels[index * channels + 2] * weights[position];
						fourthSum += pixels[index * channels + 3] * weights[position];
						position++;
						index++;
					}

					// Stored from the fourth channel down, keeping channel order within each
					// mirrored pixel.
					offset--;
					buffer[offset] = fourthSum;
					offset--;
					buffer[offset] = thirdSum;
					offset--;
					buffer[offset] = secondSum;
					offset--;
					buffer[offset] = firstSum;
					remaining--;
				}

				return;
			}

			remaining = contributors.SaveToolbar;
			while (remaining > 0)
			{
				fourthSum = 0;
				thirdSum = 0;
				secondSum = 0;
				firstSum = 0;
				index = 0;
				first = weights[position++];
				count = weights[position++];
				source.GetNthPixels(pixelOffset + first, count, pixels, 0);
				while (index < count)
				{
					firstSum += pixels[index * channels] * weights[position];
					secondSum += pixels[index * channels + 1] * weights[position];
					thirdSum += pixels[index * channels + 2] * weights[position];
					fourthSum += pixels[index * channels + 3] * weights[position];
					position++;
					index++;
				}

				buffer[offset++] = firstSum;
				buffer[offset++] = secondSum;
				buffer[offset++] = thirdSum;
				buffer[offset++] = fourthSum;
				remaining--;
			}
		}

		/// <summary>
		/// Vertical pass for one destination row: each of the rowLength buffer values is summed
		/// over count buffered rows, one rowLength apart, times this row's weights; then rowLength
		/// / BuildControl pixels are written from pixelIndex on.
		/// </summary>
		private static void WriteRow(PdfRenderingSurface target, int pixelIndex, int[] buffer,
			ResampleWeights contributors, int rowLength, int row, bool flag)
		{
			var weights = contributors.Records;
			var position = contributors.Records[row];
			var column = 0;
			int count;
			byte[] output = new byte[rowLength];
			var outputIndex = 0;
			// Records[row] points at the entry; skipping its first source index leaves the tap
			// count followed by the weights.
			position++;
			count = weights[position];
			position++;
			for (var remaining = rowLength; remaining > 0; remaining--)
			{
				var index = column;
				var sum = 0;
				var taps = count;
				var weightIndex = position;
				while (taps-- > 0)
				{
					sum += buffer[index] * weights[weightIndex];
					weightIndex++;
					index += rowLength;
				}

				// Both passes carry weights, so the sum drops 16 bits; pixel 200 with weight 256
				// in each pass gives 13,107,200, and (13,107,200 + 32,768) >> 16 = 200.
				sum = (sum + (1 << (16 - 1))) >> 16;
				if (sum < 0)
					sum = 0;
				else if (sum > 255) sum = 255;
				output[outputIndex] = (byte) sum;
				outputIndex++;
				column++;
			}

			target.SetNthPixels(pixelIndex, rowLength / target.BuildControl, output, 0);
		}
	}
}
