namespace Mivoza.Pdf.Imaging.Png
{
	using System.ComponentModel;
	using System.IO;
	using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.NetStandard;

    /// <summary>
    /// PNG encoder class.
    /// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class PngEncoder : ImageEncoder
	{
		#region PNG Signature

		private static byte[] PngSignature = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };

		#endregion

		#region Constructors

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PngEncoder(int width, int height, PdfStream input)
            : base(width, height, input)
        {
            this.bitsPerComponent = 8;
        }

		#endregion


        /// <summary>
        /// Gets or sets the palette of the image.
        /// </summary>
        internal byte[] Palette { get; set; }

        private PdfColorSpaceType colorSpaceType;

        /// <summary>
        /// Gets or sets color space of the image.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfColorSpaceType ColorSpaceType
        {
            get { return colorSpaceType; }
            set { colorSpaceType = value; }
        }


		#region Public Methods

		/// <summary>
		/// Encoded PdfImage and saves it to out stream.
		/// </summary>
		/// <param name="outputStream">Output stream where encoded PNG image will be written.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Encode(Stream outputStream)
		{
			// png signature
			outputStream.Write(PngSignature, 0, PngSignature.Length);

			// IHDR
            int components = 1;
            byte[] headerData = this.EncodeHeaderChunk(ref components);
            this.EncodeChunk(outputStream, "IHDR", headerData);

            // check for indeed pallete
            if (this.Palette != null)
            {
                // add palete chunk
                this.EncodeChunk(outputStream, "PLTE", this.Palette);
            }

            // encode image data
            this.EncodeDataChunk(outputStream, components);

            // IEND
            this.EncodeChunk(outputStream, "IEND", null);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Encodes chunks.
		/// </summary>
		/// <param name="outputStream">The output stream.</param>
		/// <param name="chunkTag">The chunk tag.</param>
		/// <param name="data">The data.</param>
		private void EncodeChunk(Stream outputStream, string chunkTag, byte[] data)
        {
            int dataLength = data != null ? data.Length : 0;

            // length - first encoded chunk data length
            outputStream.WriteByte((byte)((dataLength >> 24) & 0xff));
            outputStream.WriteByte((byte)((dataLength >> 16) & 0xff));
            outputStream.WriteByte((byte)((dataLength >> 8) & 0xff));
            outputStream.WriteByte((byte)(dataLength & 0xff));

             // type - first encoded chunk tag
             var tagData = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(chunkTag);
			 outputStream.Write(tagData, 0, tagData.Length);

            // data - following chunk data until length is less then the given length
            if (data != null)
            {
                outputStream.Write(data, 0, data.Length);
            }

            // the checksum uses a cyclic redundancy check (CRC) calculated over the chunk type and data.
			Crc32 crc = new Crc32();
			crc.Update(tagData, 0, tagData.Length);
            if (data != null)
            {
                crc.Update(data, 0, data.Length);
            }

			int crcValue = crc.Value;
            outputStream.WriteByte((byte)((crcValue >> 24) & 0xff));
            outputStream.WriteByte((byte)((crcValue >> 16) & 0xff));
            outputStream.WriteByte((byte)((crcValue >> 8) & 0xff));
            outputStream.WriteByte((byte)(crcValue & 0xff));
        }

        /// <summary>
        /// Encodes image stream as IDAT chunk.
        /// </summary>
        /// <param name="outputStream">Output stream where to encode.</param>
        /// <param name="channels">the current number of channels in the image</param>
        private void EncodeDataChunk(Stream outputStream, int channels)
        {
            byte[] data = new byte[64*1024];

            // get compressed image data stream            
            PdfBlockStream imgData = new PdfBlockStream();

            // write scanline filter type to each scanline
            byte[] scanline = new byte[(this.width*channels*this.bitsPerComponent + 7)/8];
			// append filter type first - 0 means no filter
            for (int i = 0; i < this.height; i++)
            {
                imgData.WriteByte(0);
                input.Read(scanline, 0, scanline.Length);
                imgData.Write(scanline, 0, scanline.Length);
            }

			imgData = PdfStreamFilters.Compress(imgData);

			// write IDAT
			long dataLength = imgData.Length;
            outputStream.WriteByte((byte)((dataLength >> 24) & 0xff));
            outputStream.WriteByte((byte)((dataLength >> 16) & 0xff));
            outputStream.WriteByte((byte)((dataLength >> 8) & 0xff));
            outputStream.WriteByte((byte)(dataLength & 0xff));

            // first append IDAT type
            byte[] idat = { 0x49, 0x44, 0x41, 0x54 };
            outputStream.Write(idat, 0, idat.Length);
            imgData.WriteTo(outputStream);

            // crc from IDAT + data
            var crc = new Crc32();
            crc.Update(idat, 0, idat.Length);

            // image data
            imgData.Position = 0;
            int bytesRead;
            do
            {
                bytesRead = imgData.Read(data, 0, data.Length);
                if (bytesRead > 0)
                {
                    crc.Update(data, 0, bytesRead);
                }
            }
            while (bytesRead > 0);

            int crcValue = crc.Value;
            outputStream.WriteByte((byte)((crcValue >> 24) & 0xff));
            outputStream.WriteByte((byte)((crcValue >> 16) & 0xff));
            outputStream.WriteByte((byte)((crcValue >> 8) & 0xff));
            outputStream.WriteByte((byte)(crcValue & 0xff));
        }

        /// <summary>
        /// Creates IHDR chunk header.
        /// </summary>
        /// <param name="channels">Number of channels.</param>
        private byte[] EncodeHeaderChunk(ref int channels)
        {
            channels = 1;

            byte colorType = 0;

            if (this.Palette != null)
            {
                colorType = 3; // palette
                channels = 1; // index value
            }
            else if (this.colorSpaceType == PdfColorSpaceType.Gray || this.input.Length == this.width*this.height || bitsPerComponent == 1)
            {
                colorType = 0; // grayscale
                channels = 1;
            }
            else if (this.input.Length == this.width*this.height*4)
            {
                colorType = 6; // RGB with alpha
                channels = 4;
            }
            else
            {
                colorType = 2; // RGB
                channels = 3;
            }

            byte[] ihdr =
            {
                (byte)((this.width >> 24) & 0xFF), (byte)((this.width >> 16) & 0xFF), (byte)((this.width >> 8) & 0xFF), (byte)(this.width & 0xFF),       // width
                (byte)((this.height >> 24) & 0xFF), (byte)((this.height >> 16) & 0xFF), (byte)((this.height >> 8) & 0xFF), (byte)(this.height & 0xFF),      // height
                (byte)bitsPerComponent,
                colorType,
                (byte)0,   // compresion
                (byte)0,   // filter - 0
                (byte)0    // interlace - 0 - none, 1 - adam7
            };

            return ihdr;
        }

	#endregion
	}
}
