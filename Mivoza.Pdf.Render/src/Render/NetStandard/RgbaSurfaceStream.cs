/*
 * Exposes rendered surfaces as byte streams, so pixels can be copied out in chunks of any size.
 * RgbaSurfaceStream fixes the length at 4 bytes per pixel and writes the image row by row. Its
 * subclasses map a stream position onto a byte bitmap, a packed int bitmap, or a 3-byte bitmap
 * that gets a constant 255 as its fourth byte. RgbRawStream exposes a 3-byte bitmap unchanged.
 * Each Read clamps count to the bytes left, advances position by the amount returned, and returns
 * 0 at the end.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System;
using System.IO;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Base for streams that expose a rendered surface as 4 bytes per pixel; length holds
	/// the total byte length, e.g. a 100 x 50 surface gives 20000.
	/// </summary>
	internal abstract class RgbaSurfaceStream : SurfaceStream
	{
		internal RgbaSurfaceStream(PdfRenderingSurface surface)
			: base(surface)
		{
			this.length = surface.width * surface.height * 4;
		}


		/// <summary>
		/// Reads height row-sized chunks from the current Position and then restores Position, so
		/// the call leaves the stream where it was; if Position is past 0, the last chunks come
		/// back short or empty.
		/// </summary>
		public override void WriteTo(Stream stream)
		{
			var buffer = new byte[this.sourceSurface.width * 4];
			var height = this.sourceSurface.height;
			var position = this.Position;
			while (height-- > 0)
			{
				var read = this.Read(buffer, 0, buffer.Length);
				stream.Write(buffer, 0, read);
			}
			this.Position = position;
		}
	}

	internal class RgbaByteToRgbaStream : RgbaSurfaceStream
	{
		internal RgbaByteToRgbaStream(PdfRgbaByteRenderingSurface surface) : base(surface)
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (this.length == 0 || this.position == this.length)
			{
				return 0;
			}

			var read = (int) Math.Min(this.length - this.position, count);
			count = read;

			var surface = this.sourceSurface as PdfRgbaByteRenderingSurface;
			Array.Copy(surface.Bitmap, (int) this.position, buffer, offset, count);

			this.position += read;
			return read;
		}

		/// <summary>
		/// Writes the whole bitmap from byte 0 in one call, ignoring Position and leaving it
		/// unchanged.
		/// </summary>
		public override void WriteTo(Stream stream)
		{
			var surface = this.sourceSurface as PdfRgbaByteRenderingSurface;
			stream.Write(surface.Bitmap, 0, (int) this.Length);
		}
	}


	internal class RgbaIntToRgbaStream : RgbaSurfaceStream
	{
		/// <summary>
		/// byteIndex and pixelIndex follow the read position, so a read may stop in the middle of a
		/// pixel and the next one resumes there.
		/// </summary>
		private byte[] shifts;
		private int byteIndex;
		private int pixelIndex;

		internal RgbaIntToRgbaStream(PdfRgbaIntRenderingSurface surface) : base(surface)
		{
			byteIndex = pixelIndex = 0;
			shifts = new byte[] { 24, 16, 8, 0 };
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (this.length == 0 || this.position == this.length)
			{
				return 0;
			}

			var read = (int) Math.Min(this.length - this.position, count);
			count = read;

			var surface = this.sourceSurface as PdfRgbaIntRenderingSurface;
			// Both indices are recomputed from position: position 6 maps to pixel 1, byte 2, and
			// shifts[2] selects bits 8 to 15, so the top byte of each int comes out first.
			pixelIndex = (int) (this.position / 4);
			byteIndex = (int) (this.position % 4);

			while (count > 0)
			{
				buffer[offset] = (byte) ((surface.Bitmap[pixelIndex] >> shifts[byteIndex]) & 0xFF);

				byteIndex++;
				if (byteIndex == 4)
				{
					byteIndex = 0;
					pixelIndex++;
				}
				count--;
				offset++;
			}
			this.position += read;
			return read;
		}
	}

	internal class RgbRawStream : RawSurfaceStream
	{
		internal RgbRawStream(PdfRgbRenderingSurface surface) : base(surface)
		{
			// Length counts 3 bytes per pixel, so a 100 x 50 surface gives 15000, and Read copies
			// bitmap bytes unchanged.
			this.length = surface.width * surface.height * 3;
		}


		public override int Read(byte[] buffer, int offset, int count)
		{
			if (this.length == 0 || this.position == this.length)
			{
				return 0;
			}

			var read = (int) Math.Min(this.length - this.position, count);
			var surface = this.sourceSurface as PdfRgbRenderingSurface;
			Array.Copy(surface.Bitmap, (int) this.position, buffer, offset, read);

			this.position += read;
			return read;
		}
	}

	internal class RgbToRgbaStream : RgbaSurfaceStream
	{
		internal RgbToRgbaStream(PdfRgbRenderingSurface surface) : base(surface)
		{ }

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (this.length == 0 || this.position == this.length)
			{
				return 0;
			}

			var read = (int) Math.Min(this.length - this.position, count);
			count = read;

			// Output position / 4 is the pixel, whose bytes start at 3 times that index: position
			// 9 gives pixel 2 at bitmap byte 6 and channel 1, so Bitmap[7] is returned. Channel 3
			// has no source byte and is always 255.
			var imagePos = (int) (this.position/4)*3;
			var channel = (int) (this.position%4);

			var surface = this.sourceSurface as PdfRgbRenderingSurface;

			// Writes one byte at a time, so a read may start and end mid-pixel.
			while (count > 0)
			{
				buffer[offset] = channel == 3 ? (byte) 255 : surface.Bitmap[imagePos + channel];

				channel++;
				if (channel == 4)
				{
					channel = 0;
					imagePos += 3;
				}
				count--;
				offset++;
			}

			this.position += read;
			return read;
		}
	}
}
