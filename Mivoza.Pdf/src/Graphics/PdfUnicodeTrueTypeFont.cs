using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents True Type font, which supports unicode encoding.
    /// This class allows text drawing with most Truetype fonts.
    /// It supports subsetting of font file, which allows embedding
    /// of glyphs used only in this document,
    /// making font files much smaller.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class supports embedding of TrueType fonts with subset.
    /// </para>
    /// <para>
    /// When subsetting a font file, only glyphs necessary for drawing text is embedded, making font
    /// files much smaller to be embedded to document.
    /// </para>
    /// </remarks>
    /// <seealso cref="PdfFont"/>
    public class PdfUnicodeTrueTypeFont : PdfTrueTypeFont
    {
        /// <summary>
        /// Initializes a new instance of Unicode TrueType font class with supplied
        /// PDF font dictionary, loaded from PDF file.
        /// </summary>
        /// <param name="fontDictionary">A PDF Cosobject, which represents a Font dictionary.</param>
        /// <param name="createSubDictionary">True if we need to create Decendant dictionary, false otherwise.</param>
        internal PdfUnicodeTrueTypeFont(PdfCosDictionary fontDictionary, bool createSubDictionary)
            : base(fontDictionary, createSubDictionary)
        {

        }

        /// <summary>
        /// Initializes a new instance of TrueType font class with specified font, size in points and embed option.
        /// </summary>
        /// <param name="path">Path to TrueType font file, which end with ttf extension.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        public PdfUnicodeTrueTypeFont(string path, double size, bool embed)
            : base(path, 0, size, embed, true, (OtfFeatureOptions)null)
        {

        }

        /// <summary>
        /// Initializes a new instance of TrueType font class with specified font path, sub font index in font collection, size in points and embed option.
        /// </summary>
        /// <param name="path">Path to TrueType font file, which end with ttf extension.</param>
        /// <param name="index">Sub font index in font collection. It starts from 0 base.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        public PdfUnicodeTrueTypeFont(string path, int index, double size, bool embed)
            : base(path, index, size, embed, true, (OtfFeatureOptions)null)
        {

        }

        /// <summary>
        /// Initializes a new instance of TrueType font class with supplied font stream, font size in points and embed option.
        /// </summary>
        /// <param name="stream">TrueType font stream.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        public PdfUnicodeTrueTypeFont(Stream stream, double size, bool embed)
            : base(stream, 0, size, embed, true, (OtfFeatureOptions)null)
        {

        }

        /// <summary>
        /// Initializes a new instance of TrueType font class with supplied font stream, sub font index in font collection, size in points and embed option.
        /// </summary>
        /// <param name="stream">TrueType font stream.</param>
        /// <param name="index">Sub font index in font collection. It starts from 0 base.</param>
        /// <param name="size">Font size in points.</param>
        /// <param name="embed">True if you want to embed font file to generated PDF document, false otherwise.</param>
        public PdfUnicodeTrueTypeFont(Stream stream, int index, double size, bool embed)
            : base(stream, index, size, embed, true, (OtfFeatureOptions)null)
        {

        }

        /// <summary>
        /// Copy constructor with unicode font.
        /// </summary>
        /// <param name="font">Font that can be composite or simple.</param>
        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font) : base(font)
        {
        }

        /// <summary>
        /// Copy constructor with size supplied.
        /// </summary>
        /// <param name="font">Font that can be composite or simple.</param>
        /// <param name="size">Font size in points.</param>
        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font, double size) : this(font)
        {
            Size = size;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable text copy for searching entire document.
        /// </summary>
        public bool EnableTextCopy
        {
            get
            {
                return enableTextCopy;
            }
            set
            {
                enableTextCopy = value;
            }
        }
    }
}
