using System;
using System.IO;
using System.IO.Compression;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Stream filters: Flate (zlib format, RFC 1950, with its Adler-32 check) through
	/// System.IO.Compression, and the decoding chain of stream objects.
	/// </summary>
	internal static class PdfStreamFilters
	{
		/// <summary>
		/// Compresses the whole input (from position 0 when it can seek) into a new stream.
		/// </summary>
		internal static PdfBlockStream Compress(Stream input)
		{
			PdfBlockStream output = new PdfBlockStream();
			Compress(input, output);
			output.Position = 0;
			return output;
		}

		/// <summary>
		/// Compresses the input into the output in zlib format and returns the compressed size.
		/// </summary>
		internal static int Compress(Stream input, Stream output)
		{
			if (input.CanSeek)
			{
				input.Position = 0;
			}

			long start = output.Position;
			// zlib header: deflate with a 32K window (0x78), default level (0x9C).
			output.WriteByte(0x78);
			output.WriteByte(0x9C);

			uint a = 1, b = 0;
			byte[] buffer = new byte[65536];
			using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
			{
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					for (int i = 0; i < read; i++)
					{
						a = (a + buffer[i]) % 65521;
						b = (b + a) % 65521;
					}
					deflate.Write(buffer, 0, read);
				}
			}
			// an empty input gets a final empty block, which the deflate stream may not write
			if (output.Position == start + 2)
			{
				output.WriteByte(0x03);
				output.WriteByte(0x00);
			}

			uint adler = (b << 16) | a;
			output.WriteByte((byte)(adler >> 24));
			output.WriteByte((byte)(adler >> 16));
			output.WriteByte((byte)(adler >> 8));
			output.WriteByte((byte)adler);

			return (int)(output.Position - start);
		}

		/// <summary>
		/// Decompresses zlib (or raw deflate) data read from the input's current position. Data
		/// cut short yields what could be decoded.
		/// </summary>
		internal static PdfBlockStream Decompress(Stream input)
		{
			PdfBlockStream output = new PdfBlockStream();
			int first = input.ReadByte();
			int second = input.ReadByte();
			bool zlibHeader = (first >= 0) && (second >= 0) && ((first & 0x0F) == 8) && ((((first << 8) | second) % 31) == 0);
			if (!zlibHeader && input.CanSeek)
			{
				input.Seek(-Math.Min(2, input.Position), SeekOrigin.Current);
			}

			byte[] buffer = new byte[65536];
			try
			{
				using (DeflateStream inflate = new DeflateStream(input, CompressionMode.Decompress, true))
				{
					int read;
					while ((read = inflate.Read(buffer, 0, buffer.Length)) > 0)
					{
						output.Write(buffer, 0, read);
					}
				}
			}
			catch (InvalidDataException)
			{
				// Damaged or truncated data: keep what was decoded so far.
			}

			output.Position = 0;
			return output;
		}

		/// <summary>
		/// Applies the stream's /Filter chain (with /DecodeParms) to its data. Decoding stops
		/// before an image filter (DCT, JPX, CCITT, JBIG2), whose data stays encoded.
		/// </summary>
		internal static PdfStream DecodeStream(PdfCosStream stream, PdfStream data)
		{
			PdfCosObject filterObject = stream[PdfNames.Filter];
			PdfCosObject parmsObject = stream[PdfNames.DecodeParms];
			PdfCosArray filters = filterObject as PdfCosArray;
			PdfCosArray parms = parmsObject as PdfCosArray;
			int count = filters != null ? filters.Length : (filterObject is PdfCosName ? 1 : 0);

			PdfStream current = data.Clone();
			for (int i = 0; i < count; i++)
			{
				PdfCosName filter = (filters != null ? filters[i] : filterObject) as PdfCosName;
				PdfCosDictionary decodeParms = (parms != null ? (i < parms.Length ? parms[i] : null) : (i == 0 ? parmsObject : null)) as PdfCosDictionary;
				string name = filter != null ? filter.Value : "";
				switch (name)
				{
					case "/FlateDecode":
					case "/Fl":
						current = Predict(Decompress(current), decodeParms);
						break;
					case "/ASCIIHexDecode":
					case "/AHx":
						current = DecodeAsciiHex(current);
						break;
					case "/ASCII85Decode":
					case "/A85":
						current = DecodeAscii85(current);
						break;
					case "/RunLengthDecode":
					case "/RL":
						current = DecodeRunLength(current);
						break;
					case "/DCTDecode":
					case "/DCT":
					case "/JPXDecode":
					case "/CCITTFaxDecode":
					case "/CCF":
					case "/JBIG2Decode":
						current.Position = 0;
						return current;
					default:
						throw new PdfUnsupportedDataException("Unsupported stream filter " + name + ".");
				}
			}

			current.Position = 0;
			return current;
		}

		/// <summary>
		/// Collects the filters of an image stream and their decode parameters (a null entry where a
		/// filter has none). Inline images may use the abbreviated keys /F and /DP.
		/// </summary>
		internal static void GetImageFilters(PdfCosStream imageObject, PdfCosArray filters, PdfCosArray filterParams)
		{
			PdfCosObject filterObject = imageObject[PdfNames.Filter] ?? imageObject[PdfNames.F];
			PdfCosObject parmsObject = imageObject[PdfNames.DecodeParms] ?? imageObject[PdfNames.DP];
			PdfCosArray filterArray = filterObject as PdfCosArray;
			PdfCosArray parmsArray = parmsObject as PdfCosArray;

			if (filterArray != null)
			{
				for (int i = 0; i < filterArray.Length; i++)
				{
					filters.Add(filterArray[i]);
					filterParams.Add(parmsArray != null && i < parmsArray.Length ? parmsArray[i] : PdfCosNull.Instance);
				}
			}
			else if (filterObject is PdfCosName)
			{
				filters.Add(filterObject);
				filterParams.Add(parmsObject is PdfCosDictionary ? parmsObject : PdfCosNull.Instance);
			}
		}

		/// <summary>
		/// Runs the image data through its filters and returns the samples. JPEG data is decoded
		/// only when decodeJpeg is set; otherwise it, and the other image codecs' data (JPX, CCITT,
		/// JBIG2), is returned still encoded. width and height are updated from a decoded JPEG.
		/// </summary>
		internal static PdfImageStream DecodeImageData(PdfStream data, PdfCosArray filters, PdfCosArray filterParams, bool decodeJpeg, bool inlineImage, bool noSMaskInData, int scanLineLength, ref int width, ref int height)
		{
			PdfStream current = data;
			if (!inlineImage)
			{
				current.Position = 0;
			}
			current = current.Clone();
			current.Position = 0;
			if (inlineImage)
			{
				// Inline image data runs from the stream position to the white space before EI;
				// the stream is left on that white space for the parser's EI scan.
				current = new PdfBlockStream();
				for (int b = data.ReadByte(); b != -1; b = data.ReadByte())
				{
					long end = data.Position - 1;
					if (PdfSyntaxHelper.IsWhiteSpace(b) && data.ReadByte() == 'E' && data.ReadByte() == 'I' && (data.Peek() == -1 || PdfSyntaxHelper.IsWhiteSpace(data.Peek())))
					{
						data.Position = end;
						break;
					}
					data.Position = end + 1;
					current.WriteByte((byte)b);
				}
				current.Position = 0;
			}

			for (int i = 0; i < filters.Length; i++)
			{
				PdfCosName filter = filters[i] as PdfCosName;
				PdfCosDictionary decodeParms = filterParams[i] as PdfCosDictionary;
				string name = filter != null ? filter.Value : "";
				bool stop = false;
				switch (name)
				{
					case "/FlateDecode":
					case "/Fl":
						current = Predict(Decompress(current), decodeParms);
						break;
					case "/ASCIIHexDecode":
					case "/AHx":
						current = DecodeAsciiHex(current);
						break;
					case "/ASCII85Decode":
					case "/A85":
						current = DecodeAscii85(current);
						break;
					case "/RunLengthDecode":
					case "/RL":
						current = DecodeRunLength(current);
						break;
					case "/DCTDecode":
					case "/DCT":
						if (decodeJpeg)
						{
							current = DecodeJpeg(current, ref width, ref height);
						}
						stop = true;
						break;
					default:
						stop = true;
						break;
				}
				current.Position = 0;
				if (stop)
				{
					break;
				}
			}

			byte[] samples = current.ToArray();
			int stride = scanLineLength > 0 ? scanLineLength : samples.Length;
			int rows = stride > 0 ? Math.Max(1, (samples.Length + stride - 1) / stride) : 1;
			PdfImageStream imageStream = new PdfImageStream(stride, rows);
			imageStream.Write(samples, 0, samples.Length);
			imageStream.Position = 0;
			return imageStream;
		}

		/// <summary>
		/// Decodes JPEG data to interleaved 8-bit samples (BitMiracle.LibJpeg.NET).
		/// </summary>
		private static PdfStream DecodeJpeg(PdfStream input, ref int width, ref int height)
		{
			input.Position = 0;
			BitMiracle.LibJpeg.Classic.jpeg_decompress_struct decompressor = new BitMiracle.LibJpeg.Classic.jpeg_decompress_struct();
			decompressor.jpeg_stdio_src(new MemoryStream(input.ToArray()));
			decompressor.jpeg_read_header(true);
			decompressor.jpeg_start_decompress();
			width = decompressor.Output_width;
			height = decompressor.Output_height;
			int rowLength = decompressor.Output_width * decompressor.Output_components;
			byte[][] row = new byte[1][] { new byte[rowLength] };
			PdfBlockStream output = new PdfBlockStream();
			while (decompressor.Output_scanline < decompressor.Output_height)
			{
				decompressor.jpeg_read_scanlines(row, 1);
				output.Write(row[0], 0, rowLength);
			}
			decompressor.jpeg_finish_decompress();
			output.Position = 0;
			return output;
		}

		/// <summary>
		/// Reverses the predictor named by the decode parameters and writes the rows to the output.
		/// </summary>
		internal static void DecodePredictor(PdfStream input, PdfCosDictionary decodeParms, PdfStream output)
		{
			PdfBlockStream data = input as PdfBlockStream;
			if (data == null)
			{
				data = new PdfBlockStream();
				input.Position = 0;
				input.CopyTo(data);
			}
			data.Position = 0;
			PdfStream result = Predict(data, decodeParms);
			result.Position = 0;
			result.CopyTo(output);
		}

		/// <summary>
		/// Undoes the PNG row filters of an Adam7 interlaced image and writes the full image rows,
		/// left to right and top to bottom, to the output. Pixels are whole bytes (bytesPerPixel).
		/// </summary>
		internal static PdfBlockStream DecodeAdam7(PdfStream input, int width, int height, int bytesPerPixel, PdfStream output)
		{
			int[] startX = { 0, 4, 0, 2, 0, 1, 0 };
			int[] startY = { 0, 0, 4, 0, 2, 0, 1 };
			int[] stepX = { 8, 8, 4, 4, 2, 2, 1 };
			int[] stepY = { 8, 8, 8, 4, 4, 2, 2 };

			input.Position = 0;
			MemoryStream source = new MemoryStream();
			input.CopyTo(source);
			byte[] data = source.ToArray();

			int bitsPerPixel = bytesPerPixel * 8;
			int fullRowLength = (width * bitsPerPixel + 7) / 8;
			byte[] image = new byte[fullRowLength * height];
			int pos = 0;

			for (int pass = 0; pass < 7; pass++)
			{
				int passWidth = (width - startX[pass] + stepX[pass] - 1) / stepX[pass];
				int passHeight = (height - startY[pass] + stepY[pass] - 1) / stepY[pass];
				if (passWidth <= 0 || passHeight <= 0)
				{
					continue;
				}
				int rowLength = (passWidth * bitsPerPixel + 7) / 8;
				byte[] previous = new byte[rowLength];
				byte[] current = new byte[rowLength];
				for (int row = 0; row < passHeight && pos + rowLength < data.Length + 1; row++)
				{
					int type = data[pos++];
					Array.Copy(data, pos, current, 0, Math.Min(rowLength, data.Length - pos));
					pos += rowLength;
					for (int i = 0; i < rowLength; i++)
					{
						int left = i >= bytesPerPixel ? current[i - bytesPerPixel] : 0;
						int up = previous[i];
						int upLeft = i >= bytesPerPixel ? previous[i - bytesPerPixel] : 0;
						switch (type)
						{
							case 1: current[i] = (byte)(current[i] + left); break;
							case 2: current[i] = (byte)(current[i] + up); break;
							case 3: current[i] = (byte)(current[i] + ((left + up) >> 1)); break;
							case 4:
								int p = left + up - upLeft;
								int pa = Math.Abs(p - left), pb = Math.Abs(p - up), pc = Math.Abs(p - upLeft);
								current[i] = (byte)(current[i] + ((pa <= pb && pa <= pc) ? left : (pb <= pc ? up : upLeft)));
								break;
						}
					}

					// Each pixel of the pass row goes to its place in the full image.
					int y = startY[pass] + row * stepY[pass];
					for (int x = 0; x < passWidth; x++)
					{
						int targetX = startX[pass] + x * stepX[pass];
						for (int bit = 0; bit < bitsPerPixel; bit++)
						{
							int sourceBit = x * bitsPerPixel + bit;
							int value = (current[sourceBit >> 3] >> (7 - (sourceBit & 7))) & 1;
							int targetBit = targetX * bitsPerPixel + bit;
							if (value != 0)
							{
								image[y * fullRowLength + (targetBit >> 3)] |= (byte)(0x80 >> (targetBit & 7));
							}
						}
					}

					byte[] swap = previous;
					previous = current;
					current = swap;
				}
			}

			output.Write(image, 0, image.Length);
			PdfBlockStream result = new PdfBlockStream();
			result.Write(image, 0, image.Length);
			result.Position = 0;
			return result;
		}

		/// <summary>
		/// Reverses a PNG (Predictor 10-15) or TIFF (Predictor 2, 8 bits) predictor.
		/// </summary>
		private static PdfStream Predict(PdfBlockStream data, PdfCosDictionary decodeParms)
		{
			int predictor = decodeParms != null ? decodeParms.GetKeyValueAsInt(PdfNames.Predictor, 1) : 1;
			if (predictor <= 1)
			{
				return data;
			}

			int colors = decodeParms.GetKeyValueAsInt(PdfNames.Colors, 1);
			int bits = decodeParms.GetKeyValueAsInt(PdfNames.BitsPerComponent, 8);
			int columns = decodeParms.GetKeyValueAsInt(PdfNames.Columns, 1);
			int bytesPerPixel = Math.Max(1, (colors * bits + 7) / 8);
			int rowLength = (colors * bits * columns + 7) / 8;
			byte[] input = data.ToArray();
			PdfBlockStream output = new PdfBlockStream();

			if (predictor == 2)
			{
				for (int row = 0; row + rowLength <= input.Length; row += rowLength)
				{
					if (bits == 8)
					{
						for (int i = bytesPerPixel; i < rowLength; i++)
						{
							input[row + i] = (byte)(input[row + i] + input[row + i - bytesPerPixel]);
						}
					}
					output.Write(input, row, rowLength);
				}
			}
			else
			{
				byte[] previous = new byte[rowLength];
				byte[] current = new byte[rowLength];
				int pos = 0;
				while (pos + 1 + rowLength <= input.Length)
				{
					int type = input[pos++];
					Array.Copy(input, pos, current, 0, rowLength);
					pos += rowLength;
					for (int i = 0; i < rowLength; i++)
					{
						int left = i >= bytesPerPixel ? current[i - bytesPerPixel] : 0;
						int up = previous[i];
						int upLeft = i >= bytesPerPixel ? previous[i - bytesPerPixel] : 0;
						switch (type)
						{
							case 1:
								current[i] = (byte)(current[i] + left);
								break;
							case 2:
								current[i] = (byte)(current[i] + up);
								break;
							case 3:
								current[i] = (byte)(current[i] + ((left + up) >> 1));
								break;
							case 4:
								int p = left + up - upLeft;
								int pa = Math.Abs(p - left), pb = Math.Abs(p - up), pc = Math.Abs(p - upLeft);
								int paeth = (pa <= pb && pa <= pc) ? left : (pb <= pc ? up : upLeft);
								current[i] = (byte)(current[i] + paeth);
								break;
						}
					}
					output.Write(current, 0, rowLength);
					byte[] swap = previous;
					previous = current;
					current = swap;
				}
			}

			output.Position = 0;
			return output;
		}

		private static PdfStream DecodeAsciiHex(PdfStream input)
		{
			PdfBlockStream output = new PdfBlockStream();
			input.Position = 0;
			int high = -1;
			int b;
			while ((b = input.ReadByte()) >= 0 && b != '>')
			{
				int digit = (b >= '0' && b <= '9') ? b - '0' : (b >= 'a' && b <= 'f') ? b - 'a' + 10 : (b >= 'A' && b <= 'F') ? b - 'A' + 10 : -1;
				if (digit < 0)
				{
					continue;
				}
				if (high < 0)
				{
					high = digit;
				}
				else
				{
					output.WriteByte((byte)((high << 4) | digit));
					high = -1;
				}
			}
			if (high >= 0)
			{
				output.WriteByte((byte)(high << 4));
			}
			output.Position = 0;
			return output;
		}

		private static PdfStream DecodeAscii85(PdfStream input)
		{
			PdfBlockStream output = new PdfBlockStream();
			input.Position = 0;
			uint[] pow = new uint[] { 85 * 85 * 85 * 85, 85 * 85 * 85, 85 * 85, 85, 1 };
			uint tuple = 0;
			int count = 0;
			int b;
			while ((b = input.ReadByte()) >= 0 && b != '~')
			{
				if (b == 'z' && count == 0)
				{
					output.Write(new byte[4], 0, 4);
					continue;
				}
				if (b < '!' || b > 'u')
				{
					continue;
				}
				tuple += (uint)(b - '!') * pow[count];
				count++;
				if (count == 5)
				{
					output.WriteByte((byte)(tuple >> 24));
					output.WriteByte((byte)(tuple >> 16));
					output.WriteByte((byte)(tuple >> 8));
					output.WriteByte((byte)tuple);
					tuple = 0;
					count = 0;
				}
			}
			if (count > 1)
			{
				for (int i = count; i < 5; i++)
				{
					tuple += 84 * pow[i];
				}
				for (int i = 0; i < count - 1; i++)
				{
					output.WriteByte((byte)(tuple >> (24 - 8 * i)));
				}
			}
			output.Position = 0;
			return output;
		}

		private static PdfStream DecodeRunLength(PdfStream input)
		{
			PdfBlockStream output = new PdfBlockStream();
			input.Position = 0;
			int length;
			while ((length = input.ReadByte()) >= 0 && length != 128)
			{
				if (length < 128)
				{
					for (int i = 0; i <= length; i++)
					{
						int value = input.ReadByte();
						if (value < 0)
						{
							break;
						}
						output.WriteByte((byte)value);
					}
				}
				else
				{
					int value = input.ReadByte();
					if (value < 0)
					{
						break;
					}
					for (int i = 0; i < 257 - length; i++)
					{
						output.WriteByte((byte)value);
					}
				}
			}
			output.Position = 0;
			return output;
		}
	}
}
