using System;
using System.IO;
using BitMiracle.LibTiff.Classic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// CCITT fax decoder (/CCITTFaxDecode with /K, /Columns, /Rows, /BlackIs1, /EncodedByteAlign);
    /// the decoding itself is done by LibTiff.NET on a one-strip TIFF made around the data.
    /// </summary>
    internal class CcittFaxDecoder
    {
        private int k;
        private int columns;
        private int rows;
        private bool blackIs1;
        private bool byteAlign;

        internal CcittFaxDecoder(PdfCosDictionary parms)
        {
            k = parms != null ? parms.GetKeyValueAsInt("/K", 0) : 0;
            columns = parms != null ? parms.GetKeyValueAsInt("/Columns", 1728) : 1728;
            rows = parms != null ? parms.GetKeyValueAsInt("/Rows", 0) : 0;
            blackIs1 = parms != null && parms.GetKeyValueAsBool("/BlackIs1", false);
            byteAlign = parms != null && parms.GetKeyValueAsBool("/EncodedByteAlign", false);
        }

        /// <summary>
        /// Decodes the data read from the input to the end into the output.
        /// </summary>
        internal void Decode(Stream input, Stream output)
        {
            MemoryStream data = new MemoryStream();
            input.CopyTo(data);
            Compression compression = k < 0 ? Compression.CCITTFAX4 : Compression.CCITTFAX3;
            byte[] decoded = DecodeFax(data.ToArray(), columns, rows, compression, k > 0, byteAlign, 1);
            if (!blackIs1)
            {
                // The decoded rows have 1 bits for black; without BlackIs1, 0 bits are black.
                for (int i = 0; i < decoded.Length; i++)
                {
                    decoded[i] = (byte)~decoded[i];
                }
            }
            output.Write(decoded, 0, decoded.Length);
        }

        /// <summary>
        /// Decodes the data read from the input to the end and returns it.
        /// </summary>
        internal PdfBlockStream Decode(Stream input)
        {
            PdfBlockStream output = new PdfBlockStream();
            Decode(input, output);
            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Ends a strip: the next data is decoded from a fresh start.
        /// </summary>
        internal void EndStrip()
        {
        }

        /// <summary>
        /// Decodes fax data to rows of width bits with 1 bits for black. A row count of 0 decodes
        /// rows until the data ends.
        /// </summary>
        internal static byte[] DecodeFax(byte[] data, int width, int rowCount, Compression compression, bool twoDimensional, bool byteAlign, int fillOrder)
        {
            int rowLength = (width + 7) / 8;
            // Without a row count, no more rows than the data could hold are tried.
            int height = rowCount > 0 ? rowCount : Math.Max(1, data.Length * 8);

            MemoryStream tiffData = new MemoryStream();
            using (Tiff tiff = Tiff.ClientOpen("fax", "w", tiffData, new TiffStream()))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.COMPRESSION, compression);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                tiff.SetField(TiffTag.FILLORDER, fillOrder == 2 ? FillOrder.LSB2MSB : FillOrder.MSB2LSB);
                tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                if (compression == Compression.CCITTFAX3)
                {
                    Group3Opt options = twoDimensional ? Group3Opt.ENCODING2D : 0;
                    if (byteAlign)
                    {
                        options |= Group3Opt.FILLBITS;
                    }
                    tiff.SetField(TiffTag.GROUP3OPTIONS, options);
                }
                tiff.WriteRawStrip(0, data, data.Length);
                tiff.WriteDirectory();
            }

            MemoryStream rowsOut = new MemoryStream();
            using (Tiff tiff = Tiff.ClientOpen("fax", "r", new MemoryStream(tiffData.ToArray()), new TiffStream()))
            {
                byte[] row = new byte[Math.Max(rowLength, tiff.ScanlineSize())];
                for (int y = 0; y < height; y++)
                {
                    if (!tiff.ReadScanline(row, y))
                    {
                        break;
                    }
                    rowsOut.Write(row, 0, rowLength);
                }
            }
            return rowsOut.ToArray();
        }
    }
}
