/*
 * Decodes a GIF stream into a list of image blocks. Decode first checks the signature, then reads
 * the logical screen descriptor, which sets up the optional global color table and the color table
 * size; the table bytes are then read straight from the stream. After that it loops over block
 * codes, handing each image to a GifImageBlock together with the global table and any transparent
 * index from the latest graphic control extension. Other extensions are skipped.
 */
namespace Mivoza.Pdf.Imaging.Gif
{
    using System.Collections.Generic;
    using System.IO;
    using Mivoza.Pdf.NetStandard;

	/// <summary>
	/// Gif decode exception class.
	/// </summary>
    public class GifDecodeException : PdfImageDecodeException
    {
        public GifDecodeException(string message)
            : base(message)
        {
        }
    }

	/// <summary>
	/// Gif decoder  class.
	/// </summary>
    public class GifDecoder
    {
        #region Private Fields

        /// <summary>
        /// Scratch space for skipped extension sub-blocks; a sub-block size is one byte, so at most
        /// 255 bytes are read into it at a time.
        /// </summary>
        private byte[] buffer;
        private LittleEndianStreamReader reader;
        private int logicalScreenWidth;
        private int logicalScreenHeight;
        private byte[] globalColorTable;
        private byte colorTableSize;

        /// <summary>
        /// Decode only ever adds to this list and never clears it, so a second Decode on the same
        /// instance appends to the earlier blocks.
        /// </summary>
        private List<GifImageBlock> blockList;
        #endregion

        internal List<GifImageBlock> Blocks
        {
            get
            {
                return this.blockList;
            }
        }

        #region Constructors
        public GifDecoder()
        {            
            this.buffer = new byte[1024];
            this.blockList = new List<GifImageBlock>();
        }
        #endregion

        public void Decode(Stream input)
        {
            this.reader = new LittleEndianStreamReader(input);

            // header and version
            if (!GifDecoder.IsValidGifSignature(input))
                throw new GifDecodeException("Invalif GIF signature");

            this.ReadLogicalScreenDescriptor(this.reader);

            if (this.globalColorTable != null)
            {   // Read GCT
                // The table must be read here, right after the descriptor, because its bytes sit
                // between the descriptor and the first block code.
                if (input.Read(this.globalColorTable, 0, this.globalColorTable.Length) != this.globalColorTable.Length)
                    throw new GifDecodeException("Invalid Global Color Table.");
            }

            int transparentColorIndex = -1;
            // The loop runs while this is true; it is set false on a terminator, on end of stream,
            // or when an image block fails to decode.
            bool done = true;

            while (done)
            {

                 // ReadByte returns -1 at end of stream, which the -1 case below handles.
                 int code = input.ReadByte();

                switch (code)
                {
                    case 0x2C: // Image Separator

                        GifImageBlock block = new GifImageBlock(this.colorTableSize, transparentColorIndex, this.globalColorTable);
                        if (block.Decode(input))
                            this.blockList.Add(block);
                        else
                            done = false;

                        // A transparent index from a graphic control extension applies only to the
                        // next image, so it is cleared once that image is handled.
                        transparentColorIndex = -1;
                        break;

                    case 0x21: // Extension          
                        code = input.ReadByte();
                        switch (code)
                        {
                            case 0xF9: { // Graphic Control
                                    int extensionBlockSize = input.ReadByte();

                                    // Fields are read in fixed order: flags, two delay bytes,
                                    // transparent index, then the terminator byte.
                                    var flags = input.ReadByte(); // {... Res (000) | Disposal Method (???) | User Input Flag (0/1) | Transparent Color Flag (0/1)}
                                    input.ReadByte(); // frame delay, low byte
                                    int frameDelay = input.ReadByte();
                                    transparentColorIndex = input.ReadByte();
                                    // If the low flag bit is clear, the index byte just read is
                                    // ignored.
                                    if ((flags & 0x01) != 0x01)// TCF
                                        transparentColorIndex = -1;

                                    int blockTerminator = input.ReadByte();
  
                                    break;
                                }
                            case 0x01:
                                // Plain Text Extension ignored
                                transparentColorIndex = -1;
                                // Clears any pending transparency, then falls through to skip the
                                // extension's sub-blocks.
                                goto default;
                            case 0xFF: // Application Extension
                            case 0xFE: // Comment Extension
                            default:
                                // The data sub-blocks are skipped up to the zero-size block terminator.
                                for (int size = input.ReadByte(); size > 0; size = input.ReadByte())
                                    input.Read(this.buffer, 0, size);
                                // Inside the while loop, continue jumps straight to the next block
                                // code and skips the break below.
                                continue;
                        }
                        break;            
                    case 0x3B: // GIF Terminator
                    case -1: // end of stream
                        done = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Determines whether stream contains Gif signature.
        /// </summary>
        /// <returns>True if it is Gif image, false otherwise.</returns>
        internal static bool IsValidGifSignature(Stream stream)
        {
            byte[] buffer = new byte[6];
            int bytesRead = stream.Read(buffer, 0, 6);

            if (buffer[0] == 0x47)
            {
                if (buffer[1] == 0x49 && buffer[2] == 0x46 && buffer[3] == 0x38)
                {
                    if (buffer[4] == 0x37 || (buffer[4] == 0x39 && buffer[5] == 0x61))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void ReadLogicalScreenDescriptor(LittleEndianStreamReader reader)
        {
            // Width and height are read as 16-bit little-endian values.
            this.logicalScreenWidth = reader.ReadUInt16();
            this.logicalScreenHeight = reader.ReadUInt16();

            var flags = reader.ReadByte();

            bool globalColorTableFlag = ((flags & 0x80) == 0x80); // 0|1 (1) bit
            int bitsPerColorEntry = (int)(flags & 0x07);

            // The low three flag bits give the entry count as a power of two; for example 7 gives
            // 1 << 8 = 256 entries, so a 768-byte RGB table.
            int globalColorTableSize = 1 << (bitsPerColorEntry + 1);

            if (globalColorTableFlag)
            {
                this.globalColorTable = new byte[3 * globalColorTableSize];
            }

            // Bits 4 to 6 of the flags plus one, giving a value from 1 to 8, which is passed on to
            // every GifImageBlock.
            this.colorTableSize = (byte)(((flags >> 4) & 0x07) + 1);
            int backgroundColorIndex = (int)reader.ReadByte();
            int pixelAspectRation = (int)reader.ReadByte();
        }
    }
}
