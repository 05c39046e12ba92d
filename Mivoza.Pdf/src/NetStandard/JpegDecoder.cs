/*
 * Decodes 8-bit baseline, extended and progressive Huffman-coded JPEG streams into per-component
 * samples, and from those writes pixel bytes for PDF image output. UnregisterFunction clears the
 * header state and parses markers through SelectPane up to the first scan. For progressive or
 * multi-scan images it then decodes every scan into whole-image coefficient planes and converts
 * them to samples with TransformPlanes. For a baseline image whose single scan holds every
 * component, it only sets up MCU-row buffers, which DecodeMcuRow refills on demand.
 * CloneReference, ReduceConfig and AllocateGroup then hand out samples in raster order, sharing
 * the position fields currentX, currentY, currentRow and currentComponent. Huffman decoding reads
 * bits through ReadBit, and each restart marker resets the DC predictors, the bit buffer and the
 * end-of-band run.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// All parse and decode state lives in instance fields shared by every method, so the marker
    /// parse, the scan decode and the pixel reads of one stream must not interleave with another
    /// stream on the same instance.
    /// </summary>
    internal class JpegDecoder
    {
        /// <summary>
        /// Set by ReadFrame and ReadProgressiveFrame; when true, scans go through
        /// DecodeProgressiveBlock and the whole image is held in planes.
        /// </summary>
        private bool progressive;
        /// <summary>
        /// True when the first scan header lists as many components as the frame; with progressive
        /// false this selects the streaming row path instead of whole-image planes.
        /// </summary>
        private bool singleScan;
        /// <summary>
        /// Pixel size of one MCU, the largest sampling factor times 8; a 2x2 luma component with
        /// 1x1 chroma gives 16 by 16.
        /// </summary>
        private int mcuWidth;
        private int mcuHeight;
        /// <summary>
        /// Image size rounded up to whole MCUs; paddedWidth is also the row stride of planes and
        /// the length of each row buffer.
        /// </summary>
        private int paddedWidth;
        private int paddedHeight;
        /// <summary>
        /// -1 means undecided; ReadAdobe may store a value first, otherwise UnregisterFunction
        /// picks one, and any non-zero value turns on YCbCr conversion for three- and
        /// four-component data.
        /// </summary>
        private int colorTransform;
        private bool hasJfif;
        private bool hasAdobe;
        /// <summary>
        /// Number of MCUs between restart markers as read by ReadRestartInterval; 0 turns the
        /// marker checks off.
        /// </summary>
        private int restartInterval;
        private int quantTableCount = 0;
        private int dcTableCount = 0;
        private int acTableCount;
        private int currentComponent;
        private int currentX;
        private int currentY;
        private int currentRow;
        /// <summary>
        /// Counts down once per MCU; when it reaches 0 with an interval set, the next MCU must be
        /// preceded by the expected restart marker.
        /// </summary>
        private int restartsLeft;
        /// <summary>
        /// Marker code expected at the next restart; starts at 208 for each scan and cycles through
        /// the eight codes 208 to 215.
        /// </summary>
        private int nextRestartMarker;
        /// <summary>
        /// Number of further blocks in the current progressive end-of-band run that get refinement
        /// bits only.
        /// </summary>
        private int eobRun;
        /// <summary>
        /// Holds the last data byte read; bitsLeft counts its unread bits, consumed most
        /// significant first, and setting bitsLeft to 0 throws the rest of the byte away.
        /// </summary>
        private int bitBuffer;
        private int bitsLeft;

        /// <summary>
        /// Fixed-point multipliers for InverseDct; every product is shifted right by 8 or 12 bits,
        /// with rounding, to drop the scale.
        /// </summary>
        const int Cos1 = 4017;
        const int Cos7 = 799;
        const int Cos3 = 3406;
        const int Cos5 = 2276;
        const int Cos6 = 1567;
        const int Cos2 = 3784;
        const int Sqrt2 = 5793;
        const int HalfSqrt2 = 2896;
        /// <summary>
        /// YCbCr to RGB factors scaled by 65536; each use adds 0x8000 and shifts right 16 bits to
        /// round back to whole samples.
        /// </summary>
        const int CrToRed = 91881;
        const int CbToGreen = -22553;
        const int CrToGreen = -46802;
        const int CbToBlue = 116130;

        /// <summary>
        /// Index of the zero entry in clipTable, so clipTable[ClipOffset + v] clamps any v from
        /// -256 to 511 into 0..255.
        /// </summary>
        const int ClipOffset = 256;

        /// <summary>
        /// Marker codes as returned by ReadMarker, that is the byte that follows 0xFF.
        /// </summary>
        const int M_SOF0 = 0xC0;
        const int M_SOF1 = 0xC1;
        const int M_SOF2 = 0xC2;
        const int M_DHT = 0xC4;
        const int M_SOI = 0xD8;
        const int M_EOI = 0xD9;
        const int M_SOS = 0xDA;
        const int M_DQT = 0xDB;
        const int M_DRI = 0xDD;
        const int M_APP0 = 0xE0;
        const int M_APP1 = 0xE1;
        const int M_APP14 = 0xEE;

        /// <summary>
        /// Guards the clipTable fill in the constructor.
        /// </summary>
        int clipTableReady = 0;
        int width = 0;
        int height = 0;
        int componentCount = 0;
        /// <summary>
        /// Stays 1 unless ReadExif finds its tag; exposed through FormatTemplate.
        /// </summary>
        int orientation = 0;
        /// <summary>
        /// One entry per frame component, created by the frame readers: rootSession and
        /// userDataLength are used as horizontal and vertical sampling factors, propStoreMap as
        /// quantization table index, variableToken as component id and generatorAvailable as the
        /// running DC predictor.
        /// </summary>
        AddinStack[] components = new AddinStack[4];
        Stream input;
        /// <summary>
        /// Header of the scan being decoded, filled by ReadScanHeader: rootSession is the scan's
        /// component count, variableToken flags the frame components it holds, userDataLength and
        /// propStoreMap give each one's DC and AC table index, and the remaining fields drive
        /// DecodeProgressiveBlock.
        /// </summary>
        Selection scan = new Selection();
        // quantization tables
        short[][] quantTables = new short[4][];
        // huffman tables
        ProcessCollection[] dcTables = new ProcessCollection[4];
        /// <summary>
        /// Huffman tables filled by ReadHuffmanTables and chosen per component through the scan's
        /// table indexes.
        /// </summary>
        ProcessCollection[] acTables = new ProcessCollection[4];

        // component data unit structures
        int[][][] rowBuffers = new int[4][][];
        /// <summary>
        /// Whole-image mode only: one paddedWidth by paddedHeight array per component, holding
        /// coefficients after DecodeScan and 0..255 samples after TransformPlanes.
        /// </summary>
        int[][] planes = new int[4][];
        /// <summary>
        /// Maps an index in coded order to the row-major position in the 8x8 block; for example
        /// zigzag[2] is 8, the first column of the second row.
        /// </summary>
        static int[] zigzag = {
             0, 1, 8, 16, 9, 2, 3, 10,
             17, 24, 32, 25, 18, 11, 4, 5,
             12, 19, 26, 33, 40, 48, 41, 34,
             27, 20, 13, 6, 7, 14, 21, 28,
             35, 42, 49, 56, 57, 50, 43, 36,
             29, 22, 15, 23, 30, 37, 44, 51,
             58, 59, 52, 45, 38, 31, 39, 46,
             53, 60, 61, 54, 47, 55, 62, 63
        };
        // precomputed conversion table
        int[] clipTable = new int[768];

        /// <summary>
        /// Copied from UnregisterFunction's argument; AllocateGroup uses it to run pixels through
        /// the CMYK to RGB conversion.
        /// </summary>
        bool convertCmyk;

        /// <summary>
        /// Only allocates tables and resets state; nothing is read from the stream until
        /// UnregisterFunction runs.
        /// </summary>
        internal JpegDecoder(Stream stream)
        {
            input = stream;
            // Left undecided so that an Adobe segment met during parsing can set the transform
            // before UnregisterFunction chooses a default.
            colorTransform = -1;
            progressive = singleScan = false;

            width = height = 0;
            // Default value reported by FormatTemplate when no Exif tag replaces it.
            orientation = 1;
            mcuWidth = mcuHeight = 0;
            componentCount = 0;
            currentComponent = 0;
            currentX = currentY = currentRow = 0;
            // Row slot arrays are created here, while the rows themselves are allocated only in
            // streaming mode.
            rowBuffers[0] = new int[32][];
            rowBuffers[1] = new int[32][];
            rowBuffers[2] = new int[32][];
            rowBuffers[3] = new int[32][];
            // Quantization and Huffman data structures
            quantTables[0] = new short[64];
            quantTables[1] = new short[64];
            quantTables[2] = new short[64];
            quantTables[3] = new short[64];
            dcTables[0] = new ProcessCollection();
            dcTables[1] = new ProcessCollection();
            dcTables[2] = new ProcessCollection();
            dcTables[3] = new ProcessCollection();
            acTables[0] = new ProcessCollection();
            acTables[1] = new ProcessCollection();
            acTables[2] = new ProcessCollection();
            acTables[3] = new ProcessCollection();
            // Image element structures
            for (int c = 0; c < 4; c++)
            {
                for (int b = 0; b < 32; b++)
                {
                    rowBuffers[c][b] = null;
                }
                planes[c] = null;
            }

            // Fills the 768 entries in three bands: indexes 0 to 255 hold 0, 256 to 511 hold 0 to
            // 255 and 512 to 767 hold 255; for example clipTable[ClipOffset + 300] is 255 and
            // clipTable[ClipOffset - 40] is 0.
            if (clipTableReady == 0)
            {
                // Clipping table
                for (int c = -256; c < 0; c++)
                    clipTable[ClipOffset + c] = 0;

                for (int c = 0; c < ClipOffset; c++)
                    clipTable[ClipOffset + c] = c;

                for (int c = ClipOffset; c < 512; c++)
                    clipTable[ClipOffset + c] = 255;
                clipTableReady = 1;
            }
        }

        /// <summary>
        /// Width
        /// </summary>
        internal int Width
        {
            get { return width; }
        }
        /// <summary>
        /// Height
        /// </summary>
        internal int Height
        {
            get { return height; }
        }
        /// <summary>
        /// Number of image components
        /// </summary>
        internal int ComponentCount
        {
            get { return componentCount; }
        }
        /// <summary>
        /// Value of the EXIF tag read from the APP1 segment, 1 when absent.
        /// </summary>
        internal int FormatTemplate
        {
            // Returns the value ReadExif stored, or 1 when the stream carried none.
            get { return orientation; }
        }
        /// <summary>
        /// True, if the image contains an Adobe APP14 segment.
        /// </summary>
        internal bool HasAdobeSegment
        {
            get { return hasAdobe; }
        }

        /// <summary>
        /// Starts decoding: parses headers, validates the frame, sizes the MCU and either decodes
        /// the whole image now or prepares row-by-row decoding. Returns false when the stream
        /// cannot be decoded, and then sets currentY to height so the pixel readers return nothing.
        /// Must succeed before CloneReference, ReduceConfig or AllocateGroup are used.
        /// </summary>
        internal bool UnregisterFunction(bool cmykToRgb, int heightOverride)
        {
            convertCmyk = cmykToRgb;

            // Clears per-stream header state so that flags and table counts from an earlier parse
            // do not leak into this one.
            progressive = singleScan = false;

            width = height = 0;
            componentCount = 0;
            quantTableCount = 0;
            dcTableCount = 0;
            acTableCount = 0;
            hasJfif = false;
            hasAdobe = false;
            restartInterval = 0;

            // SelectPane stops right after the first scan header, so on success the stream sits at
            // that scan's entropy-coded data.
            if (!SelectPane())
            {
                currentY = height;
                return false;
            }

            // A non-negative caller value replaces the height read from the frame header.
            if (heightOverride >= 0)
                height = heightOverride;

            // A lone component is treated as 1x1 sampled whatever the frame declared, so its MCU
            // is a single 8x8 block.
            if (componentCount == 1)
                components[0].rootSession = components[0].userDataLength = 1;

            // ReadWord returns -1 at end of stream, so a truncated frame header shows up here as a
            // negative size.
            if (width < 0 || height < 0)
            {
                currentY = height;
                return false;
            }

            // Sampling factors must be 1 to 4 and the quantization index 0 to 3; this keeps the
            // MCU divisions exact, MCU rows within the 32 row slots and table lookups within the
            // four tables.
            for (int c = 0; c < componentCount; c++)
            {
                if (components[c].rootSession < 1 || components[c].rootSession > 4 ||
                    components[c].userDataLength < 1 || components[c].userDataLength > 4 ||
                    components[c].propStoreMap < 0 || components[c].propStoreMap >= 4)
                {
                    currentY = height;
                    return false;
                }
            }


            // MCU size is the largest sampling factor over all components times 8; for Y 2x2 with
            // Cb and Cr 1x1 this gives 16 by 16.
            mcuWidth = components[0].rootSession;
            mcuHeight = components[0].userDataLength;

            {
                for (int c = 1; c < componentCount; c++)
                {
                    if (components[c].rootSession > mcuWidth)
                        mcuWidth = components[c].rootSession;
                    if (components[c].userDataLength > mcuHeight)
                        mcuHeight = components[c].userDataLength;
                }

                mcuWidth *= 8;
                mcuHeight *= 8;

                // compute color transform type
                if (colorTransform == -1)
                {
                    // With three components the transform is on unless the component ids are 82,
                    // 71 and 66 in that order and no JFIF segment was seen; any other count
                    // defaults to off, so four-component conversion happens only when an Adobe
                    // segment supplied a non-zero value.
                    if (componentCount == 3)
                    {
                        if (hasJfif)
                            colorTransform = 1;
                        else if (components[0].variableToken == 82 &&
                            components[1].variableToken == 71 &&
                            components[2].variableToken == 66)
                            colorTransform = 0;
                        else
                            colorTransform = 1;
                    }
                    else
                        colorTransform = 0;
                }

                // Progressive images and images split into several scans need every coefficient
                // before any pixel can be produced, so they are decoded into whole-image planes
                // here.
                if (progressive || !singleScan)
                {

                    // Rounds up to whole MCUs; for a width of 100 and mcuWidth 16, (100 + 15) / 16
                    // * 16 = 112.
                    paddedWidth = (width + mcuWidth - 1) / mcuWidth * mcuWidth;
                    paddedHeight = (height + mcuHeight - 1) / mcuHeight * mcuHeight;

                    // Checks the product in 64-bit arithmetic before allocating, since the int
                    // multiplication in the allocation would overflow.
                    if ((long)paddedWidth * paddedHeight > int.MaxValue)
                    {
                        currentY = height;
                        return false;
                    }

                    for (int c = 0; c < componentCount; c++)
                        planes[c] = new int[paddedWidth * paddedHeight];

                    // Each pass decodes the scan whose header SelectPane has just read and then
                    // parses on to the next one; the loop ends when SelectPane returns false at
                    // EOI or at end of stream, and restart numbering starts again at 208 for every
                    // scan.
                    while (true)
                    {
                        nextRestartMarker = 208;
                        ResetRestart();
                        DecodeScan();
                        if (!SelectPane())
                            break;
                    }
                    // Runs only once all scans have filled in the coefficients, turning each plane
                    // into samples.
                    TransformPlanes();

                    // Rewinds the read position to the top-left pixel for the readers.
                    currentComponent = 0;
                    currentX = currentY = 0;
                }
                else
                {
                    // Streaming mode keeps only one MCU row: mcuHeight rows of the padded width
                    // for each component.
                    paddedWidth = (width + mcuWidth - 1) / mcuWidth * mcuWidth;
                    for (int c = 0; c < componentCount; c++)
                        for (int d = 0; d < mcuHeight; d++)
                            rowBuffers[c][d] = new int[paddedWidth];

                    currentComponent = 0;
                    currentX = currentY = 0;
                    // Setting currentRow to mcuHeight makes the first pixel read decode the first
                    // MCU row.
                    currentRow = mcuHeight;
                    nextRestartMarker = 208;
                    ResetRestart();
                }

                return true;
            }
        }

        /// <summary>
        /// Writes every remaining pixel to output. With toStrip, output must be a PdfImageStream
        /// and its first strip receives 3 bytes per pixel; otherwise rows of c bytes per pixel are
        /// written to the stream, one Write per image row.
        /// </summary>
        internal void AllocateGroup(Stream output, bool toStrip)
        {
            // Four bytes per pixel are reserved when CMYK conversion is requested, even for
            // three-component data.
            int c = componentCount == 3 && convertCmyk == true ? 4 : componentCount;
            if (toStrip)
            {
                byte[] pixel = new byte[c];
                byte[] strip = (output as PdfImageStream).Strips[0];
                if (convertCmyk)
                {
                    double red = 0;
                    double green = 0;
                    double blue = 0;
                    double[] cmyk = new double[4];
                    byte redByte = 0;
                    byte greenByte = 0;
                    byte blueByte = 0;

                    // Each pixel's bytes are scaled to 0..1, converted by
                    // PdfColorUtility.ConvertCmykToRgb and rounded back; a red of 0.5 gives 127.5
                    // + 0.5 = 128 after truncation.
                    for (int d = 0; d < width * height; d++)
                    {
                        ReduceConfig(pixel, 0);
                        cmyk[0] = pixel[0] / 255.0;
                        cmyk[1] = pixel[1] / 255.0;
                        cmyk[2] = pixel[2] / 255.0;
                        cmyk[3] = pixel[3] / 255.0;
                        PdfColorUtility.ConvertCmykToRgb(cmyk, 0, ref red, ref green, ref blue);
                        redByte = (byte)(red * 255 + 0.5);
                        greenByte = (byte)(green * 255 + 0.5);
                        blueByte = (byte)(blue * 255 + 0.5);
                        strip[3 * d] = redByte;
                        strip[3 * d + 1] = greenByte;
                        strip[3 * d + 2] = blueByte;
                    }
                }
                else
                {
                    // Without conversion only the first three component bytes of each pixel are
                    // copied into the strip.
                    for (int d = 0; d < width * height; d++)
                    {
                        ReduceConfig(pixel, 0);
                        strip[3 * d] = pixel[0];
                        strip[3 * d + 1] = pixel[1];
                        strip[3 * d + 2] = pixel[2];
                    }
                }
            }
            else
            {
                // ReduceConfig writes componentCount bytes at g, and g then steps by c, so pixels
                // sit c bytes apart in the row.
                byte[] row = new byte[c * width];
                for (int d = 0; d < height; d++)
                {
                    int g = 0;
                    for (int e = 0; e < width; e++)
                    {
                        ReduceConfig(row, g);
                        g += c;
                    }
                    output.Write(row, 0, row.Length);
                }
            }
        }
        /// <summary>
        /// Free all of allocated structures and clear the image converter.
        /// </summary>
        internal void CopyPath()
        {
            // Only the buffer references are dropped; position and header fields keep their
            // values, so pixel reads after this reach null arrays unless UnregisterFunction runs
            // again.
            for (int c = 0; c < 4; c++)
            {
                for (int b = 0; b < 32; b++)
                {
                    rowBuffers[c][b] = null;
                }
                planes[c] = null;
            }
        }
        /// <summary>
        /// Returns the next single sample in raster order, going through the components of a pixel
        /// before moving to the next pixel; with three components the calls give component 0, 1 and
        /// 2 of pixel (0,0), then of (1,0), and so on. Returns -1 once every row has been read or
        /// when decoding fails.
        /// </summary>
        internal int CloneReference()
        {
            if (currentY >= height)
                return -1;

            int sample;
            if (progressive || !singleScan)
            {
                // Planes are padded, so the row stride is paddedWidth even though only width
                // columns are read.
                sample = planes[currentComponent][currentY * paddedWidth + currentX];
                if (++currentComponent == componentCount)
                {
                    currentComponent = 0;
                    if (++currentX == width)
                    {
                        currentX = 0;
                        currentY++;
                    }
                }
            }
            else
            {
                // The buffered MCU row is used up, so the next one is decoded; a decode failure
                // ends the image early.
                if (currentRow >= mcuHeight)
                {
                    if (!DecodeMcuRow())
                    {
                        currentY = height;
                        return -1;
                    }

                    currentComponent = currentX = 0;
                    currentRow = 0;
                }
                sample = rowBuffers[currentComponent][currentRow][currentX];
                if (++currentComponent == componentCount)
                {
                    currentComponent = 0;
                    if (++currentX == width)
                    {
                        currentX = 0;
                        currentY++;
                        currentRow++;
                        // After the last row the trailing end-of-image marker is consumed; its
                        // result is not used.
                        if (currentY == height)
                            ReadEndOfImage();
                    }
                }
            }
            return sample;
        }
        /// <summary>
        /// Writes componentCount bytes for the next pixel at offset and advances one pixel. Samples
        /// are already 0..255, so the byte cast keeps their value. Once the image is exhausted or
        /// decoding fails the buffer is left untouched.
        /// </summary>
        internal void ReduceConfig(byte[] buffer, int offset)
        {
            if (currentY >= height)
                return;

            if (progressive || !singleScan)
            {
                for (int c = 0; c < componentCount; c++)
                    buffer[c + offset] = (byte)planes[c][currentY * paddedWidth + currentX];
                currentComponent = 0;
                if (++currentX == width)
                {
                    currentX = 0;
                    currentY++;
                }
            }
            else
            {
                // Same refill rule as CloneReference: a new MCU row is decoded when all mcuHeight
                // rows of the current one have been read.
                if (currentRow >= mcuHeight)
                {
                    if (!DecodeMcuRow())
                    {
                        currentY = height;
                        return;
                    }

                    currentComponent = currentX = 0;
                    currentRow = 0;
                }
                for (int b = 0; b < componentCount; b++)
                    buffer[b + offset] = (byte)rowBuffers[b][currentRow][currentX];
                currentComponent = 0;
                if (++currentX == width)
                {
                    currentX = 0;
                    currentY++;
                    currentRow++;
                    if (currentY == height)
                        ReadEndOfImage();
                }
            }
        }
        /// <summary>
        /// Called at the start of each scan and after each restart marker: drops leftover bits of
        /// the current byte, reloads the MCU countdown, zeroes every component's DC predictor and
        /// ends any end-of-band run.
        /// </summary>
        void ResetRestart()
        {
            bitsLeft = 0;
            restartsLeft = restartInterval;
            for (int c = 0; c < componentCount; c++)
                components[c].generatorAvailable = 0;
            eobRun = 0;
        }
        /// <summary>
        /// Decodes one full row of MCUs across the image into rowBuffers, upsamples each component
        /// by copying samples, and applies the colour transform. Returns false when a restart
        /// marker is wrong or a block fails to decode.
        /// </summary>
        bool DecodeMcuRow()
        {
            int[] block = new int[64];
            int[] samples = new int[64];

            for (int x = 0; x < width;)
            {
                // The restart marker sits between MCUs, so it is checked before decoding the next
                // MCU once the countdown reaches zero.
                if (restartInterval > 0 && restartsLeft == 0)
                {
                    if (ReadMarker() != nextRestartMarker)
                        return false;
                    // Wraps from 215 back to 208, giving eight marker codes in turn.
                    if (++nextRestartMarker == 216)
                        nextRestartMarker = 208;
                    ResetRestart();
                }
                // decode MCU
                for (int c = 0; c < componentCount; c++)
                {
                    // stepX and stepY are the pixel area one block of this component covers; with
                    // mcuWidth 16, a luma factor of 2 gives 8 (scale 1) and a chroma factor of 1
                    // gives 16 (scale 2).
                    int stepX = mcuWidth / components[c].rootSession;
                    int stepY = mcuHeight / components[c].userDataLength;

                    int scaleX = stepX / 8;
                    int scaleY = stepY / 8;

                    // Blocks of a component are visited row by row within the MCU, the order in
                    // which they appear in an interleaved scan.
                    for (int row = 0; row < mcuHeight; row += stepY)
                    {
                        for (int col = 0; col < mcuWidth; col += stepX)
                        {
                            // The component's predictor is passed by reference so each DC
                            // difference builds on the last one until the next restart resets it.
                            if (!DecodeBlock(dcTables[scan.userDataLength[c]], acTables[scan.propStoreMap[c]], ref components[c].generatorAvailable, block))
                                return false;

                            // InverseDct dequantizes block in place and writes 64 level-shifted,
                            // clamped samples.
                            InverseDct(quantTables[components[c].propStoreMap], block, samples);

                            // start is the column of this block's top-left sample within the row
                            // buffers.
                            int start = x + col;
                            // Fast paths for full resolution and for 2x2 upsampling, where each
                            // sample fills a 2 by 2 square over two adjacent rows.
                            if (scaleX == 1 && scaleY == 1)
                            {
                                for (int v = 0, k = 0; v < 8; v++, k += 8)
                                {
                                    int[] line = rowBuffers[c][row + v];
                                    line[start] = samples[k];
                                    line[start + 1] = samples[k + 1];
                                    line[start + 2] = samples[k + 2];
                                    line[start + 3] = samples[k + 3];
                                    line[start + 4] = samples[k + 4];
                                    line[start + 5] = samples[k + 5];
                                    line[start + 6] = samples[k + 6];
                                    line[start + 7] = samples[k + 7];
                                }
                            }
                            else if (scaleX == 2 && scaleY == 2)
                            {
                                for (int v = 0, k = 0; v < 16; v += 2, k += 8)
                                {
                                    int[] p = rowBuffers[c][row + v];
                                    int[] p2 = rowBuffers[c][row + v + 1];
                                    p[start] = p[start + 1] = p2[start] = p2[start + 1] = samples[k];
                                    p[start + 2] = p[start + 3] = p2[start + 2] = p2[start + 3] = samples[k + 1];
                                    p[start + 4] = p[start + 5] = p2[start + 4] = p2[start + 5] = samples[k + 2];
                                    p[start + 6] = p[start + 7] = p2[start + 6] = p2[start + 7] = samples[k + 3];
                                    p[start + 8] = p[start + 9] = p2[start + 8] = p2[start + 9] = samples[k + 4];
                                    p[start + 10] = p[start + 11] = p2[start + 10] = p2[start + 11] = samples[k + 5];
                                    p[start + 12] = p[start + 13] = p2[start + 12] = p2[start + 13] = samples[k + 6];
                                    p[start + 14] = p[start + 15] = p2[start + 14] = p2[start + 15] = samples[k + 7];
                                }
                            }
                            else
                            {
                                // Any other scale pair repeats each sample scaleX times across and
                                // scaleY rows down; for example scaleX 2 and scaleY 1 doubles
                                // samples horizontally only.
                                int k = 0;
                                for (int v = 0, rowShift = 0; v < 8; v++, rowShift += scaleY)
                                {
                                    for (int h = 0, colShift = 0; h < 8; h++, colShift += scaleX)
                                    {
                                        for (int dy = 0; dy < scaleY; dy++)
                                        {
                                            for (int dx = 0; dx < scaleX; dx++)
                                            {
                                                rowBuffers[c][row + rowShift + dy][start + colShift + dx] = samples[k];
                                            }
                                        }
                                        k++;
                                    }
                                }
                            }
                        }
                    }
                }
                // One MCU is done, so one fewer remains before the next restart marker.
                restartsLeft--;

                // Converts this MCU's columns over all mcuHeight rows in place; the padded columns
                // past width are converted too, which the paddedWidth rows have room for.
                if (colorTransform != 0)
                {
                    if (componentCount == 3)
                    {
                        for (int row = 0; row < mcuHeight; row++)
                        {
                            for (int col = 0; col < mcuWidth; col++)
                            {
                                // Worked example: luma 100, Cb 128 and Cr 138 give cb 0 and cr 10;
                                // red = (6553600 + 918810 + 32768) >> 16 = 114, green = (6553600 -
                                // 468020 + 32768) >> 16 = 93, blue = (6553600 + 32768) >> 16 =
                                // 100.
                                int luma = rowBuffers[0][row][x + col];
                                int cb = rowBuffers[1][row][x + col] - 128;
                                int cr = rowBuffers[2][row][x + col] - 128;
                                int red = (luma << 16) + CrToRed * cr + 0x8000 >> 16;
                                rowBuffers[0][row][x + col] = clipTable[ClipOffset + red];
                                int green = (luma << 16) + CbToGreen * cb + CrToGreen * cr + 0x8000 >> 16;
                                rowBuffers[1][row][x + col] = clipTable[ClipOffset + green];
                                int blue = (luma << 16) + CbToBlue * cb + 0x8000 >> 16;
                                rowBuffers[2][row][x + col] = clipTable[ClipOffset + blue];
                            }
                        }
                    }
                    else if (componentCount == 4)
                    {
                        // Four components: the first three are converted as above and then stored
                        // as 255 minus the result, while the fourth plane keeps its decoded
                        // values.
                        for (int row = 0; row < mcuHeight; row++)
                        {
                            for (int col = 0; col < mcuWidth; col++)
                            {
                                int luma = rowBuffers[0][row][x + col];
                                int cb = rowBuffers[1][row][x + col] - 128;
                                int cr = rowBuffers[2][row][x + col] - 128;
                                int red = (luma << 16) + CrToRed * cr + 0x8000 >> 16;
                                rowBuffers[0][row][x + col] = 255 - clipTable[ClipOffset + red];
                                int green = (luma << 16) + CbToGreen * cb + CrToGreen * cr + 0x8000 >> 16;
                                rowBuffers[1][row][x + col] = 255 - clipTable[ClipOffset + green];
                                int blue = (luma << 16) + CbToBlue * cb + 0x8000 >> 16;
                                rowBuffers[2][row][x + col] = 255 - clipTable[ClipOffset + blue];
                            }
                        }
                    }
                }

                // Moves on by one MCU width; the loop stops once x reaches width, so the last MCU
                // may end in the padded area.
                x += mcuWidth;
            }
            return true;
        }
        /// <summary>
        /// Decodes the scan just parsed into the planes, keeping coefficients rather than samples
        /// so that later progressive scans can refine them. On a bad marker or a failed block it
        /// stops early, and UnregisterFunction then parses on from wherever the stream stands.
        /// </summary>
        void DecodeScan()
        {
            int[] block = new int[64];

            int c;
            int stepX, stepY;

            // A scan with one component steps by that component's block area, one block at a time;
            // an interleaved scan steps by whole MCUs.
            if (scan.rootSession == 1)
            {
                for (c = 0; c < componentCount; c++)
                {
                    if (scan.variableToken[c])
                        break;
                }

                // Example: in a 16-wide MCU, a chroma component with factor 1 steps 16 pixels and
                // a luma component with factor 2 steps 8.
                stepX = mcuWidth / components[c].rootSession;
                stepY = mcuHeight / components[c].userDataLength;
            }
            else
            {
                stepX = mcuWidth;
                stepY = mcuHeight;
            }

            // The loops run over the real image size, not the padded size.
            for (int y = 0; y < height; y += stepY)
            {
                for (int x = 0; x < width; x += stepX)
                {
                    if (restartInterval > 0 && restartsLeft == 0)
                    {
                        if (ReadMarker() != nextRestartMarker)
                            return;
                        if (++nextRestartMarker == 216)
                            nextRestartMarker = 208;
                        ResetRestart();
                    }

                    // Components missing from this scan are skipped, so their coefficients keep
                    // the values earlier scans left.
                    for (c = 0; c < componentCount; c++)
                    {
                        if (!scan.variableToken[c])
                            continue;

                        int blockWidth = mcuWidth / components[c].rootSession;
                        int blockHeight = mcuHeight / components[c].userDataLength;

                        // Coefficients of a subsampled block are stored as 8 consecutive values
                        // per row with rows scaleY image rows apart; TransformPlanes reads them
                        // back in exactly this layout.
                        int scaleY = blockHeight / 8;

                        // For an interleaved scan stepY spans all of a component's blocks in the
                        // MCU; for a single-component scan it equals the block height, so this
                        // loop runs once.
                        for (int row = 0; row < stepY; row += blockHeight)
                        {
                            for (int col = 0; col < stepX; col += blockWidth)
                            {
                                // The current coefficients are copied in first because progressive
                                // passes add to values earlier scans produced.
                                int[] plane = planes[c];
                                int offset = (y + row) * paddedWidth + x + col;

                                for (int v = 0, k = 0; v < 8; v++, offset += paddedWidth * scaleY, k += 8)
                                {
                                    block[k] = plane[offset];
                                    block[k + 1] = plane[offset + 1];
                                    block[k + 2] = plane[offset + 2];
                                    block[k + 3] = plane[offset + 3];
                                    block[k + 4] = plane[offset + 4];
                                    block[k + 5] = plane[offset + 5];
                                    block[k + 6] = plane[offset + 6];
                                    block[k + 7] = plane[offset + 7];
                                }

                                // Sequential scans in this path decode whole blocks with
                                // DecodeBlock, whose output replaces the copied values.
                                if (progressive)
                                {
                                    if (!DecodeProgressiveBlock(dcTables[scan.userDataLength[c]], acTables[scan.propStoreMap[c]], ref components[c].generatorAvailable, block))
                                        return;
                                }
                                else if (!DecodeBlock(dcTables[scan.userDataLength[c]], acTables[scan.propStoreMap[c]], ref components[c].generatorAvailable, block))
                                    return;
                                // Writes the updated coefficients back to the same positions they
                                // were read from.
                                plane = planes[c];
                                offset = (y + row) * paddedWidth + x + col;

                                for (int v = 0, k = 0; v < 8; v++, offset += paddedWidth * scaleY, k += 8)
                                {
                                    plane[offset] = block[k];
                                    plane[offset + 1] = block[k + 1];
                                    plane[offset + 2] = block[k + 2];
                                    plane[offset + 3] = block[k + 3];
                                    plane[offset + 4] = block[k + 4];
                                    plane[offset + 5] = block[k + 5];
                                    plane[offset + 6] = block[k + 6];
                                    plane[offset + 7] = block[k + 7];
                                }
                            }
                        }
                    }
                    // Counted once per step, that is once per MCU or once per block in a
                    // single-component scan.
                    restartsLeft--;
                }
            }
        }
        /// <summary>
        /// Decodes one sequential block into coefficients in natural order. The DC difference is
        /// added to predictor, the AC run and size symbols fill the zigzag positions, and any
        /// position not coded stays 0. Returns false when the bit stream or a Huffman lookup fails.
        /// </summary>
        bool DecodeBlock(ProcessCollection dcTable, ProcessCollection acTable, ref int predictor, int[] block)
        {
            // Section F.2.2.3, Figure F.16.
            int t;
            // The DC symbol is the bit count of the difference that follows; 9999 is the failure
            // value of DecodeHuffman and ReceiveExtend.
            if ((t = DecodeHuffman(dcTable)) == 9999)
                return false;

            int d;
            if (t > 0)
            {
                d = ReceiveExtend(t);
                if (d == 9999)
                    return false;
            }
            else d = 0;

            // DC value
            block[0] = predictor += d;

            // AC entries are cleared because the same block array is reused for every block.
            for (int b = 1; b < 64; b++)
            {
                block[b] = 0;
            }
            // AC values
            for (int c = 1; c < 64;)
            {
                // Each 0xF0 symbol stands for 16 zero coefficients; consecutive ones add up, up to
                // 48.
                int s = 0;
                while ((t = DecodeHuffman(acTable)) == 0xF0 && s < 48)
                    s += 16; // ZRL = F0

                // A symbol of 0 ends the block early; the remaining coefficients stay zero.
                if (t == 9999)
                    return false;
                if (t == 0)
                    break; // EOB

                // High nibble is the zero run, low nibble the bit count of the value; symbol 0x23
                // skips 2 zeros and reads a 3-bit value.
                s += t >> 4 & 15;

                t &= 15;

                d = ReceiveExtend(t);

                if (d == 9999)
                    return false;

                // Positions past 63 are not written, so a run that overshoots just ends the loop.
                c += s;

                if (c < 64)
                    block[zigzag[c++]] = d;
            }
            return true;
        }
        /// <summary>
        /// Decodes one block's share of a progressive scan, adding to the coefficients already in
        /// block. Handles the DC first pass and DC refinement, and uses one loop for AC first
        /// passes and AC refinement: correction bits are read only for coefficients that are
        /// already non-zero, so while a band is still all zero the loop acts as a plain first pass.
        /// Values are shifted left by scan.propStoreInstance.
        /// </summary>
        bool DecodeProgressiveBlock(ProcessCollection dcTable, ProcessCollection acTable, ref int predictor, int[] block)
        {
            // k starts at the scan's first coefficient index and runs up to scan.captionHandle.
            int k = scan.generatorAvailable;
            int size, value, bit;
            // The DC coefficient is handled only when the band starts at index 0.
            if (k == 0)
            {
                // A zero high nibble in the last header byte means a first DC pass; otherwise each
                // block gets one refinement bit.
                if (scan.urlHandle == 0)
                {
                    // Section G.1.2.1.
                    if ((size = DecodeHuffman(dcTable)) == 9999)
                        return false;
                    if (size > 0)
                    {
                        value = ReceiveExtend(size);
                        if (value == 9999)
                            return false;
                    }
                    else value = 0;
                    // The predictor tracks the unshifted DC value, and only the added amount is
                    // shifted into place.
                    block[0] += (predictor = predictor + value) << scan.propStoreInstance;
                }
                else
                {
                    if ((bit = ReadBit()) == -1)
                        return false;
                    block[0] += bit << scan.propStoreInstance;
                }
                k++;
            }

            // A band ending at 0 carries DC only.
            if (scan.captionHandle == 0)
                return true;

            int position;
            // Inside an end-of-band run the block gets no new coefficients, only correction bits
            // for those already non-zero.
            if (eobRun > 0)
            {
                while (k <= scan.captionHandle)
                {
                    position = zigzag[k++];
                    if (block[position] != 0)
                    {
                        if ((bit = ReadBit()) == -1)
                            return false;

                        if (bit != 0)
                            block[position] += 1 << scan.propStoreInstance;
                    }
                }
                eobRun--;
                return true;
            }

            // Each symbol either skips zeros, starts an end-of-band run or places one new
            // coefficient after a run of zeros.
            while (k <= scan.captionHandle)
            {
                int symbol;
                if ((symbol = DecodeHuffman(acTable)) == 9999)
                    return false;

                // 0xF0 skips 16 zero coefficients, refining non-zero ones met on the way without
                // counting them.
                if (symbol == 0xF0)
                {
                    for (int zeros = 0; zeros < 16;)
                    {
                        // The modulo keeps the table index within 0 to 63 when a run reaches past
                        // the last coefficient.
                        position = zigzag[k++ % zigzag.Length];
                        if (block[position] == 0)
                        {
                            zeros++;
                            continue;
                        }
                        if ((bit = ReadBit()) == -1)
                            return false;
                        if (bit != 0)
                            block[position] += 1 << scan.propStoreInstance;
                    }
                    continue;
                }
                // A zero low nibble starts an end-of-band run of 2^r blocks plus r extra bits,
                // where r is the high nibble.
                if ((symbol & 15) == 0)
                {
                    int runBits = symbol >> 4;
                    eobRun = 0;
                    for (int i = 0; i < runBits; i++)
                    {
                        if ((bit = ReadBit()) == -1)
                            return false;
                        eobRun = eobRun << 1 | bit;
                    }
                    // Example: symbol 0x20 with the extra bits 11 gives 3 + 4 = 7 blocks including
                    // this one; after this block 6 remain.
                    eobRun += 1 << runBits;
                    // The rest of this block's band still gets its correction bits before the run
                    // takes effect.
                    while (k <= scan.captionHandle)
                    {
                        position = zigzag[k++];
                        if (block[position] == 0)
                            continue;
                        if ((bit = ReadBit()) == -1)
                            return false;
                        if (bit != 0)
                            block[position] += 1 << scan.propStoreInstance;
                    }
                    eobRun--;
                    return true;
                }
                // High nibble is the number of zero coefficients to skip, low nibble the bit count
                // of the new value; in refinement scans a 1-bit value decodes to +1 or -1.
                int run = symbol >> 4 & 15;
                size = symbol & 15;
                value = ReceiveExtend(size);

                if (value == 9999)
                    return false;

                // Zero positions are counted up to run while non-zero ones are refined and passed
                // over; with run 2 the value lands on the third zero met.
                for (int i = 0; ; i++)
                {
                    position = zigzag[k++ % zigzag.Length];

                    while (block[position] != 0)
                    {
                        if ((bit = ReadBit()) == -1)
                            return false;
                        if (bit != 0)
                            block[position] += 1 << scan.propStoreInstance;
                        position = zigzag[k++ % zigzag.Length];
                    }

                    if (i == run)
                        break;
                }
                block[position] = value << scan.propStoreInstance;
            }

            return true;
        }
        /// <summary>
        /// Turns the coefficient planes into samples MCU by MCU: each block is read in the layout
        /// DecodeScan uses, run through InverseDct and written back upsampled over its full pixel
        /// area. After all components of an MCU are done, the colour transform runs on that MCU.
        /// </summary>
        void TransformPlanes()
        {
            int[] block = new int[64];
            int[] samples = new int[64];

            for (int y = 0; y < paddedHeight; y += mcuHeight)
            {
                for (int x = 0; x < paddedWidth; x += mcuWidth)
                {
                    for (int e = 0; e < componentCount; e++)
                    {
                        // Each component uses the quantization table chosen in the frame header.
                        short[] table = quantTables[components[e].propStoreMap];

                        int blockWidth = mcuWidth / components[e].rootSession;
                        int blockHeight = mcuHeight / components[e].userDataLength;

                        int scaleX = blockWidth / 8;
                        int scaleY = blockHeight / 8;

                        for (int row = 0; row < mcuHeight; row += blockHeight)
                        {
                            for (int col = 0; col < mcuWidth; col += blockWidth)
                            {
                                // Reads 8 values per row with rows scaleY image rows apart,
                                // matching where DecodeScan stored them.
                                int[] l = planes[e];
                                int l0 = (y + row) * paddedWidth + x + col;

                                for (int v = 0, t2 = 0; v < 8; v++, l0 += paddedWidth * scaleY, t2 += 8)
                                {
                                    block[t2] = l[l0];
                                    block[t2 + 1] = l[l0 + 1];
                                    block[t2 + 2] = l[l0 + 2];
                                    block[t2 + 3] = l[l0 + 3];
                                    block[t2 + 4] = l[l0 + 4];
                                    block[t2 + 5] = l[l0 + 5];
                                    block[t2 + 6] = l[l0 + 6];
                                    block[t2 + 7] = l[l0 + 7];
                                }

                                InverseDct(table, block, samples);

                                // The whole block area is overwritten with samples only after all
                                // its coefficients were copied out into block.
                                l = planes[e];
                                l0 = (y + row) * paddedWidth + x + col;

                                if (scaleX == 1 && scaleY == 1)
                                {
                                    for (int v = 0, t2 = 0; v < 8; v++, l0 += paddedWidth, t2 += 8)
                                    {
                                        // Samples from the clip table are already 0..255; the mask
                                        // does not change them.
                                        l[l0] = samples[t2] & 0xFF;
                                        l[l0 + 1] = samples[t2 + 1] & 0xFF;
                                        l[l0 + 2] = samples[t2 + 2] & 0xFF;
                                        l[l0 + 3] = samples[t2 + 3] & 0xFF;
                                        l[l0 + 4] = samples[t2 + 4] & 0xFF;
                                        l[l0 + 5] = samples[t2 + 5] & 0xFF;
                                        l[l0 + 6] = samples[t2 + 6] & 0xFF;
                                        l[l0 + 7] = samples[t2 + 7] & 0xFF;
                                    }
                                }
                                else if (scaleX == 2 && scaleY == 2)
                                {
                                    // For 2x2 upsampling l0 and l2 walk two adjacent image rows
                                    // together.
                                    int l2 = l0 + paddedWidth;
                                    for (int v = 0, t2 = 0; v < 16; v += 2, l0 += paddedWidth * 2, l2 += paddedWidth * 2, t2 += 8)
                                    {
                                        l[l0] = l[l0 + 1] = l[l2] = l[l2 + 1] = samples[t2] & 0xFF;
                                        l[l0 + 2] = l[l0 + 3] = l[l2 + 2] = l[l2 + 3] = samples[t2 + 1] & 0xFF;
                                        l[l0 + 4] = l[l0 + 5] = l[l2 + 4] = l[l2 + 5] = samples[t2 + 2] & 0xFF;
                                        l[l0 + 6] = l[l0 + 7] = l[l2 + 6] = l[l2 + 7] = samples[t2 + 3] & 0xFF;
                                        l[l0 + 8] = l[l0 + 9] = l[l2 + 8] = l[l2 + 9] = samples[t2 + 4] & 0xFF;
                                        l[l0 + 10] = l[l0 + 11] = l[l2 + 10] = l[l2 + 11] = samples[t2 + 5] & 0xFF;
                                        l[l0 + 12] = l[l0 + 13] = l[l2 + 12] = l[l2 + 13] = samples[t2 + 6] & 0xFF;
                                        l[l0 + 14] = l[l0 + 15] = l[l2 + 14] = l[l2 + 15] = samples[t2 + 7] & 0xFF;
                                    }
                                }
                                else
                                {
                                    // Other scale pairs replicate each sample over a scaleX by
                                    // scaleY patch; t2 advances once per source sample.
                                    int t2 = 0;
                                    for (int v = 0; v < 8; v++, l0 += paddedWidth * scaleY)
                                    {
                                        for (int g = 0, shift = 0; g < 8; g++, shift += scaleX, t2++)
                                        {
                                            int target = l0 + shift;
                                            for (int u2 = 0; u2 < scaleY; u2++, target += paddedWidth)
                                            {
                                                for (int t1 = 0; t1 < scaleX; t1++)
                                                {
                                                    l[target + t1] = samples[t2] & 0xFF;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // here, we transform data
                    if (colorTransform != 0)
                    {
                        // Conversion runs per MCU after every component of it is in sample form,
                        // since each output pixel needs all three planes at once.
                        if (componentCount == 3)
                        {
                            for (int row = 0; row < mcuHeight; row++)
                            {
                                int[] redBuff = planes[0];
                                int redOffset = (y + row) * paddedWidth + x;
                                int[] grnBuff = planes[1];
                                int grnOffset = (y + row) * paddedWidth + x;
                                int[] bluBuff = planes[2];
                                int bluOffset = (y + row) * paddedWidth + x;
                                for (int g = 0; g < mcuWidth; g++)
                                {
                                    int luma = redBuff[redOffset];
                                    int cb = grnBuff[grnOffset] - 128;
                                    int cr = bluBuff[bluOffset] - 128;
                                    int red = (luma << 16) + CrToRed * cr + 0x8000 >> 16;
                                    redBuff[redOffset++] = clipTable[ClipOffset + red];
                                    int green = (luma << 16) + CbToGreen * cb + CrToGreen * cr + 0x8000 >> 16;
                                    grnBuff[grnOffset++] = clipTable[ClipOffset + green];
                                    int blue = (luma << 16) + CbToBlue * cb + 0x8000 >> 16;
                                    bluBuff[bluOffset++] = clipTable[ClipOffset + blue];
                                }
                            }
                        }
                        else if (componentCount == 4)
                        {
                            // As in DecodeMcuRow, four-component data is converted and then
                            // inverted, and the fourth plane is left alone.
                            for (int row = 0; row < mcuHeight; row++)
                            {
                                int[] redBuff = planes[0];
                                int redOffset = (y + row) * paddedWidth + x;
                                int[] grnBuff = planes[1];
                                int grnOffset = (y + row) * paddedWidth + x;
                                int[] bluBuff = planes[2];
                                int bluOffset = (y + row) * paddedWidth + x;
                                for (int g = 0; g < mcuWidth; g++)
                                {
                                    int luma = redBuff[redOffset];
                                    int cb = grnBuff[grnOffset] - 128;
                                    int cr = bluBuff[bluOffset] - 128;
                                    int red = (luma << 16) + CrToRed * cr + 0x8000 >> 16;
                                    redBuff[redOffset++] = 255 - clipTable[ClipOffset + red];
                                    int green = (luma << 16) + CbToGreen * cb + CrToGreen * cr + 0x8000 >> 16;
                                    grnBuff[grnOffset++] = 255 - clipTable[ClipOffset + green];
                                    int blue = (luma << 16) + CbToBlue * cb + 0x8000 >> 16;
                                    bluBuff[bluOffset++] = 255 - clipTable[ClipOffset + blue];
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Dequantizes block in place, runs a fixed-point 8x8 inverse DCT with a row pass then a
        /// column pass, and writes level-shifted, clamped samples to output. Worked example: a
        /// dequantized DC of 80 with all other coefficients 0 becomes 453 in the row pass, 160 in
        /// the column pass, and each sample is clipTable[384 + 10] = 138.
        /// </summary>
        void InverseDct(short[] table, int[] block, int[] output)
        {
            int i, even0, even1, even2, even3, odd0, odd1, odd2, odd3, temp;

            // Table and block are both in natural order, so entries multiply index by index.
            for (i = 0; i < 64; i++)
                block[i] *= table[i];
            for (i = 0; i < 64; i += 8)
            {
                // A row whose AC entries are all zero becomes eight copies of its scaled DC value.
                if (block[i + 1] == 0 && block[i + 2] == 0 && block[i + 3] == 0 && block[i + 4] == 0 && block[i + 5] == 0 && block[i + 6] == 0 && block[i + 7] == 0)
                {
                    temp = Sqrt2 * block[i] + 512 >> 10;
                    block[i] = temp;
                    block[i + 1] = temp;
                    block[i + 2] = temp;
                    block[i + 3] = temp;
                    block[i + 4] = temp;
                    block[i + 5] = temp;
                    block[i + 6] = temp;
                    block[i + 7] = temp;
                    continue;
                }
                /* Even part */
                even0 = Sqrt2 * block[i] + 128 >> 8;
                // Sqrt2 and HalfSqrt2 scaled down by 8 bits multiply by about 22.6 and 11.3, i.e.
                // 16 times root two and 16 over root two.
                even1 = Sqrt2 * block[i + 4] + 128 >> 8;
                even2 = block[i + 2];
                even3 = block[i + 6];
                odd0 = HalfSqrt2 * (block[i + 1] - block[i + 7]) + 128 >> 8;
                odd1 = HalfSqrt2 * (block[i + 1] + block[i + 7]) + 128 >> 8;
                // Shifted left 4 to reach the same times-16 scale the other inputs get from their
                // multipliers.
                odd2 = block[i + 3] << 4;
                odd3 = block[i + 5] << 4;

                // Each butterfly halves its sums and differences with rounding, which keeps
                // intermediate values from growing at every stage.
                temp = (even0 - even1 + 1) >> 1;
                even0 = (even0 + even1 + 1) >> 1;
                even1 = temp;
                temp = (even2 * Cos2 + even3 * Cos6 + 128) >> 8;
                even2 = (even2 * Cos6 - even3 * Cos2 + 128) >> 8;
                even3 = temp;
                temp = (odd0 - odd3 + 1) >> 1;
                odd0 = (odd0 + odd3 + 1) >> 1;
                odd3 = temp;
                temp = (odd1 + odd2 + 1) >> 1;
                odd2 = (odd1 - odd2 + 1) >> 1;
                odd1 = temp;
                temp = (even0 - even3 + 1) >> 1;
                even0 = (even0 + even3 + 1) >> 1;
                even3 = temp;
                temp = (even1 - even2 + 1) >> 1;
                even1 = (even1 + even2 + 1) >> 1;
                even2 = temp;
                temp = (odd0 * Cos5 + odd1 * Cos3 + 2048) >> 12;
                odd0 = (odd0 * Cos3 - odd1 * Cos5 + 2048) >> 12;
                odd1 = temp;
                temp = (odd2 * Cos7 + odd3 * Cos1 + 2048) >> 12;
                odd2 = (odd2 * Cos1 - odd3 * Cos7 + 2048) >> 12;
                odd3 = temp;
                block[i] = even0 + odd1;
                block[i + 7] = even0 - odd1;
                block[i + 1] = even1 + odd3;
                block[i + 6] = even1 - odd3;
                block[i + 2] = even2 + odd2;
                block[i + 5] = even2 - odd2;
                block[i + 3] = even3 + odd0;
                block[i + 4] = even3 - odd0;
            }

            // Column pass over the row results; the column shortcut scales by 14 bits instead of
            // 10 because the row pass already added the times-16 factor.
            for (i = 0; i < 8; i++)
            {
                // Column counterpart of the DC-only row shortcut.
                if (block[i + 8] == 0 && block[i + 16] == 0 && block[i + 24] == 0 && block[i + 32] == 0 && block[i + 40] == 0 && block[i + 48] == 0 && block[i + 56] == 0)
                {
                    temp = Sqrt2 * block[i] + 8192 >> 14;
                    block[i] = temp;
                    block[i + 8] = temp;
                    block[i + 16] = temp;
                    block[i + 24] = temp;
                    block[i + 32] = temp;
                    block[i + 40] = temp;
                    block[i + 48] = temp;
                    block[i + 56] = temp;
                    continue;
                }
                /* Even part */
                even0 = Sqrt2 * block[i] + 2048 >> 12;
                even1 = Sqrt2 * block[i + 32] + 2048 >> 12;
                even2 = block[i + 16];
                even3 = block[i + 48];
                odd0 = HalfSqrt2 * (block[i + 8] - block[i + 56]) + 2048 >> 12;
                odd1 = HalfSqrt2 * (block[i + 8] + block[i + 56]) + 2048 >> 12;
                odd2 = block[i + 24];
                odd3 = block[i + 40];

                temp = (even0 - even1 + 1) >> 1;
                even0 = (even0 + even1 + 1) >> 1;
                even1 = temp;
                temp = (even2 * Cos2 + even3 * Cos6 + 2048) >> 12;
                even2 = (even2 * Cos6 - even3 * Cos2 + 2048) >> 12;
                even3 = temp;
                temp = (odd0 - odd3 + 1) >> 1;
                odd0 = (odd0 + odd3 + 1) >> 1;
                odd3 = temp;
                temp = (odd1 + odd2 + 1) >> 1;
                odd2 = (odd1 - odd2 + 1) >> 1;
                odd1 = temp;
                temp = (even0 - even3 + 1) >> 1;
                even0 = (even0 + even3 + 1) >> 1;
                even3 = temp;
                temp = (even1 - even2 + 1) >> 1;
                even1 = (even1 + even2 + 1) >> 1;
                even2 = temp;
                temp = (odd0 * Cos5 + odd1 * Cos3 + 2048) >> 12;
                odd0 = (odd0 * Cos3 - odd1 * Cos5 + 2048) >> 12;
                odd1 = temp;
                temp = (odd2 * Cos7 + odd3 * Cos1 + 2048) >> 12;
                odd2 = (odd2 * Cos1 - odd3 * Cos7 + 2048) >> 12;
                odd3 = temp;
                block[i] = even0 + odd1;
                block[i + 56] = even0 - odd1;
                block[i + 8] = even1 + odd3;
                block[i + 48] = even1 - odd3;
                block[i + 16] = even2 + odd2;
                block[i + 40] = even2 - odd2;
                block[i + 24] = even3 + odd0;
                block[i + 32] = even3 - odd0;
            }


            // (v + 8) >> 4 removes the remaining factor of 16 with rounding, and 384 is ClipOffset
            // plus 128, the level shift that centres samples on 128.
            for (i = 0; i < 64; i++)
            {
                int address = 384 + (block[i] + 8 >> 4);
                if (address >= 0 && address < clipTable.Length)
                    output[i] = clipTable[address];
            }
        }
        /// <summary>
        /// Walks a canonical Huffman code one bit at a time: at each length the code is a match
        /// when it lies within that length's count after its first code. Worked example: counts 0,
        /// 3, 1 for lengths 1 to 3 give first codes 0, 0 and 6, so bits 10 pick the third symbol
        /// and bits 110 the fourth. Returns 9999 on end of data or when 16 bits give no match.
        /// </summary>
        int DecodeHuffman(ProcessCollection table)
        {
            short code = 0;
            int length = 0;
            int bit;
            do
            {
                if ((bit = ReadBit()) == -1)
                    return 9999;
                code = (short)((code << 1) + bit);
                length++;

                // userDataLength holds the number of codes of each length and rootSession the
                // first code, so the difference indexes into that length's symbols starting at
                // variableToken.
                if (code - table.rootSession[length] < table.userDataLength[length])
                {
                    code -= table.rootSession[length];
                    return table.propStoreMap[table.variableToken[length] + code];
                }
            } while (length < 16);
            return 9999;
        }
        /// <summary>
        /// Reads size bits and maps them to a signed value: bit patterns below half the range are
        /// negative. Example: size 3 with bits 010 gives 2 - 7 = -5, bits 101 give 5. A size of 0
        /// reads nothing and returns 0.
        /// </summary>
        int ReceiveExtend(int size)
        {
            int value = 0;

            for (int c = 0; c < size; c++)
            {
                int bit;
                if ((bit = ReadBit()) == -1)
                    return 9999;
                value = (value << 1) + bit;
            }

            // Shift binds less tightly than subtraction, so this compares against 1 << (size - 1).
            if (value < 1 << size - 1)
                value -= (1 << size) - 1;

            return value;
        }
        /// <summary>
        /// Returns the next bit of entropy-coded data, most significant bit first, or -1 at end of
        /// stream or when a marker interrupts the data.
        /// </summary>
        int ReadBit()
        {
            if (bitsLeft == 0)
            {
                int tempByte;
                if ((tempByte = ReadByte()) == -1)
                    return -1;
                int b;
                // 0xFF followed by 0 is a stuffed data byte 0xFF; extra 0xFF fill bytes are
                // skipped, and any other following byte is a marker, which ends the bits.
                if (tempByte == 0xFF)
                {
                    do
                    {
                        b = ReadByte();
                    } while (b == 0xFF);
                    if (b != 0)
                        return -1;
                }
                bitBuffer = tempByte;
                bitsLeft = 8;
            }
            int a = bitBuffer >> bitsLeft - 1 & 1;
            bitsLeft--;
            return a;
        }

        /// <summary>
        /// Reads markers and their segments until a scan header has been parsed, which returns true
        /// with the stream at the scan data. Returns false at end of stream, at EOI, on a segment
        /// that fails to parse, and on any marker below 0xE0 it does not handle, so only the three
        /// frame types listed are accepted.
        /// </summary>
        internal bool SelectPane()
        {
            int c = 0;
            bool b = false;
            while (!b)
            {
                switch (c = ReadMarker())
                {
                    // ReadMarker returns -1 at end of stream.
                    case -1:
                        return false;
                    case M_SOF0:
                    case M_SOF1:
                        if (!ReadFrame())
                            return false;
                        break;
                    case M_SOF2:
                        if (!ReadProgressiveFrame())
                            return false;
                        break;
                    case M_DHT:
                        if (!ReadHuffmanTables())
                            return false;
                        break;
                    case M_DQT:
                        if (!ReadQuantizationTables())
                            return false;
                        break;
                    // The scan header ends the loop; the entropy-coded data follows directly.
                    case M_SOS:
                        if (!ReadScanHeader())
                            return false;
                        b = true;
                        break;
                    case M_SOI:
                        break;
                    case M_EOI:
                        return false;
                    case M_DRI:
                        if (!ReadRestartInterval())
                            return false;
                        break;
                    case M_APP0:
                        if (!ReadJfif())
                            return false;
                        break;
                    case M_APP1:
                        // The Exif reader has no failure result, so a segment without the Exif id
                        // is simply passed over.
                        ReadExif();
                        break;
                    case M_APP14:
                        if (!ReadAdobe())
                            return false;
                        break;
                    default:
                        {
                            // Application and comment segments at 0xE0 or above are skipped by
                            // their length, which counts its own two bytes.
                            if (c >= M_APP0)
                            {
                                int len = ReadWord() - 2;
                                for (int i = 0; i < len; i++)
                                    ReadByte();
                            }
                            else
                                return false;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a sequential frame header: sample precision, height, width, component count and
        /// three bytes per component. Only 8-bit precision and one to four components are accepted.
        /// </summary>
        bool ReadFrame()
        {
            int len = ReadWord();
            int genDepth = ReadByte();
            height = ReadWord();
            width = ReadWord();

            componentCount = ReadByte();
            if (componentCount <= 0 || componentCount > 4)
            {
                componentCount = 0;
                return false;
            }

            if (genDepth != 8)
                return false;

            for (int i = 0; i < componentCount; i++)
            {
                components[i] = new AddinStack();
                components[i].variableToken = ReadByte();
                int c = ReadByte();
                // The sampling byte holds the horizontal factor in its high nibble and the
                // vertical factor in its low nibble.
                components[i].rootSession = (c >> 4) & 15;
                components[i].userDataLength = c & 15;
                components[i].propStoreMap = ReadByte();
            }

            progressive = false;
            return true;
        }

        /// <summary>
        /// Same layout and checks as ReadFrame; only the progressive flag differs.
        /// </summary>
        bool ReadProgressiveFrame()
        {
            int len = ReadWord();
            int genDepth = ReadByte();
            height = ReadWord();
            width = ReadWord();

            componentCount = ReadByte();
            if (componentCount <= 0 || componentCount > 4)
            {
                componentCount = 0;
                return false;
            }

            if (genDepth != 8)
                return false;

            for (int i = 0; i < componentCount; i++)
            {
                components[i] = new AddinStack();
                components[i].variableToken = ReadByte();
                int c = ReadByte();
                components[i].rootSession = (c >> 4) & 15;
                components[i].userDataLength = c & 15;
                components[i].propStoreMap = ReadByte();
            }

            progressive = true;
            return true;
        }
        /// <summary>
        /// Reads a scan header: the component count, an id and table selector byte per component,
        /// then three bytes whose values DecodeProgressiveBlock uses. Fails on a wrong length, an
        /// unknown component id or a table index of 4 or more.
        /// </summary>
        bool ReadScanHeader()
        {
            int len = ReadWord() - 2;
            scan.rootSession = ReadByte();
            if (scan.rootSession <= 0 || scan.rootSession > 4)
            {
                scan.rootSession = 0;
                return false;
            }

            len--;
            // After the count byte the segment must hold 2 bytes per component plus 3; three
            // components give 9.
            if (len != 2 * scan.rootSession + 3)
                return false;

            singleScan = scan.rootSession == componentCount;
            int i;

            // Clears the membership flags so components from the previous scan are not carried
            // over.
            for (i = 0; i < componentCount; i++)
                scan.variableToken[i] = false;

            for (int c = 0; c < scan.rootSession; c++)
            {
                int id = ReadByte();
                // Scans normally list components in frame order, so the matching frame position is
                // tried before searching all of them.
                if (id == components[c].variableToken)
                {
                    i = c;
                }
                else
                {
                    i = 0;
                    while (i < componentCount)
                    {
                        if (id == components[i].variableToken)
                            break;
                        i++;
                    }
                    if (i == componentCount)
                        return false;
                }

                scan.variableToken[i] = true;
                int t = ReadByte();

                // High nibble selects the DC table and low nibble the AC table for this component.
                scan.userDataLength[i] = (t >> 4) & 15;
                scan.propStoreMap[i] = t & 15;
                if (scan.userDataLength[i] >= 4 || scan.propStoreMap[i] >= 4)
                    return false;
            }

            scan.generatorAvailable = ReadByte();
            scan.captionHandle = ReadByte();

            int c1 = ReadByte();
            scan.urlHandle = (c1 >> 4) & 15;
            scan.propStoreInstance = c1 & 15;

            return true;
        }

        /// <summary>
        /// Reads one or more quantization tables from a segment. The high nibble of each table's
        /// first byte picks 8-bit or 16-bit entries and the low nibble the table slot 0 to 3.
        /// Entries are stored in natural order through zigzag.
        /// </summary>
        bool ReadQuantizationTables()
        {
            int len = ReadWord() - 2;

            while (len > 0)
            {
                // reading the quantization table
                int c = ReadByte();
                int tableID = (c >> 4) & 15;
                c &= 15;
                if (tableID > 1 || c >= 4)
                    return false;
                // The count only grows when tables arrive in slot order.
                if (c == quantTableCount)
                    quantTableCount = c + 1;
                if (tableID != 0)
                {
                    for (int i = 0; i < 64; i++)
                        quantTables[c][zigzag[i]] = (short)ReadWord();
                }
                else
                {
                    for (int i = 0; i < 64; i++)
                        quantTables[c][zigzag[i]] = (short)ReadByte();
                }

                // Each table takes 1 header byte plus 64 or 128 entry bytes; a segment length of
                // 67 holds one 8-bit table and leaves len at 0.
                if (tableID != 0)
                    len -= 129;
                else
                    len -= 65;
            }
            return true;
        }

        /// <summary>
        /// Reads one or more Huffman tables from a segment: a class and slot byte, 16 code counts
        /// and then the symbols. For each code length it stores the count, the first code and the
        /// offset of that length's first symbol, which DecodeHuffman uses.
        /// </summary>
        bool ReadHuffmanTables()
        {
            int len = ReadWord() - 2;
            while (len > 0)
            {
                int d = ReadByte();
                len--;
                // The low nibble is the slot and must be below 4; bit 0x10 marks an AC table.
                if ((d & 15) >= 4)
                    return false;
                ProcessCollection g;

                if ((d & 0x10) != 0)
                {
                    d &= 15;
                    if (d >= acTableCount)
                        acTableCount = d + 1;

                    g = acTables[d];
                }
                else
                {
                    d &= 15;
                    if (d >= dcTableCount)
                        dcTableCount = d + 1;

                    g = dcTables[d];
                }
                int sum = 0;
                short delta = 0;

                // Table C.1: the first code of each length is the previous
                // first code plus its count, doubled for the next bit.
                for (int i = 1; i <= 16; i++)
                {
                    int a = ReadByte();
                    // Example: counts 0, 3, 1 for lengths 1 to 3 give symbol offsets 0, 0, 3 and
                    // first codes 0, 0, 6.
                    g.variableToken[i] = sum;
                    g.rootSession[i] = delta;
                    g.userDataLength[i] = (short)a;
                    sum += a;
                    delta = (short)((delta + a) << 1);
                }

                len -= 16;

                // The symbols of all lengths follow in order, sum of them in total.
                for (int i = 0; i < sum; i++)
                    g.propStoreMap[i] = ReadByte();

                // Each table used 1 + 16 + sum bytes, so any remaining length belongs to another
                // table in the same segment.
                len -= sum;
            }
            return true;
        }

        /// <summary>
        /// The segment is exactly 4 bytes long: its own length field plus the 16-bit interval.
        /// </summary>
        bool ReadRestartInterval()
        {
            if (ReadWord() != 4)
                return false;
            restartInterval = ReadWord();
            return true;
        }

        /// <summary>
        /// Reads an APP0 segment and sets hasJfif when the first five bytes are the JFIF
        /// identifier, then skips the rest of the segment by its length. Fails only when the stream
        /// ends inside the segment.
        /// </summary>
        bool ReadJfif()
        {
            char[] c = new char[5];
            int len = ReadWord();
            len -= 2;
            if (len >= 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    int b;
                    if ((b = ReadByte()) == -1)
                        return false;
                    c[i] = (char)b;
                }
                len -= 5;
                if (c[0] == 'J' && c[1] == 'F' && c[2] == 'I' && c[3] == 'F' && c[4] == '\0')
                    hasJfif = true;
            }

            while (len > 0)
            {
                if (ReadByte() == -1)
                    return false;
                len--;
            }
            return true;
        }
        /// <summary>
        /// Reads an APP14 segment of at least 14 bytes, including the length field. The 12 bytes
        /// after the length must contain the text Adobe, or parsing fails; the last of them becomes
        /// the colour transform value, so UnregisterFunction keeps it instead of choosing a
        /// default.
        /// </summary>
        bool ReadAdobe()
        {
            char[] c = new char[12];
            int len = ReadWord();
            if (len < 14)
                return false;
            for (int i = 0; i < 12; i++)
            {
                int b;
                if ((b = ReadByte()) == -1)
                    return false;
                c[i] = (char)b;
            }

            string s = new string(c);
            //check for Adobe
            if (s.IndexOf("Adobe") == -1)
                return false;

            colorTransform = c[11];
            hasAdobe = true;

            // The length field and the 12 bytes already read account for 14, so the loop skips the
            // remaining len - 14 bytes.
            for (int i = 14; i < len; i++)
            {
                if (ReadByte() == -1)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reads an APP1 segment into memory and, when it starts with the Exif id followed by two
        /// zero bytes, parses the rest as TIFF data and stores the JoinProcess value of the
        /// ActivityAttribute.filterList tag as orientation. Segments without that id are consumed
        /// and ignored.
        /// </summary>
        void ReadExif()
        {
            byte[] array = new byte[64];
            // The stored length counts its own two bytes, which were already read.
            int len = PdfNumberReader.ReadUShort(input, array) - 2;
            byte[] appData = new byte[len];
            input.Read(appData, 0, appData.Length);

            MemoryStream ms = new MemoryStream(appData);
            ms.Read(array, 0, 4);

            if (array[0] != 'E' || array[1] != 'x' || array[2] != 'i' || array[3] != 'f')
                return;

            if (PdfNumberReader.ReadUShort(ms, array) != 0)
                return;

            long pos = ms.Position;

            // The TIFF reader is given the position just after the six-byte header inside the
            // in-memory copy.
            TiffFile info = new TiffFile();
            info.Read(ms, pos, false, false);

            TiffDirectoryEntry scope = null;

            if (info.Frames[0].Tags.TryGetValue(ActivityAttribute.filterList, out scope))
            {
                orientation = (int)scope.JoinProcess;
            }
        }

        /// <summary>
        /// Reads the next marker and reports whether it is EOI.
        /// </summary>
        bool ReadEndOfImage()
        {

            if (ReadMarker() != M_EOI) return false;

            return true;
        }

        /// <summary>
        /// Scans forward to the next marker: bytes are skipped until 0xFF, fill bytes 0xFF are
        /// passed over, and 0xFF followed by 0 is stuffed data, so the search continues. Returns
        /// the marker code, or -1 at end of stream.
        /// </summary>
        int ReadMarker()
        {
            int c;
            while (true)
            {
                c = ReadByte();
                if (c != 0xff && c != -1)
                    continue;
                do
                {
                    c = ReadByte();
                }
                while (c == 0xff);
                if (c != 0)
                    break;
            }
            return c;
        }

        // used to read two byte value
        int ReadWord()
        {
            int c;
            if ((c = ReadByte()) == -1)
                return -1;

            int c2;
            if ((c2 = ReadByte()) == -1)
                return -1;

            // High byte first; the bytes 0x01 and 0x2C give 300.
            return (((c) << 8) + (c2));

        }

        /// <summary>
        /// Stream.ReadByte returns -1 at end of stream, which every reader above checks for as its
        /// end or failure value.
        /// </summary>
        int ReadByte()
        {
            return input.ReadByte();
        }
    }
}
