/*
 * Holds two helpers for image decoding. LzwState is a mutable holder of LZW decoding state: a code
 * table, a byte sequence buffer, the current, previous and next codes, code size, early-change
 * value and a finished flag. PaneToken reads JPEG 2000 streams through BitMiracle.Jpeg2k, either
 * for the header facts alone or to decode pixels into a PdfImageStream as interleaved bytes.
 */
namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Has no logic of its own; callers read and write every field through its properties.
	/// </summary>
	internal class LzwState
	{
		private bool variableToken;

		private int rootSession;

		private int userDataLength;

		private int propStoreMap;

		private int generatorAvailable;

		private int captionHandle;

		private LzwTableEntry[] urlHandle;

		private byte[] propStoreInstance;

		private int activeHandler;

		private int parentQuery;

		internal LzwState()
		{
			// Every slot is filled with an entry object up front, so callers can change entries in
			// place without null checks; Table has no setter, so this array is never replaced.
			this.urlHandle = new LzwTableEntry[8192];
			for (int i = 0; i < this.urlHandle.Length; i++)
			{
				this.urlHandle[i] = new LzwTableEntry();
			}
			// Sequence is fixed at 4097 bytes, so callers must keep SequencePosition and
			// SequenceLength inside it.
			this.propStoreInstance = new byte[4097];
		}

		internal bool Finished
		{
			get
			{
				return this.variableToken;
			}
			set
			{
				this.variableToken = value;
			}
		}

		internal int EarlyChange
		{
			get
			{
				return this.rootSession;
			}
			set
			{
				this.rootSession = value;
			}
		}

		internal int CodeSize
		{
			get
			{
				return this.userDataLength;
			}
			set
			{
				this.userDataLength = value;
			}
		}

		internal int Code
		{
			get
			{
				return this.propStoreMap;
			}
			set
			{
				this.propStoreMap = value;
			}
		}

		internal int PreviousCode
		{
			get
			{
				return this.generatorAvailable;
			}
			set
			{
				this.generatorAvailable = value;
			}
		}

		internal int NextCode
		{
			get
			{
				return this.captionHandle;
			}
			set
			{
				this.captionHandle = value;
			}
		}

		internal LzwTableEntry[] Table
		{
			get
			{
				return this.urlHandle;
			}
		}

		internal byte[] Sequence
		{
			get
			{
				return this.propStoreInstance;
			}
		}

		internal int SequencePosition
		{
			get
			{
				return this.activeHandler;
			}
			set
			{
				this.activeHandler = value;
			}
		}

		internal int SequenceLength
		{
			get
			{
				return this.parentQuery;
			}
			set
			{
				this.parentQuery = value;
			}
		}
	}
}
namespace Mivoza.Pdf.NetStandard
{
	using Jpeg2k = BitMiracle.Jpeg2k;
	using System;
	using System.IO;
	using Mivoza.Pdf.Core;

	internal class PaneToken
	{
		public PaneToken()
		{
		}

		/// <summary>
		/// Reads only width, height and the component count from the header, and decodes no pixels;
		/// the finally block disposes the image even if reading a property throws.
		/// </summary>
		internal void ToggleToolbox(Stream input, out int width, out int height, out int components)
		{
			Jpeg2k.LicenseManager.SetLicense("YOUR-LICENSE-KEY", "licensing@vendor.example");
			Jpeg2k.J2kImage image = new Jpeg2k.J2kImage(input);
			try
			{
				Jpeg2k.J2kDecodingOptions decodingOptions = new Jpeg2k.J2kDecodingOptions();
				decodingOptions.UpsampleComponents = true;
				width = image.Width;
				height = image.Height;
				components = image.ComponentsInfo.Count;
			}
			finally
			{
				if (image != null)
				{
					image.Dispose();
				}
			}
		}

		/// <summary>
		/// Starts from a 1 by 1 stream, so unless the caller's width and height already match the
		/// image and the stream is nonempty, the other overload replaces its strips.
		/// </summary>
		internal PdfImageStream DisconnectSelection(Stream input, bool dropAlpha, ref int width, ref int height)
		{
			PdfImageStream output = new PdfImageStream(1, 1);
			this.DisconnectSelection(input, output, dropAlpha, ref width, ref height);
			return output;
		}

		/// <summary>
		/// The ref width and height act as a cache check: when they equal the image size and output
		/// is nonempty, the existing strips are reused; otherwise both are overwritten with the
		/// image size.
		/// </summary>
		internal void DisconnectSelection(Stream input, PdfImageStream output, bool dropAlpha, ref int width, ref int height)
		{
			Jpeg2k.LicenseManager.SetLicense("YOUR-LICENSE-KEY", "licensing@vendor.example");
			Jpeg2k.J2kOpenOptions openOptions = new Jpeg2k.J2kOpenOptions();
			openOptions.IgnoreColorInformation = true;
			using (Jpeg2k.J2kImage image = new Jpeg2k.J2kImage(input, openOptions))
			{
				Jpeg2k.J2kDecodingOptions decodingOptions = new Jpeg2k.J2kDecodingOptions
				{
					UpsampleComponents = true
				};
				int componentCount = image.ComponentsInfo.Count;
				Jpeg2k.J2kColorSpace colorSpace = image.ColorSpace;
				// When the count is one more than the color space's base count, dropAlpha trims
				// the trailing component, so Srgb with 4 components reads only the first 3 planes;
				// other color spaces keep their count.
				switch (colorSpace)
				{
				case Jpeg2k.J2kColorSpace.Srgb:
					if (componentCount == 4 & dropAlpha)
					{
						componentCount = 3;
					}
					break;
				case Jpeg2k.J2kColorSpace.Cmyk:
					if (componentCount == 5 & dropAlpha)
					{
						componentCount = 4;
					}
					break;
				case Jpeg2k.J2kColorSpace.Gray:
					if (componentCount == 2 & dropAlpha)
					{
						componentCount = 1;
					}
					break;
				}
				if (width != image.Width || height != image.Height || output.Length == 0L)
				{
					width = image.Width;
					height = image.Height;
					// For example, a 100 by 50 RGB image gives 300 bytes per row and a 300 by 50
					// template; checked throws OverflowException instead of wrapping.
					int stripWidth = checked(width * componentCount);
					checked((long)stripWidth * height).ToString();
					PdfImageStream template = new PdfImageStream(stripWidth, height);
					output.SetStrips(stripWidth, height, template.Strips);
				}
				try
				{
					Jpeg2k.J2kImageData imageData = image.Decode(decodingOptions);
					Jpeg2k.J2kPixels[] pixels = new Jpeg2k.J2kPixels[componentCount];
					int index;
					for (index = 0; index < pixels.Length; index++)
					{
						pixels[index] = imageData.Components[index].GetPixels();
					}
					int pixelCount = pixels[0].Count;
					int component = 0;
					byte[] buffer = output.Strips[0];
					int position = 0;
					// Writes all samples to Strips[0] in component order within each pixel, R, G,
					// B, R, and so on; the first component's count drives the loop, and the byte
					// cast keeps each sample's low 8 bits.
					for (int pixel = 0; pixel < pixelCount; pixel++)
					{
						component = 0;
						for (; component < pixels.Length; component++)
						{
							buffer[position++] = (byte)pixels[component][pixel];
						}
					}
				}
				catch
				{
					throw;
				}
				// Grows the stream length if it is short, then rewinds to zero so readers start at
				// the first pixel.
				int totalLength = checked(width * height * image.ComponentsInfo.Count);
				if (output.Length < totalLength)
				{
					output.SetLength(totalLength);
				}
				output.Position = 0L;
			}
		}
	}
}
