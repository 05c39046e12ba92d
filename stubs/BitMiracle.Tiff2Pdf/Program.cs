// Stand-in for LibTiff.NET's Tiff2Pdf utility: the command line 014's barcode parser uses,
// `[-z] -o output.pdf input.tif`. Every TIFF page becomes one PDF page holding the page as an image
// (bilevel pages as 1-bit gray, others as 8-bit RGB), sized by the page's resolution; with -z the
// image data is Flate-compressed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using BitMiracle.LibTiff.Classic;

namespace BitMiracle.Tiff2Pdf
{
    public class Program
    {
        public static void Main(string[] args)
        {
            bool zip = false;
            string output = null, input = null;
            for (int i = 0; i < args.Length; i++)
            {
                // Any argument other than -z and -o is taken as the input file. The real tiff2pdf
                // accepts many more options, which this stub would read as the input name.
                if (args[i] == "-z") zip = true;
                else if (args[i] == "-o" && i + 1 < args.Length) output = args[++i];
                else input = args[i];
            }
            if (input == null || output == null)
                throw new ArgumentException("usage: tiff2pdf [-z] -o output.pdf input.tif");

            var pages = new List<PageImage>();
            using (Tiff tif = Tiff.Open(input, "r"))
            {
                if (tif == null)
                    throw new InvalidOperationException("Cannot open " + input);
                short count = tif.NumberOfDirectories();
                for (short d = 0; d < count; d++)
                {
                    tif.SetDirectory(d);
                    pages.Add(ReadPage(tif));
                }
            }
            WritePdf(output, pages, zip);
        }

        private class PageImage
        {
            public int Width, Height, Bits;
            public bool Gray, Inverted;
            public float XRes, YRes;
            public byte[] Data;
        }

        private static PageImage ReadPage(Tiff tif)
        {
            var page = new PageImage
            {
                Width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt(),
                Height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt()
            };
            FieldValue[] xres = tif.GetField(TiffTag.XRESOLUTION);
            FieldValue[] yres = tif.GetField(TiffTag.YRESOLUTION);
            FieldValue[] unit = tif.GetField(TiffTag.RESOLUTIONUNIT);
            float factor = unit != null && unit[0].ToInt() == (int)ResUnit.CENTIMETER ? 2.54f : 1f;
            page.XRes = xres != null && xres[0].ToFloat() > 0 ? xres[0].ToFloat() * factor : 72f;
            page.YRes = yres != null && yres[0].ToFloat() > 0 ? yres[0].ToFloat() * factor : page.XRes;

            FieldValue[] bps = tif.GetField(TiffTag.BITSPERSAMPLE);
            FieldValue[] spp = tif.GetField(TiffTag.SAMPLESPERPIXEL);
            FieldValue[] photo = tif.GetField(TiffTag.PHOTOMETRIC);
            bool bilevel = (bps == null || bps[0].ToInt() == 1) && (spp == null || spp[0].ToInt() == 1) && !tif.IsTiled();
            // Bilevel pages are decoded into raw rows here, whereas the real tiff2pdf can copy
            // CCITT-compressed data into the PDF unchanged.
            if (bilevel)
            {
                int stride = tif.ScanlineSize();
                page.Bits = 1;
                page.Gray = true;
                page.Inverted = photo == null || photo[0].ToInt() == (int)Photometric.MINISWHITE;
                page.Data = new byte[stride * page.Height];
                byte[] line = new byte[stride];
                for (int y = 0; y < page.Height; y++)
                {
                    tif.ReadScanline(line, y);
                    Buffer.BlockCopy(line, 0, page.Data, y * stride, stride);
                }
                return page;
            }

            // Every other page, gray, palette and CMYK included, is written as 8-bit RGB. The real
            // tiff2pdf keeps those colour spaces.
            int[] raster = new int[page.Width * page.Height];
            if (!tif.ReadRGBAImageOriented(page.Width, page.Height, raster, Orientation.TOPLEFT))
                throw new InvalidOperationException("Cannot read TIFF page");
            page.Bits = 8;
            page.Data = new byte[page.Width * page.Height * 3];
            for (int i = 0; i < raster.Length; i++)
            {
                page.Data[i * 3] = (byte)Tiff.GetR(raster[i]);
                page.Data[i * 3 + 1] = (byte)Tiff.GetG(raster[i]);
                page.Data[i * 3 + 2] = (byte)Tiff.GetB(raster[i]);
            }
            return page;
        }

        private static void WritePdf(string output, List<PageImage> pages, bool zip)
        {
            var offsets = new List<long>();
            using (var fs = new FileStream(output, FileMode.Create, FileAccess.Write))
            {
                void Raw(string s) { byte[] b = Encoding.ASCII.GetBytes(s); fs.Write(b, 0, b.Length); }
                void Obj(int n) { while (offsets.Count < n) offsets.Add(0); offsets[n - 1] = fs.Position; Raw(n + " 0 obj\n"); }
                string F(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);

                Raw("%PDF-1.4\n");
                // 1: catalog, 2: pages, then per page: page, contents, image
                var kids = new StringBuilder();
                for (int i = 0; i < pages.Count; i++) kids.Append(3 + i * 3).Append(" 0 R ");
                Obj(1); Raw("<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
                Obj(2); Raw("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>\nendobj\n");
                for (int i = 0; i < pages.Count; i++)
                {
                    PageImage p = pages[i];
                    int pageObj = 3 + i * 3, contentObj = pageObj + 1, imageObj = pageObj + 2;
                    float w = p.Width * 72f / p.XRes, h = p.Height * 72f / p.YRes;
                    Obj(pageObj);
                    Raw("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + F(w) + " " + F(h) + "] /Resources << /XObject << /Im0 " + imageObj + " 0 R >> >> /Contents " + contentObj + " 0 R >>\nendobj\n");
                    byte[] content = Encoding.ASCII.GetBytes("q " + F(w) + " 0 0 " + F(h) + " 0 0 cm /Im0 Do Q\n");
                    Obj(contentObj); Raw("<< /Length " + content.Length + " >>\nstream\n"); fs.Write(content, 0, content.Length); Raw("\nendstream\nendobj\n");
                    byte[] data = zip ? Zlib(p.Data) : p.Data;
                    Obj(imageObj);
                    Raw("<< /Type /XObject /Subtype /Image /Width " + p.Width + " /Height " + p.Height
                        + " /ColorSpace " + (p.Gray ? "/DeviceGray" : "/DeviceRGB") + " /BitsPerComponent " + p.Bits
                        + (p.Inverted ? " /Decode [1 0]" : "") + (zip ? " /Filter /FlateDecode" : "") + " /Length " + data.Length + " >>\nstream\n");
                    fs.Write(data, 0, data.Length);
                    Raw("\nendstream\nendobj\n");
                }
                long xref = fs.Position;
                Raw("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long o in offsets) Raw(o.ToString("0000000000") + " 00000 n \n");
                Raw("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            }
        }

        /// <summary>Deflate with the zlib header and Adler-32 trailer that PDF's FlateDecode expects.</summary>
        private static byte[] Zlib(byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteByte(0x78); ms.WriteByte(0x9C);
                using (var ds = new DeflateStream(ms, CompressionLevel.Optimal, true))
                    ds.Write(data, 0, data.Length);
                uint a = 1, b = 0;
                foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
                uint adler = (b << 16) | a;
                ms.WriteByte((byte)(adler >> 24)); ms.WriteByte((byte)(adler >> 16)); ms.WriteByte((byte)(adler >> 8)); ms.WriteByte((byte)adler);
                return ms.ToArray();
            }
        }
    }
}
