using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents the text fragment which is a collection of PdfTextGlyph objects sharing the same drawing state.
    /// </summary>
    public sealed class PdfTextFragment
    {
        private string text;
        private string fontName;
        private double fontSize;
        private double transFontSize;
        private PdfPoint[] fragCorners;
        private PdfTextGlyphCollection glyphs;
        private PdfPen pen;
        private PdfBrush brush;
        private PdfCosDictionary fontDict;

        internal PdfTextFragment()
        {
            fragCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
        }

        /// <summary>
        /// Gets the text string value converted from glyphs.
        /// </summary>
        public string Text
        {
            get { return text; }
            internal set { text = value; }
        }

        /// <summary>
        /// Gets the PostScript name of the font being used.
        /// </summary>
        public string PostScriptFontName
        {
            get { return fontName; }
            internal set { fontName = value; }
        }

        /// <summary>
        /// Gets the friendly or common name of the font.
        /// The last four identifiers are the most commonly appended to the font name, indicating which style variant (Bold, BoldItalic, Italic, SemiBold) to apply to the font name.
        /// All other strings should be left alone and used to describe the font in a UI or query list.
        /// </summary>
        public string FriendlyFontName
        {
            get
            {
                string initialName = fontName;
                bool isBold = false;
                bool isItalic = false;
                bool isSemiBold = false;

                if (initialName.IndexOf("-BoldOblique") != -1)
                {
                    // Arial-BoldOblique -> Arial-BoldItalic
                    initialName = initialName.Replace("-BoldOblique", "-BoldItalic");
                }

                if (initialName.IndexOf("-Oblique") != -1)
                {
                    // Arial-Oblique -> Arial-Italic
                    initialName = initialName.Replace("-Oblique", "-Italic");
                }

                if (initialName.EndsWith("-BoldItalic"))
                {
                    isBold = true;
                    isItalic = true;
                    initialName = initialName.Remove(initialName.Length - "-BoldItalic".Length, "-BoldItalic".Length); // remove style name
                }

                if (initialName.EndsWith("-Bold"))
                {
                    isBold = true;
                    initialName = initialName.Remove(initialName.Length - "-Bold".Length, "-Bold".Length); // remove style name
                }

                if (initialName.EndsWith("-SemiBold"))
                {
                    isSemiBold = true;
                    initialName = initialName.Remove(initialName.Length - "-SemiBold".Length, "-SemiBold".Length); // remove style name
                }

                if (initialName.EndsWith("-Italic"))
                {
                    isItalic = true;
                    initialName = initialName.Remove(initialName.Length - "-Italic".Length, "-Italic".Length); // remove style name
                }

                if (initialName.EndsWith("MT"))
                {
                    initialName = initialName.Remove(initialName.Length - 2, 2);
                }

                if (initialName.EndsWith("PS"))
                {
                    initialName = initialName.Remove(initialName.Length - "PS".Length, "PS".Length);
                }

                int index = initialName.IndexOf("MT-");

                if (index != -1)
                {
                    initialName = initialName.Remove(index, "MT-".Length);
                }

                if (isBold)
                    initialName += "/Bold";

                if (isSemiBold)
                    initialName += "/SemiBold";

                if (isItalic)
                    initialName += "/Italic";

                return initialName;
            }
        }

        /// <summary>
        /// Gets the font size of the current text fragment.
        /// </summary>
        public double FontSize
        {
            get
            {
                return fontSize;
            }
            internal set
            {
                fontSize = value;
                transFontSize = fontSize;
            }
        }

        /// <summary>
        /// Gets the transformed font size of the current text fragment.
        /// </summary>
        public double TransformedFontSize
        {
            get
            {
                return transFontSize;
            }
            internal set
            {
                transFontSize = value;
            }
        }

        /// <summary>
        /// Gets the PdfPoint array of fragment boundaries.
        /// </summary>
        public PdfPoint[] FragmentCorners
        {
            get
            {
                return fragCorners;
            }
            internal set
            {
                fragCorners = value;
            }
        }

        /// <summary>
        /// Gets the boundaries of the fragment as a PdfVisualRectangle.
        /// </summary>
        public PdfVisualRectangle VisualBounds
        {
            get
            {
                var p1 = fragCorners[0];
                var p2 = fragCorners[3];
                var p3 = fragCorners[1];
                var p4 = fragCorners[2];

                double minX = Math.Min(Math.Min(p1.X, p3.X), Math.Min(p4.X, p2.X));
                double minY = Math.Min(Math.Min(p1.Y, p3.Y), Math.Min(p4.Y, p2.Y));

                double maxX = Math.Max(Math.Max(p1.X, p3.X), Math.Max(p4.X, p2.X));
                double maxY = Math.Max(Math.Max(p1.Y, p3.Y), Math.Max(p4.Y, p2.Y));

                return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
            }
        }

        /// <summary>
        /// Returns a collection of glyphs contained in the current fragment.
        /// </summary>
        public PdfTextGlyphCollection Glyphs
        {
            get
            {
                return glyphs;
            }
            internal set
            {
                glyphs = value;

                var sb = new StringBuilder();

                for (int i = 0; i < glyphs.Count; i++)
                {
                    sb.Append(glyphs[i].Text);
                }

                text = sb.ToString();
            }
        }

        /// <summary>
        /// Gets the pen used to draw the text when rendering.
        /// </summary>
        public PdfPen Pen
        {
            get
            {
                return pen;
            }
            internal set
            {
                pen = value;
            }
        }

        /// <summary>
        /// Gets the brush used to draw the text when rendering.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return brush;
            }
            internal set
            {
                brush = value;
            }
        }

        internal PdfCosDictionary FontDictionary
        {
            get
            {
                return fontDict;
            }
            set
            {
                fontDict = value;
            }
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// Returns the embedded font data.
        /// </summary>
        public byte[] GetEmbeddedFontData()
        {
            byte[] embeddedFontData = null;

            PdfCosDictionary fontDictionary = fontDict;

            var pdfCosDescendantFonts = fontDictionary[PdfNames.DescendantFonts] as PdfCosArray; // for Type 0 fonts only.

            if (pdfCosDescendantFonts != null)
            {
                if (pdfCosDescendantFonts.Length > 0)
                    fontDictionary = pdfCosDescendantFonts[0] as PdfCosDictionary; // for Type 0 fonts only.
            }

            if (fontDictionary != null)
            {
                var pdfCosFontDescriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

                if (pdfCosFontDescriptor != null)
                {
                    var pdfCosFontData = pdfCosFontDescriptor[PdfNames.FontFile] as PdfCosStream;

                    if (pdfCosFontData == null)
                    {
                        pdfCosFontData = pdfCosFontDescriptor[PdfNames.FontFile2] as PdfCosStream;

                        if (pdfCosFontData == null)
                        {
                            pdfCosFontData = pdfCosFontDescriptor[PdfNames.FontFile3] as PdfCosStream;
                        }
                    }

                    if (pdfCosFontData != null)
                    {
                        var fontStream = pdfCosFontData.DecodedStream;
                        embeddedFontData = new byte[fontStream.Length];
                        int red = fontStream.Read(embeddedFontData, 0, embeddedFontData.Length);
                        fontStream.Position = 0;
                    }
                }
            }

            return embeddedFontData;
        }

        internal PdfTextFragment GetFragment(int offset, int count)
        {
            if (offset < 0)
                offset = 0;

            if (offset + count > glyphs.Count)
                count = glyphs.Count - offset;

            if (offset == 0)
            {
                if (count == glyphs.Count)
                    return this;
            }

            var fragment = new PdfTextFragment();
            fragment.PostScriptFontName = fontName;
            fragment.FontSize = fontSize;
            fragment.TransformedFontSize = transFontSize;
            fragment.FontDictionary = fontDict;

            fragment.Pen = pen;
            fragment.Brush = brush;

            var glyphList = new List<PdfTextGlyph>();

            for (int i = offset; i < offset + count; i++)
            {
                glyphList.Add(glyphs[i]);
            }

            fragment.Glyphs = new PdfTextGlyphCollection(glyphList);

            fragment.Adjust(); // update fragment corners
            return fragment;
        }

        internal void Adjust()
        {
            if (glyphs.Count > 0)
            {
                fragCorners[0] = glyphs[0].GlyphCorners[0];
                fragCorners[1] = glyphs[glyphs.Count - 1].GlyphCorners[1];
                fragCorners[2] = glyphs[glyphs.Count - 1].GlyphCorners[2];
                fragCorners[3] = glyphs[0].GlyphCorners[3];
                return;
            }

            fragCorners[0] = new PdfPoint(0, 0);
            fragCorners[1] = new PdfPoint(0,0);
            fragCorners[2] = new PdfPoint(0,0);
            fragCorners[3] = new PdfPoint(0, 0);
        }
    }

    /// <summary>
    /// Represents read only collection of PdfTextFragment objects.
    /// </summary>
    public sealed class PdfTextFragmentCollection : ReadOnlyCollection<PdfTextFragment>
    {
        internal PdfTextFragmentCollection(IList<PdfTextFragment> fragments)
            : base(fragments)
        {
        }
    }
}
