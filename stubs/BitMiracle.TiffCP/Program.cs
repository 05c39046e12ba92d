// Stand-in for LibTiff.NET's TiffCP utility: the command line 014's barcode parser uses,
// `[-c jpeg[:r]] [-a] source.tif[,page] ... target.tif`, done with the served LibTiff.NET.
// Pages are copied scanline by scanline with their compression; tiled, YCbCr and old-style
// JPEG pages, and any page with "-c jpeg", are decoded to RGB and written JPEG-compressed.
using System;
using System.Collections.Generic;
using BitMiracle.LibTiff.Classic;

namespace BitMiracle.TiffCP
{
    public class Program
    {
        public static void Main(string[] args)
        {
            bool append = false;
            string compression = null;
            var files = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-a") append = true;
                else if (args[i] == "-c" && i + 1 < args.Length) compression = args[++i];
                else files.Add(args[i]);
            }
            if (files.Count < 2)
                throw new ArgumentException("usage: tiffcp [-c jpeg[:r]] [-a] source[,page] ... target");

            string target = files[files.Count - 1];
            using (Tiff dst = Tiff.Open(target, append ? "a" : "w"))
            {
                if (dst == null)
                    throw new InvalidOperationException("Cannot open " + target);
                for (int f = 0; f < files.Count - 1; f++)
                {
                    string source = files[f];
                    int page = -1;
                    int comma = source.LastIndexOf(',');
                    if (comma > 0 && int.TryParse(source.Substring(comma + 1), out int p))
                    {
                        page = p;
                        source = source.Substring(0, comma);
                    }
                    using (Tiff src = Tiff.Open(source, "r"))
                    {
                        if (src == null)
                            throw new InvalidOperationException("Cannot open " + source);
                        int count = src.NumberOfDirectories();
                        for (short d = 0; d < count; d++)
                        {
                            if (page >= 0 && d != page) continue;
                            src.SetDirectory(d);
                            CopyPage(src, dst, compression);
                            dst.WriteDirectory();
                        }
                    }
                }
            }
        }

        private static int Int(Tiff t, TiffTag tag, int fallback)
        {
            FieldValue[] v = t.GetField(tag);
            return v == null ? fallback : v[0].ToInt();
        }

        private static void CopyPage(Tiff src, Tiff dst, string compression)
        {
            int width = Int(src, TiffTag.IMAGEWIDTH, 0);
            int height = Int(src, TiffTag.IMAGELENGTH, 0);
            var sourceCompression = (Compression)Int(src, TiffTag.COMPRESSION, (int)Compression.NONE);
            var photometric = (Photometric)Int(src, TiffTag.PHOTOMETRIC, (int)Photometric.MINISWHITE);

            FieldValue[] xres = src.GetField(TiffTag.XRESOLUTION);
            FieldValue[] yres = src.GetField(TiffTag.YRESOLUTION);
            FieldValue[] unit = src.GetField(TiffTag.RESOLUTIONUNIT);

            dst.SetField(TiffTag.IMAGEWIDTH, width);
            dst.SetField(TiffTag.IMAGELENGTH, height);
            if (xres != null) dst.SetField(TiffTag.XRESOLUTION, xres[0].ToFloat());
            if (yres != null) dst.SetField(TiffTag.YRESOLUTION, yres[0].ToFloat());
            if (unit != null) dst.SetField(TiffTag.RESOLUTIONUNIT, unit[0].ToInt());
            dst.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);

            // Any -c value that does not start with "jpeg" is ignored in this stub, so the page
            // keeps its source compression, and no ":r" or quality suffix is read; LibTiff.NET's
            // tiffcp also accepts schemes such as lzw, zip, g3, g4 and packbits.
            bool toJpeg = compression != null && compression.StartsWith("jpeg", StringComparison.OrdinalIgnoreCase);
            // Tiled pages are rewritten here as RGB JPEG strips, whereas the real tiffcp copies
            // them with their tiling kept.
            if (toJpeg || src.IsTiled() || photometric == Photometric.YCBCR
                || sourceCompression == Compression.OJPEG || sourceCompression == Compression.JPEG)
            {
                // Decoded to RGB and written as JPEG (baseline, RGB) - what "-c jpeg:r" asks for.
                int[] raster = new int[width * height];
                if (!src.ReadRGBAImageOriented(width, height, raster, Orientation.TOPLEFT))
                    throw new InvalidOperationException("Cannot read TIFF page");
                dst.SetField(TiffTag.BITSPERSAMPLE, 8);
                dst.SetField(TiffTag.SAMPLESPERPIXEL, 3);
                dst.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                dst.SetField(TiffTag.COMPRESSION, Compression.JPEG);
                // Quality is fixed at 90 in this stub; the real tiffcp takes a quality number from
                // the jpeg option and defaults to 75.
                dst.SetField(TiffTag.JPEGQUALITY, 90);
                dst.SetField(TiffTag.ROWSPERSTRIP, 8);
                byte[] line = new byte[width * 3];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int rgba = raster[y * width + x];
                        line[x * 3] = (byte)Tiff.GetR(rgba);
                        line[x * 3 + 1] = (byte)Tiff.GetG(rgba);
                        line[x * 3 + 2] = (byte)Tiff.GetB(rgba);
                    }
                    dst.WriteScanline(line, y);
                }
                return;
            }

            int bps = Int(src, TiffTag.BITSPERSAMPLE, 1);
            int spp = Int(src, TiffTag.SAMPLESPERPIXEL, 1);
            dst.SetField(TiffTag.BITSPERSAMPLE, bps);
            dst.SetField(TiffTag.SAMPLESPERPIXEL, spp);
            dst.SetField(TiffTag.PHOTOMETRIC, photometric);
            dst.SetField(TiffTag.COMPRESSION, sourceCompression);
            dst.SetField(TiffTag.FILLORDER, Int(src, TiffTag.FILLORDER, (int)FillOrder.MSB2LSB));
            dst.SetField(TiffTag.ROWSPERSTRIP, Int(src, TiffTag.ROWSPERSTRIP, height));
            FieldValue[] map = src.GetField(TiffTag.COLORMAP);
            if (map != null) dst.SetField(TiffTag.COLORMAP, map[0].ToShortArray(), map[1].ToShortArray(), map[2].ToShortArray());
            FieldValue[] extra = src.GetField(TiffTag.EXTRASAMPLES);
            if (extra != null) dst.SetField(TiffTag.EXTRASAMPLES, extra[0].ToInt(), extra[1].ToShortArray());
            if (sourceCompression == Compression.CCITTFAX3)
                dst.SetField(TiffTag.GROUP3OPTIONS, Int(src, TiffTag.GROUP3OPTIONS, 0));

            byte[] buffer = new byte[src.ScanlineSize()];
            for (int y = 0; y < height; y++)
            {
                src.ReadScanline(buffer, y);
                dst.WriteScanline(buffer, y);
            }
        }
    }
}
