using System.ComponentModel;
using System.IO;
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    #pragma warning disable 1591

    /// <summary>
    /// Represents a part of current graphics state. Used when a new graphics state is created.
    /// This class is not intended to be used directly from a app code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfGraphicsState
    {
        /// <summary>
        /// The path object is carried by reference into every copy made from this state.
        /// </summary>
        PdfPathVisualObject pathVisualObject;

        string tagName;

        double[] strokeColor;
        PdfColorSpace strokeColorSpace;
        string strokePatternColorID;
        string strokeColorSpaceID;

        double[] fillColor;
        PdfColorSpace fillColorSpace;
        string fillPatternColorID;
        string fillColorSpaceID;

        double lineWidth;
        double miterLimit;
        PdfLineCap lineCap;
        PdfLineJoin lineJoin;
        PdfBlendMode blendMode;

        double strokeAlpha;
        double fillAlpha;

        double dashPhase;
        double[] dashPattern;

        PdfMatrix ctm;

        PdfCosDictionary fontDictionary;
        double fontSize;
        string fontDictionaryID;

        PdfMatrix tm;
        PdfMatrix tlm;

        double characterSpacing;
        double wordSpacing;
        double horizontalScaling;
        double textLeading;
        PdfTextRenderingMode textRenderingMode;
        double textRise;

        int clipDepth;

        #region ~()

        /// <summary>
        /// The defaults are the values a page starts with: black in DeviceGray, line width 1, miter
        /// limit 10, no dash and identity matrices. The colour and line checks in WritePenChanges and WriteBrushChanges
        /// compare against these fields, so a changed default changes which operators the first pen
        /// or brush writes.
        /// </summary>
        public PdfGraphicsState()
        {
            strokeColorSpace = new PdfGrayColorSpace();
            strokeColorSpaceID = "/DeviceGray";
            strokePatternColorID = "";
            strokeColor = new double[] { 0 };

            fillColorSpace = new PdfGrayColorSpace();
            fillColorSpaceID = "/DeviceGray";
            fillPatternColorID = "";
            fillColor = new double[] { 0 };

            strokeAlpha = 1.0;
            fillAlpha = 1.0;

            lineWidth = 1;
            lineCap = PdfLineCap.Flat;
            lineJoin = PdfLineJoin.Miter;

            dashPhase = 0;
            dashPattern = new double[0];

            miterLimit = 10;

            ctm = new PdfMatrix();

            tm = new PdfMatrix();
            tlm = new PdfMatrix();

            characterSpacing = 0;
            wordSpacing = 0;
            // Horizontal scaling is kept as a factor, so 1 means unscaled.
            horizontalScaling = 1;
            textLeading = 0;
            textRenderingMode = PdfTextRenderingMode.FillText;
            textRise = 0;

            clipDepth = 0;

            blendMode = PdfBlendMode.Normal;

            tagName = "";

            pathVisualObject = null;
        }

        /// <summary>
        /// Copies a saved state so that a nested state can change without touching its parent.
        /// </summary>
        public PdfGraphicsState(PdfGraphicsState source)
        {
            // Colour spaces, the font dictionary and the path object are shared with the source.
            // Only the arrays and matrices get their own instances.
            strokeColorSpace = source.StrokeColorSpace;
            strokeColorSpaceID = source.StrokeColorSpaceID;
            strokePatternColorID = source.StrokePatternColorID;
            // A null array in the source stays null here. The clone keeps a later edit to the
            // source's array from reaching this copy.
            if (source.StrokeColor != null)
            {
                strokeColor = (double[])source.StrokeColor.Clone();
            }

            fillColorSpace = source.FillColorSpace;
            fillColorSpaceID = source.FillColorSpaceID;
            fillPatternColorID = source.FillPatternColorID;
            if (source.FillColor != null)
            {
                fillColor = (double[])source.FillColor.Clone();
            }

            strokeAlpha = source.StrokeAlpha;
            fillAlpha = source.FillAlpha;

            lineWidth = source.LineWidth;
            lineCap = source.LineCap;
            lineJoin = source.LineJoin;

            dashPhase = source.DashPhase;
            if (source.DashPattern != null)
            {
                dashPattern = (double[])source.DashPattern.Clone();
            }

            miterLimit = source.MiterLimit;

            // New matrices keep a transform applied to the copy from moving the source.
            ctm = new PdfMatrix(source.CTM);

            tm = new PdfMatrix(source.Tm);
            tlm = new PdfMatrix(source.Tlm);

            characterSpacing = source.CharacterSpacing;
            wordSpacing = source.WordSpacing;
            horizontalScaling = source.HorizontalScaling;
            textLeading = source.TextLeading;
            textRenderingMode = source.TextRenderingMode;
            textRise = source.TextRise;
            fontSize = source.FontSize;
            fontDictionaryID = source.FontDictionaryID;
            fontDictionary = source.FontDictionary;

            clipDepth = source.ClipDepth;

            blendMode = source.BlendMode;

            // The tag name is copied through the internal TagName property, not through a
            // public one.
            tagName = source.TagName;

            pathVisualObject = source.pathVisualObject;
        }

        #endregion

        #region Internal properties

        internal Mivoza.Pdf.Content.PdfPathVisualObject PathVisualObject
        {
            get
            {
                return pathVisualObject;
            }
            set
            {
                pathVisualObject = value;
            }
        }

        internal string TagName
        {
            get
            {
                return tagName;
            }
            set
            {
                tagName = value;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Represents color component values used when painting a stroke path.
        /// </summary>
        public virtual double[] StrokeColor
        {
            get
            {
                return strokeColor;
            }
            set
            {
                strokeColor = value;
            }
        }

        /// <summary>
        /// Represents a color space used when painting a stroke path.
        /// </summary>
        public PdfColorSpace StrokeColorSpace
        {
            get
            {
                return strokeColorSpace;
            }
            set
            {
                strokeColorSpace = value;
            }
        }

        /// <summary>
        /// Represents a string identifier of a color pattern that is used when painting a path.
        /// </summary>
        public string StrokePatternColorID
        {
            get
            {
                return strokePatternColorID;
            }
            set
            {
                strokePatternColorID = value;
            }
        }

        /// <summary>
        /// Represents a string identifier of a color space used when painting a stroke path.
        /// </summary>
        public string StrokeColorSpaceID
        {
            get
            {
                return strokeColorSpaceID;
            }
            set
            {
                strokeColorSpaceID = value;
            }
        }

        /// <summary>
        /// Represents color component values used when painting a fill path.
        /// </summary>
        public virtual double[] FillColor
        {
            get
            {
                return fillColor;
            }
            set
            {
                fillColor = value;
            }
        }

        /// <summary>
        /// Represents a color space used in a fill operation.
        /// </summary>
        public PdfColorSpace FillColorSpace
        {
            get
            {
                return fillColorSpace;
            }
            set
            {
                fillColorSpace = value;
            }
        }

        /// <summary>
        /// Represents a string identifier of a color pattern that is used when painting a path.
        /// </summary>
        public string FillPatternColorID
        {
            get
            {
                return fillPatternColorID;
            }
            set
            {
                fillPatternColorID = value;
            }
        }

        /// <summary>
        /// Represents a string identifier of a color space used in a fill color operation.
        /// </summary>
        public string FillColorSpaceID
        {
            get
            {
                return fillColorSpaceID;
            }
            set
            {
                fillColorSpaceID = value;
            }
        }

        /// <summary>
        /// Represents a line width.
        /// </summary>
        public double LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
            }
        }

        /// <summary>
        /// Represents a miter limit.
        /// </summary>
        public double MiterLimit
        {
            get
            {
                return miterLimit;
            }
            set
            {
                miterLimit = value;
            }
        }

        /// <summary>
        /// Represents a line cap used when painting a stroke path.
        /// </summary>
        public PdfLineCap LineCap
        {
            get
            {
                return lineCap;
            }
            set
            {
                lineCap = value;
            }
        }

        /// <summary>
        /// Represents a line join used when painting a stroke path.
        /// </summary>
        public PdfLineJoin LineJoin
        {
            get
            {
                return lineJoin;
            }
            set
            {
                lineJoin = value;
            }
        }

        /// <summary>
        /// Represents a blend mode.
        /// </summary>
        public PdfBlendMode BlendMode
        {
            get
            {
                return blendMode;
            }
            set
            {
                blendMode = value;
            }
        }

        /// <summary>
        /// Represents a constant shape or constant opacity for stroking operations.
        /// </summary>
        public double StrokeAlpha
        {
            get
            {
                return strokeAlpha;
            }
            set
            {
                strokeAlpha = value;
            }
        }

        /// <summary>
        /// Represents a constant shape or constant opacity for non-stroking operations.
        /// </summary>
        public double FillAlpha
        {
            get
            {
                return fillAlpha;
            }
            set
            {
                fillAlpha = value;
            }
        }

        /// <summary>
        /// Represents a dash phase used when painting a stroke path.
        /// </summary>
        public double DashPhase
        {
            get
            {
                return dashPhase;
            }
            set
            {
                dashPhase = value;
            }
        }

        /// <summary>
        /// Represents a dash pattern used when painting a stroke path.
        /// </summary>
        public double[] DashPattern
        {
            get
            {
                return dashPattern;
            }
            set
            {
                dashPattern = value;
            }
        }

        /// <summary>
        /// Represents a current transformation matrix.
        /// </summary>
        public PdfMatrix CTM
        {
            get
            {
                return ctm;
            }
            set
            {
                ctm = value;
            }
        }

        /// <summary>
        /// Represents a dictionary of a currently active font.
        /// </summary>
        public PdfCosDictionary FontDictionary
        {
            get
            {
                return fontDictionary;
            }
            set
            {
                fontDictionary = value;
            }
        }

        /// <summary>
        /// Represents a size of a currently active font.
        /// </summary>
        public double FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
            }
        }

        /// <summary>
        /// Represents a string identifier of a currently active font.
        /// </summary>
        public string FontDictionaryID
        {
            get
            {
                return fontDictionaryID;
            }
            set
            {
                fontDictionaryID = value;
            }
        }

        /// <summary>
        /// Represents a text matrix.
        /// </summary>
        public PdfMatrix Tm
        {
            get
            {
                return tm;
            }
            set
            {
                tm = value;
            }
        }

        /// <summary>
        /// Represents a text line matrix.
        /// </summary>
        public PdfMatrix Tlm
        {
            get
            {
                return tlm;
            }
            set
            {
                tlm = value;
            }
        }

        /// <summary>
        /// Represents a character spacing in a text.
        /// </summary>
        public double CharacterSpacing
        {
            get
            {
                return characterSpacing;
            }
            set
            {
                characterSpacing = value;
            }
        }

        /// <summary>
        /// Represents a word spacing in a text.
        /// </summary>
        public double WordSpacing
        {
            get
            {
                return wordSpacing;
            }
            set
            {
                wordSpacing = value;
            }
        }

        /// <summary>
        /// Represents a horizontal scaling in a text painting.
        /// </summary>
        public double HorizontalScaling
        {
            get
            {
                return horizontalScaling;
            }
            set
            {
                horizontalScaling = value;
            }
        }

        /// <summary>
        /// Represents a text leading in a text.
        /// </summary>
        public double TextLeading
        {
            get
            {
                return textLeading;
            }
            set
            {
                textLeading = value;
            }
        }

        /// <summary>
        /// Represents a text rendering mode.
        /// </summary>
        public PdfTextRenderingMode TextRenderingMode
        {
            get
            {
                return textRenderingMode;
            }
            set
            {
                textRenderingMode = value;
            }
        }

        /// <summary>
        /// Represents a text rise in a text painting.
        /// </summary>
        public double TextRise
        {
            get
            {
                return textRise;
            }
            set
            {
                textRise = value;
            }
        }

        /// <summary>
        /// Represents a number of paths used to clip a current graphics content.
        /// </summary>
        public int ClipDepth
        {
            get
            {
                return clipDepth;
            }
            set
            {
                clipDepth = value;
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Writes only the stroke operators whose values differ from this state, then stores the
        /// new values. Writing the same value again would only add redundant operators to the
        /// content stream. A null pen writes nothing.
        /// </summary>
        internal void WritePenChanges(Stream stream, PdfPen strokePen, PdfContentStreamContainer container)
        {
            if (strokePen == null)
            {
                return;
            }

            if (strokePen.Color != null)
            {
                string patColor;
                string patID = null;
                double[] tilecolor = null;

                // A pattern colour is written as a pattern name rather than as plain components.
                if (strokePen.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
                {
                    PdfPattern pattern = (strokePen.Color.ColorSpace as PdfPatternColorSpace).Pattern;
                    // An uncoloured tiling pattern has no colour of its own, so the pen must
                    // supply one. Its colour space is registered, and its name is placed at index
                    // 1 of the pattern colour space array before the space is written.
                    if (pattern is PdfUncoloredTilingPattern)
                    {
                        PdfPatternPen pen = strokePen as PdfPatternPen;
                        // Throws here before any operator is written, so the stream is left
                        // unchanged.
                        if (pen.UncoloredPatternPaintColor == null)
                        {
                            throw new ArgumentException("The pattern pen uses an uncolored pattern but it does not specify a color for painting the pattern.");
                        }

                        tilecolor = pen.UncoloredPatternPaintColor.Components;
                        string patCS = container.ProcessDrive(pen.UncoloredPatternPaintColor.ColorSpace);
                        patColor = container.ProcessDrive(strokePen.Color.ColorSpace);
                        (strokePen.Color.ColorSpace as PdfPatternColorSpace).FormatBookmark[1] = new PdfCosName(patCS);
                    }
                    else
                    {
                        // A coloured pattern needs no underlying space, so the plain Pattern space
                        // name is enough.
                        patColor = "/Pattern";
                    }
                    patID = container.ToggleNode(pattern);
                }
                else
                {
                    patColor = container.ProcessDrive(strokePen.Color.ColorSpace);
                }

                // When this check passes against the stored components, no colour operator is
                // written at all.
                if (!strokePen.Color.ListDevice(strokeColor))
                {
                    // The colour space operator is written only when the space itself changes. A
                    // colour change within the same space writes only the new components.
                    if (!strokePen.Color.ColorSpace.Equals(strokeColorSpace))
                    {
                        ContentStreamWriter.SetStrokeColorSpace(stream, patColor);
                    }

                    strokeColor = strokePen.Color.Components;
                    strokeColorSpace = strokePen.Color.ColorSpace;
                    // Without a pattern ID the components are written directly. With one, the
                    // pattern name is written, plus the tint components for an uncoloured pattern.
                    if (patID == null)
                    {
                        ContentStreamWriter.SetStrokeColor(stream, strokeColorSpace, strokeColor, 0, strokeColor.Length);
                    }
                    else
                    {
                        if (tilecolor == null)
                        {
                            ContentStreamWriter.SetStrokeColorWithPattern(stream, strokeColorSpace, patID, null, 0, 0);
                        }
                        else
                        {
                            ContentStreamWriter.SetStrokeColorWithPattern(stream, strokeColorSpace, patID, tilecolor, 0, tilecolor.Length);
                        }
                    }
                }
            }

            // Width, cap, join and dash are each checked on their own, so changing one writes one
            // operator.
            if (strokePen.Width != lineWidth)
            {
                lineWidth = strokePen.Width;
                ContentStreamWriter.SetLineWidth(stream, lineWidth);
            }

            if (strokePen.LineCap != lineCap)
            {
                lineCap = strokePen.LineCap;
                ContentStreamWriter.SetLineCap(stream, (int)lineCap);
            }

            if (strokePen.LineJoin != lineJoin)
            {
                lineJoin = strokePen.LineJoin;
                ContentStreamWriter.SetLineJoin(stream, (int)lineJoin);
            }

            // The dash array is compared by reference.
            if ((strokePen.DashOffset != dashPhase) || (strokePen.DashPattern != dashPattern))
            {
                dashPhase = strokePen.DashOffset;
                // A copy is stored so that later edits to the pen's array cannot change the cached
                // value without an operator being written.
                dashPattern = (strokePen.DashPattern != null) ? (double[])strokePen.DashPattern.Clone() : null;
                ContentStreamWriter.SetDashPattern(stream, dashPattern, dashPhase);
            }
        }

        /// <summary>
        /// This is the fill counterpart of the pen overload. A brush carries only a colour, so no
        /// line settings are written. A null brush, or a brush without a colour, writes nothing.
        /// </summary>
        internal void WriteBrushChanges(Stream stream, PdfBrush fillBrush, PdfContentStreamContainer container)
        {
            if ((fillBrush == null) || (fillBrush.Color == null))
            {
                return;
            }

            string patColor;
            string patID = null;
            double[] tilecolor = null;

            if (fillBrush.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                PdfPattern pattern = (fillBrush.Color.ColorSpace as PdfPatternColorSpace).Pattern;

                // Same rule as for pens: an uncoloured tiling pattern needs the brush to name the
                // paint colour.
                if (pattern is PdfUncoloredTilingPattern)
                {
                    PdfPatternBrush brush = fillBrush as PdfPatternBrush;

                    if (brush.UncoloredPatternPaintColor == null)
                    {
                        throw new ArgumentException("The pattern brush uses an uncolored pattern but it does not specify a color for painting the pattern.");
                    }

                    tilecolor = brush.UncoloredPatternPaintColor.Components;
                    string patCS = container.ProcessDrive(brush.UncoloredPatternPaintColor.ColorSpace);
                    patColor = container.ProcessDrive(fillBrush.Color.ColorSpace);
                    (fillBrush.Color.ColorSpace as PdfPatternColorSpace).FormatBookmark[1] = new PdfCosName(patCS);
                }
                else
                {
                    patColor = "/Pattern";
                }
                patID = container.ToggleNode(pattern);
            }
            else
            {
                patColor = container.ProcessDrive(fillBrush.Color.ColorSpace);
            }

            // The fill components and the fill space are cached apart from the stroke ones,
            // because fill and stroke colours are independent in the content stream.
            if (!fillBrush.Color.ListDevice(fillColor))
            {
                if (!fillBrush.Color.ColorSpace.Equals(fillColorSpace))
                {
                    ContentStreamWriter.SetFillColorSpace(stream, patColor);
                }

                fillColor = fillBrush.Color.Components;
                fillColorSpace = fillBrush.Color.ColorSpace;
                if (patID == null)
                {
                    ContentStreamWriter.SetFillColor(stream, fillColorSpace, fillColor, 0, fillColor.Length);
                }
                else
                {
                    if (tilecolor == null)
                    {
                        ContentStreamWriter.SetFillColorWithPattern(stream, fillColorSpace, patID, null, 0, 0);
                    }
                    else
                    {
                        ContentStreamWriter.SetFillColorWithPattern(stream, fillColorSpace, patID, tilecolor, 0, tilecolor.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the active font's base name, without a subset prefix or a leading slash. It
        /// returns an empty string when no font is set or the dictionary has no BaseFont entry.
        /// </summary>
        internal string GetFontBaseName()
        {
            string fontName = "";

            if (fontDictionary != null)
            {
                fontName = fontDictionary.GetKeyValueAsString("/BaseFont", "");
                int plusSignIndex = fontName.IndexOf("+");

                // A subset name such as "/ABCDEF+Arial" becomes "Arial". Everything up to and
                // including the first plus sign is dropped, which also removes the slash.
                if (plusSignIndex >= 0)  // subset font
                {
                    fontName = fontName.Substring(plusSignIndex + 1);
                }
                else if (fontName.StartsWith("/"))
                {
                    fontName = fontName.Substring(1);
                }
            }

            return fontName;
        }

        #endregion
    }

    #pragma warning restore 1591
}
