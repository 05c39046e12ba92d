/*
 * Reads one GIF image block from a stream and turns it into a PDF image object. Decode must run
 * first: it reads the block header, the optional local color table, the LZW code size and the
 * chained data sub-blocks into imageStream. GetImage then LZW-decodes those bytes into one palette
 * index per pixel, reorders interlaced rows, and adds an Indexed DeviceRGB color space from the
 * local table, or from the constructor's global table when the block has none.
 */
namespace Mivoza.Pdf.NetStandard {
    


    using System;
    using System.IO;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Imaging.Gif;

	/// <summary>
	/// Gif block class.
	/// </summary>    
	internal class GifImageBlock
    {
        #region Private Fields

        /// <summary>
        /// A transparentColorIndex of -1 means no transparent color; any other value becomes a
        /// color-key Mask in GetImage.
        /// </summary>
        private int x, y, width, height, bitsPerColorEntry, transparentColorIndex;
        private byte[] globalColorTable;
        private byte[] localColorTable;
        private bool interlacedFlag, localTableFlag;
        private PdfBlockStream imageStream;
        private int lzwMinimumCodeSize;

        #endregion

        #region Constructors

        internal GifImageBlock(int bitsPerColorEntry, int transparentColorIndex, byte[] globalColorTable) {
			this.bitsPerColorEntry = bitsPerColorEntry;
			this.globalColorTable = globalColorTable;
			this.transparentColorIndex = transparentColorIndex;
			this.imageStream = new PdfBlockStream();
		}


        #endregion

        internal int BlockWidth
        {
            get
            {
                return this.width;
            }
        }

        internal int BlockHeight
        {
            get
            {
                return this.height;
            }
        }
        #region Internal Methods

        internal bool Decode(Stream inputStream)
        {
            var chars = new LittleEndianStreamReader(inputStream);

            this.x = chars.ReadUInt16();
            this.y = chars.ReadUInt16();
            this.width = chars.ReadUInt16();
            this.height = chars.ReadUInt16();

            var flags = (byte)chars.ReadByte();

            this.localTableFlag = ((flags & 0x80) == 0x80);
            this.interlacedFlag = ((flags & 0x40) == 0x40);
            // The low three flag bits N give 2^(N+1) entries; flags 0x85 set the local table flag
            // and N is 5, so 64 entries take 192 bytes.
            int localColorTableSize = 1 << ((flags & 0x07) + 1);

            if (localTableFlag)
            {
                this.localColorTable = new byte[3 * localColorTableSize];
            }

            if (localTableFlag)
            {   // Read LCT
                if (inputStream.Read(this.localColorTable, 0, this.localColorTable.Length) != this.localColorTable.Length)
                    return false;
            }

            this.lzwMinimumCodeSize = inputStream.ReadByte();

            if (this.lzwMinimumCodeSize == -1)
                return false;

            // Each sub-block starts with a length byte of 1 to 255, which the 255-byte buffer
            // always fits; a zero length ends the chain, and so does -1 at end of stream, since
            // the loop needs a positive length.
            int blockLength = inputStream.ReadByte();
            var dataBuffer = new byte[255];
            while (blockLength > 0)
            {
                if (inputStream.Read(dataBuffer, 0, blockLength) == blockLength)
                {
                    this.imageStream.Write(dataBuffer, 0, blockLength);
                }
                else
                {
                    return false;
                }

                blockLength = inputStream.ReadByte(); // read next block
            }

            this.imageStream.Position = 0;

            return true;
        }

        #endregion

        internal PdfCosStream GetImage(bool isBackground)
        {
            PdfCosStream image = new PdfCosStream();

            image[PdfNames.Filter] = PdfNames.FlateDecode;
            image[PdfNames.Subtype] = PdfNames.Image;
            image[PdfNames.Width] = new PdfCosNumber(width);
            image[PdfNames.Height] = new PdfCosNumber(height);
            image[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            image.InternalStream = PdfStreamFilters.Compress(GetDecodedData());

            // A Mask array whose minimum and maximum are the same index hides exactly the pixels
            // with that index.
            if (transparentColorIndex != -1)
            {
                PdfCosArray mask = new PdfCosArray();
                mask.Add(new PdfCosNumber(transparentColorIndex));
                mask.Add(new PdfCosNumber(transparentColorIndex));
                image[PdfNames.Mask] = mask;
            }
           
            PdfCosStream colorSpace = new PdfCosStream();

            colorSpace[PdfNames.Filter] = PdfNames.FlateDecode;
            colorSpace.InternalStream = PdfStreamFilters.Compress(new MemoryStream(localColorTable ?? globalColorTable));
            
            var colors = new PdfCosArray();
            colors.Add(PdfNames.Indexed);
            colors.Add(PdfNames.DeviceRGB);
            // The highest valid index is the entry count minus one; a 768-byte table has 256
            // entries, giving 255.
            colors.Add(new PdfCosNumber(localColorTable != null ? localColorTable.Length / 3 - 1 : globalColorTable.Length / 3 - 1));
            colors.Add(colorSpace);

            image[PdfNames.ColorSpace] = colors;

            return image;
        }

        /// <summary>
        /// Codes start at code size plus one bits and widen as the table grows, up to 4096 entries.
        /// Each decoded string is pushed on a stack and popped one pixel per loop pass. Decoding
        /// stops after width times height bytes, at the end code, or at a code above the next free
        /// entry.
        /// </summary>
        private PdfStream GetDecodedData()
        {
            // decode gif lzw image
            PdfMemoryStream decodedImage = new PdfMemoryStream(this.height * this.width);

            var dataLength = this.height * this.width;

            var bitsPerPixel = this.lzwMinimumCodeSize + 1;

            // With a code size of 8 the clear code is 256, the end code 257, the first free entry
            // 258, and codes start 9 bits wide with mask 0x1FF.
            var clearCode = 1 << this.lzwMinimumCodeSize;
            var endOfInformation = clearCode + 1;
            var firstAvailableEntry = clearCode + 2;

            int oldCode = -1;
            int firstCodeInPreviousGroup = -1;
            int bitMask = (1 << bitsPerPixel) - 1;

            var pixelToPopCount = 0;
            var bufferPosition = 0;
            var numOfBitsToSkip = 0;
            var nextBits = 0;

            // Entry n stands for the string of prefix[n] followed by the byte suffix[n]; the stack
            // has one slot more than the table.
            var prefix = new int[4096];
            var suffix = new int[4096];
            var encodedPixelsStack = new int[4097];


            for (int i = 0; i < clearCode; i++)
            {
                prefix[i] = 0;
                suffix[i] = (byte)i;
            }

            for (int i = 0; bufferPosition < dataLength; )
            {
                if (pixelToPopCount == 0)
                {
                    while (numOfBitsToSkip < bitsPerPixel)
                    {
                        nextBits += ((int)this.imageStream.ReadByte()) << numOfBitsToSkip;
                        numOfBitsToSkip += 8;
                    }

                    int workCode = nextBits & bitMask;
                    nextBits >>= bitsPerPixel;
                    numOfBitsToSkip -= bitsPerPixel;

                    if (workCode > firstAvailableEntry || workCode == endOfInformation)
                        break;

                    // A clear code resets the code width and the next free entry, so old entries
                    // are overwritten later.
                    if (workCode == clearCode)
                    {
                        bitsPerPixel = this.lzwMinimumCodeSize + 1;
                        bitMask = (1 << bitsPerPixel) - 1;
                        firstAvailableEntry = clearCode + 2;
                        oldCode = -1;
                        continue;
                    }

                    // The first code after a clear is a single root byte: it is emitted and no
                    // table entry is added.
                    if (oldCode == -1)
                    {
                        encodedPixelsStack[pixelToPopCount++] = suffix[workCode];
                        oldCode = workCode;
                        firstCodeInPreviousGroup = workCode;
                        continue;
                    }

                    var tempCode = workCode;

                    // A code equal to the next free entry is not yet in the table; its string is
                    // the previous string plus that string's first byte, so that byte is pushed
                    // first and decoding continues from the previous code.
                    if (workCode == firstAvailableEntry)// if firstAvailableEntry, push
                    { 
                        encodedPixelsStack[pixelToPopCount++] = (byte)firstCodeInPreviousGroup;
                        workCode = oldCode;
                    }
 
                    // Follows the prefix chain, pushing each suffix, until a root code is reached;
                    // its byte is the string's first byte.
                    while (workCode > clearCode)
                    {
                        encodedPixelsStack[pixelToPopCount++] = suffix[workCode];
                        workCode = prefix[workCode];
                    }

                    firstCodeInPreviousGroup = suffix[workCode];

                    encodedPixelsStack[pixelToPopCount++] = (byte)firstCodeInPreviousGroup;

                    // The new entry is the previous string plus the current string's first byte;
                    // once 4096 entries exist no more are added.
                    if (firstAvailableEntry < 4096)
                    {
                        prefix[firstAvailableEntry] = oldCode;
                        suffix[firstAvailableEntry] = (byte)firstCodeInPreviousGroup;
                        firstAvailableEntry++;
                    }

                    // The width grows when the next free entry reaches 2^width, e.g. from 9 to 10
                    // bits at entry 512, and stops at 12 bits.
                    if (firstAvailableEntry == bitMask + 1 && firstAvailableEntry < 4096)
                    {
                        bitsPerPixel++;
                        bitMask = (1 << bitsPerPixel) - 1;
                    }

                    oldCode = tempCode;
                } 

                // pop stack values
                pixelToPopCount--;
                // Popping reverses the pushed order, so each string comes out from its first byte
                // to its last.
                decodedImage.WriteByte((byte)(encodedPixelsStack[pixelToPopCount]));
            }

            // Interlaced rows arrive in four passes: every 8th row from 0, every 8th from 4, every
            // 4th from 2, then every 2nd from 1; offsetArray holds each pass's start and step.
            if (this.interlacedFlag)
            {
                byte[] v = decodedImage.Buffer;
                var temp = new byte[dataLength];

                // Need to re-arrange
                int[] offsetArray = { 0, 8, 4, 8, 2, 4, 1, 2 };
                int passHeight;
                var fromY = 0;
                for (var pass = 0; pass < 4; pass++)
                {
                    // Rows in a pass are the ceiling of (height minus start) over step; for height
                    // 10 the passes hold 2, 1, 2 and 5 rows, adding up to 10.
                    passHeight = (this.height - offsetArray[2 * pass] + offsetArray[2 * pass + 1] - 1) / offsetArray[2 * pass + 1];
                    for (var i = 0; i < passHeight; i++)
                    {

                        Buffer.BlockCopy(v, fromY * this.width, temp, (offsetArray[2 * pass] + offsetArray[2 * pass + 1] * i) * this.width, this.width);
                        fromY++;
                    }
                }

                Buffer.BlockCopy(temp, 0, v, 0, dataLength);
            }
            decodedImage.Position = 0;
            return decodedImage;
        }
    }
}
