using System.IO;
using BitMiracle.LibTiff.Classic;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Core.Filters
{
    /// <summary>
    /// Compresses 1-bit image rows with CCITT Group 4 (T.6) fax coding, as /CCITTFaxDecode with
    /// /K -1 and /BlackIs1 false reads it back; the coding itself is done by LibTiff.NET.
    /// </summary>
    public class CcittEncoder
    {
        private int width;
        private int height;
        private PdfStream source;
        private bool blackIs1;

        /// <param name="blackIs1">True when 1 bits of the rows are black, false when 0 bits are.</param>
        public CcittEncoder(int width, int height, PdfStream source, bool blackIs1)
        {
            this.width = width;
            this.height = height;
            this.source = source;
            this.blackIs1 = blackIs1;
        }

        /// <summary>
        /// Returns the coded data of all rows (rows are whole bytes, padded at the end).
        /// </summary>
        public PdfStream Encode()
        {
            int rowLength = (width + 7) / 8;
            source.Position = 0;
            byte[] rows = source.ToArray();

            MemoryStream tiffData = new MemoryStream();
            using (Tiff tiff = Tiff.ClientOpen("ccitt", "w", tiffData, new TiffStream()))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                byte[] row = new byte[rowLength];
                for (int y = 0; y < height; y++)
                {
                    int available = System.Math.Max(0, System.Math.Min(rowLength, rows.Length - y * rowLength));
                    System.Array.Clear(row, 0, rowLength);
                    System.Array.Copy(rows, y * rowLength, row, 0, available);
                    // LibTiff codes min-is-white rows: 1 bits are black.
                    if (!blackIs1)
                    {
                        for (int i = 0; i < rowLength; i++)
                        {
                            row[i] = (byte)~row[i];
                        }
                    }
                    tiff.WriteScanline(row, y);
                }
                tiff.WriteDirectory();
            }

            // The single strip of the file just written holds the coded rows.
            using (Tiff tiff = Tiff.ClientOpen("ccitt", "r", new MemoryStream(tiffData.ToArray()), new TiffStream()))
            {
                int size = (int)tiff.RawStripSize(0);
                byte[] coded = new byte[size];
                tiff.ReadRawStrip(0, coded, 0, size);
                PdfBlockStream result = new PdfBlockStream();
                result.Write(coded, 0, size);
                result.Position = 0;
                return result;
            }
        }
    }
}
