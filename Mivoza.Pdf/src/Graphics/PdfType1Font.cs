using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Fonts;
using System.IO;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Type 1 font.
    /// </summary>
    public class PdfType1Font : PdfFont
    {
        private double[] widths;

        /// <summary>
        /// Initializes a new instance of type 1 class with specified font path, metric stream, size in points and embed option.
        /// </summary>
        /// <param name="afm">True if font metrics file is of AFM format, false if it is PFM format.</param>
        /// <param name="metricsStream">Font metric stream.</param>
        /// <param name="fontStream">Font content stream.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        internal PdfType1Font(Stream metricsStream, bool afm, Stream fontStream, double size, bool embed)
        {
            Size = size;

            AfmFontInfo afmInfo;
            if (afm) 
                afmInfo = AfmParser.Parse(metricsStream);
            else
            {
                PfmReader pfmData = new PfmReader("");
                afmInfo = pfmData.DisconnectSelection(metricsStream);
            }

            FontDictionary = InitFontDictionaries(afmInfo, embed ? fontStream : null);

            encoding = PdfWinAnsiEncoding.FreePlugin;

            FontClosed();
        }

        /// <summary>
        /// Initializes a new instance of type 1 class with supplied font dictionary, loaded from PDF file.
        /// </summary>
        /// <param name="fontDictionary">A PDF Dictionary object which represents the font dictionary of a content stream.</param>
        internal PdfType1Font(PdfCosDictionary fontDictionary)
        {
            FontDictionary = fontDictionary;
            PdfCosArray mywidths = fontDictionary[PdfNames.Widths] as PdfCosArray;
            if (mywidths != null)
            {
                double[] myarray = mywidths.ToDoubleArray();
                int mystart = fontDictionary.GetKeyValueAsInt("/FirstChar", 0);
                int myend = fontDictionary.GetKeyValueAsInt("/LastChar", 255);
                widths = new double[256];
                for (int i = Math.Max(mystart, 0); i <= myend && i < widths.Length; i++)
                {
                    int j = i - mystart;
                    if (j < 0 || j >= myarray.Length)
                        break;
                    widths[i] = myarray[j];
                }
            }
            else
                widths = new double[256];

            encoding = PdfEncoding.ViewAssistant(fontDictionary[PdfNames.Encoding]);

            FontClosed();
        }

        /// <summary>
        /// Initializes a new instance of type 1 class with specified font path, metric path, size in points and embed option.
        /// </summary>
        /// <param name="metricsFile">Path to Afm format font metric which ends with AFM extension.</param>
        /// <param name="fontFile">Path to font file which ends with PFB or PFA extension.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        public static PdfType1Font CreateWithAfmMetrics(string metricsFile, string fontFile, double size, bool embed)
        {
            using (FileStream metricsStream = new FileStream(metricsFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream fontStream = new FileStream(fontFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return CreateWithAfmMetrics(metricsStream, fontStream, size, embed);
            }
        }

        /// <summary>
        /// Initializes a new instance of Type 1 font class, with specified font path, metric path, size in points and embed option.
        /// </summary>
        /// <param name="metricsFile">Path to Pfm format font metric which ends with PFM extension.</param>
        /// <param name="fontFile">Path to font file which ends with PFB or PFA extension.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        public static PdfType1Font CreateWithPfmMetrics(string metricsFile, string fontFile, double size, bool embed)
        {
            using (FileStream metricsStream = new FileStream(metricsFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream fontStream = new FileStream(fontFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return CreateWithPfmMetrics(metricsStream, fontStream, size, embed);
            }
        }

        /// <summary>
        /// Initializes a new instance of a Type 1 font class, that uses a font metric stream in Adobe AFM format, font stream with PFB format, a size in points and embed option.
        /// </summary>
        /// <param name="metricsStream">Font metric stream in Adobe AFM format.</param>
        /// <param name="fontStream">Font stream in PFB format.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        public static PdfType1Font CreateWithAfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
        {
            return new PdfType1Font(metricsStream, true, fontStream, size, embed);
        }

        /// <summary>
        /// Initializes a new instance of a Type 1 font class, that uses a font metric stream in Adobe PFM format, font stream with PFB format, a size in points and embed option.
        /// </summary>
        /// <param name="metricsStream">Font metric stream in Adobe PFM format.</param>
        /// <param name="fontStream">Font stream in PFB format.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        public static PdfType1Font CreateWithPfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
        {
            return new PdfType1Font(metricsStream, false, fontStream, size, embed);
        }

        /// <summary>
        /// Initializes the font dictionaries.
        /// </summary>
        /// <param name="afmInfo">Font metrics.</param>
        /// <param name="fontStream">Stream of font file.  Supply null if it is not needed.</param>
        /// <returns></returns>
        private PdfCosDictionaryContainer InitFontDictionaries(AfmFontInfo afmInfo, Stream fontStream)
        {
            widths = new double[256];
            for (int k = 0; k < 256; ++k)
            {
                if (afmInfo.JoinPackage.ContainsKey(k))
                    widths[k] = afmInfo.JoinPackage[k];
                else
                    widths[k] = afmInfo.SortFunction;
            }
            PdfCosDictionaryContainer fontDescriptorDict = new PdfCosDictionaryContainer();
            fontDescriptorDict[PdfNames.Type] = PdfNames.FontDescriptor;
            fontDescriptorDict[PdfNames.FontName] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(afmInfo.ViewAssistant));
            fontDescriptorDict[PdfNames.CapHeight] = new PdfCosNumber(afmInfo.ClearBookmark);
            fontDescriptorDict[PdfNames.Ascent] = new PdfCosNumber(afmInfo.SplitPage);
            fontDescriptorDict[PdfNames.Descent] = new PdfCosNumber(afmInfo.SearchForm);
            fontDescriptorDict[PdfNames.ItalicAngle] = new PdfCosNumber(afmInfo.ClearGroup);
            fontDescriptorDict[PdfNames.StemV] = new PdfCosNumber(afmInfo.OpenProject);
            fontDescriptorDict[PdfNames.FontBBox] = new PdfCosArray(afmInfo.FormatEditor);
            fontDescriptorDict[PdfNames.Flags] = new PdfCosNumber(afmInfo.SaveDialog);
            if (fontStream != null)
            {
                int[] mySizes = new int[3];
                PdfBlockStream pdf = PfbParser.ToggleToolbox(fontStream, out mySizes);
                PdfCosStream fontData = new PdfCosStream();
                fontData.InternalStream = PdfStreamFilters.Compress(pdf);
                pdf.Dispose();
                pdf = null;

                fontData[PdfNames.Filter] = PdfNames.FlateDecode;
                fontData[PdfNames.Length1] = new PdfCosNumber(mySizes[0]);
                fontData[PdfNames.Length2] = new PdfCosNumber(mySizes[1]);
                fontData[PdfNames.Length3] = new PdfCosNumber(mySizes[2]);
                fontDescriptorDict[PdfNames.FontFile] = fontData;
            }
            var d = new PdfCosDictionaryContainer
                {
                    [PdfNames.Type] = PdfNames.Font,
                    [PdfNames.Subtype] = PdfNames.Type1,
                    [PdfNames.BaseFont] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(afmInfo.ViewAssistant)),
                    [PdfNames.Name] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(afmInfo.ViewAssistant)),
                    [PdfNames.Encoding] = PdfNames.WinAnsiEncoding,
                    [PdfNames.FirstChar] = new PdfCosNumber(0),
                    [PdfNames.LastChar] = new PdfCosNumber(255)
                };

            PdfCosArray widthArray = new PdfCosArray(widths);
            d[PdfNames.Widths] = widthArray;
            d[PdfNames.FontDescriptor] = fontDescriptorDict;

            return d;
        }

        /// <summary>
        /// Builds the font metrics from the font descriptor, if it exists.
        /// </summary>
        void FontClosed()
        {
            PdfCosDictionary fontDescriptorDict = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

            if (fontDescriptorDict != null)
            {
                string fontName = PdfSyntaxHelper.UnescapeName(fontDescriptorDict.GetKeyValueAsString("/FontName", "/").Substring(1));

                PdfCosArray fontBBox = fontDescriptorDict[PdfNames.FontBBox] as PdfCosArray;
                if (fontBBox == null)
                    fontBBox = new PdfCosArray(new double[4]);

                double fontAscent = fontDescriptorDict.GetKeyValueAsNumber("/Ascent", 0);
                double fontDescent = fontDescriptorDict.GetKeyValueAsNumber("/Descent", 0);
                double fontLeading = fontDescriptorDict.GetKeyValueAsNumber("/Leading", 0);
                double fontCapHeight = fontDescriptorDict.GetKeyValueAsNumber("/CapHeight", 0);
                double fontXHeight = fontDescriptorDict.GetKeyValueAsNumber("/XHeight", 0);
                double stemV = fontDescriptorDict.GetKeyValueAsNumber("/StemV", 0);
                double stemH = fontDescriptorDict.GetKeyValueAsNumber("/StemH", 0);
                double avgWidth = fontDescriptorDict.GetKeyValueAsNumber("/AvgWidth", 0);
                double maxWidth = fontDescriptorDict.GetKeyValueAsNumber("/MaxWidth", 0);

                fontMetrics = new PdfFontMetrics(fontName, fontAscent, fontDescent, fontLeading,
                    fontCapHeight, fontXHeight, stemV, stemH, avgWidth,
                    maxWidth, fontBBox.ToDoubleArray());
            }
        }

        internal override double Ascent
        {
            get 
            {
                double fontAscent = 750;

                PdfCosDictionary fontDescriptorDict = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
                // Try capHeight first, if it is not found try ascent.
                if (fontDescriptorDict != null)
                    fontAscent = fontDescriptorDict.GetKeyValueAsNumber("/CapHeight", -1);

                if (fontAscent < 0)
                {
                    fontAscent = fontDescriptorDict.GetKeyValueAsNumber("/Ascent", -1);
                    if (fontAscent < 0)
                        fontAscent = 750;
                }

                return (Size * fontAscent) / (double)1000;
            }
        }

        internal override double LineSpacing
        {
            get
            {
                return Size;
            }
        }

        internal override bool IsSimpleFont
        {
            get
            {
                return true;
            }
        }


        internal override byte[] EncodeText(string text, bool isSelectedEncoding)
        {
            text = "(" + EscapeLiteralString(text) + ")";
            return encoding.DetachDatabase(text);
        }

        internal override double GetCharWidth(char charCode)
        {
            byte[] bytes = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(charCode.ToString());
            double v = 0;
            if (bytes[0] < widths.Length)
                v = widths[bytes[0]];
            return v;
        }
    }
}
