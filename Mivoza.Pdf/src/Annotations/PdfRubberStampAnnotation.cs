/*
 * Builds and edits a rubber stamp annotation and draws its normal appearance itself. The public
 * constructor fills a new dictionary with a default stamp name, a unit rectangle and red, while
 * the internal one wraps a parsed dictionary as it is. The StampName, Opacity, Color and Rectangle
 * setters store their value in the dictionary before calling RebuildAppearance, which reads the
 * same values back, so that order matters. StampName, Opacity and Rectangle redraw only for names
 * accepted by PdfRubberStampAnnotationName.IsDefault, while Color redraws on every assignment.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents rubber stamp PDF annotation.
    /// </summary>
    public class PdfRubberStampAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Initialize a new instance of the PdfRubberStampAnnotation class.
        /// </summary>
        public PdfRubberStampAnnotation()
        {
            CosDictionary[PdfNames.Subtype] = PdfNames.Stamp;
            CosDictionary[PdfNames.Name] = PdfNames.Draft;
            // Starts as a 1 by 1 rectangle at the origin, and RebuildAppearance takes the stamp's
            // bounding box from this rectangle's width and height.
            CosDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // Three components make the Color getter read this back as RGB, scaled to 255, 0, 0.
            CosDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            annotationType = PdfAnnotationType.RubberStamp;
        }
        internal 
        PdfRubberStampAnnotation(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {
            // The parsed dictionary is used as it stands: no default name, rectangle or color is
            // added.
            annotationType = PdfAnnotationType.RubberStamp;
        }
        /// <summary>
        /// Gets or sets logical name that specifies stamp image appearance.
        /// </summary>
        public string StampName
        {
            get
            {
                // Reads /Name with "/" as the fallback, drops the leading slash and unescapes the
                // rest, so a stored /Draft yields "Draft".
                return PdfSyntaxHelper.UnescapeName(CosDictionary.GetKeyValueAsString("/Name", "/").Substring(1));
            }
            set
            {
                if (value == null || value == "")
                {
                    throw new ArgumentNullException("StampName cannot be null or empty.");
                }
                // Assigning the current name writes nothing and skips the redraw.
                if (value != StampName)
                {
                    // A standard name is stored without escaping and redrawn. Any other name is
                    // escaped for PDF name syntax and keeps the existing appearance.
                    if (PdfRubberStampAnnotationName.IsDefault(value))
                    {
                        CosDictionary[PdfNames.Name] = PdfNames.GetMatchingName("/" + value);
                        RebuildAppearance();
                    }
                    else
                    {
                        CosDictionary[PdfNames.Name] = PdfNames.GetMatchingName("/" + PdfSyntaxHelper.EscapeName(value));
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets value of constant opacity which shall be applied to all visible elements of annotation in its closed state (from 0 to 1).
        /// </summary>
        public override double Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                // An unchanged value skips both the write and the redraw.
                if (Opacity != value)
                {
                    base.Opacity = value;
                    // Only standard stamps are redrawn, because only their appearance comes from
                    // RebuildAppearance.
                    if (PdfRubberStampAnnotationName.IsDefault(StampName))
                    {
                        RebuildAppearance();
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the annotation.
        /// </summary>
        public PdfColor Color
        {
            get
            {
                PdfColor retVal = null;
                // The number of entries in /C selects the color model: 1 is gray, 3 is RGB and 4
                // is CMYK. Any other count, or a missing array, returns null.
                PdfCosArray colors = CosDictionary[PdfNames.C] as PdfCosArray;
                if (colors != null)
                {
                    double[] compColors = colors.ToDoubleArray();
                    switch (compColors.Length)
                    {
                        case 1:
                            {
                                retVal = new PdfGrayColor(compColors[0]);
                                break;
                            }
                        case 3:
                            {
                                // Each 0..1 component is scaled to a byte with rounding, so 0.5
                                // gives 255 * 0.5 + 0.5 = 128.
                                retVal = new PdfRgbColor((byte)(255 * compColors[0] + 0.5), (byte)(255 * compColors[1] + 0.5), (byte)(255 * compColors[2] + 0.5));
                                break;
                            }
                        case 4:
                            {
                                retVal = new PdfCmykColor(compColors[0], compColors[1], compColors[2], compColors[3]);
                                break;
                            }
                    }
                }
                return retVal;
            }
            set
            {
                if (value != null)
                {
                    // Only gray, RGB and CMYK are accepted, which are the component counts the
                    // getter can read back.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray)
                    {
                        if (value.ColorSpace.Type != PdfColorSpaceType.Rgb)
                        {
                            if (value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                            {
                                throw new ArgumentOutOfRangeException("Color", "Color must be Gray, RGB or CMYK.");
                            }
                        }
                    }
                    double[] comps = value.Components;
                    CosDictionary[PdfNames.C] = new PdfCosArray(comps);
                }
                else
                {
                    // After /C is cleared, the getter returns null and the rebuilt stream draws no
                    // border or text.
                    CosDictionary[PdfNames.C] = null;
                }
                RebuildAppearance();
            }
        }
        internal override PdfStandardRectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }
            set
            {
                base.Rectangle = value;
                // A new rectangle changes the bounding box, so standard stamps are redrawn to fit
                // it.
                if (PdfRubberStampAnnotationName.IsDefault(StampName))
                {
                    RebuildAppearance();
                }
            }
        }
        /// <summary>
        /// Renders the upper-cased stamp name in 10-point Helvetica Bold into a separate text form.
        /// It then builds an outer form that strokes a rounded border and stretches that text form
        /// over the box, and stores the outer form as /AP /N.
        /// </summary>
        internal override void 
        RebuildAppearance()
        {
            // Marks the appearance as generated by this method rather than taken from a parsed
            // file.
            isStandardAppearance = true;
            string stampText = (StampName ?? " ").ToUpper();
            PdfStandardFont titleFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
            // The text form is exactly as wide as the text and as tall as the font size, so
            // centering at its midpoint fills it before it is stretched.
            PdfFormXObject headerGraphics = new PdfFormXObject(titleFont.GetTextWidth(stampText), titleFont.Size);
            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();
            options.Font = titleFont;
            options.Brush = new PdfBrush(Color);
            PdfStringLayoutOptions opt = new PdfStringLayoutOptions();
            opt.X = headerGraphics.Width / 2;
            opt.Y = headerGraphics.Height / 2;
            opt.HorizontalAlign = PdfStringHorizontalAlign.Center;
            opt.VerticalAlign = PdfStringVerticalAlign.Middle;
            headerGraphics.Graphics.DrawString(stampText, options, opt);
            headerGraphics.Graphics.CompressAndClose();
            PdfCosStream cosStreamForm = new PdfCosStream();
            cosStreamForm[PdfNames.Type] = PdfNames.XObject;
            cosStreamForm[PdfNames.Subtype] = PdfNames.Form;
            cosStreamForm[PdfNames.FormType] = new PdfCosNumber(1);
            PdfCosDictionary XObjects = new PdfCosDictionary();
            // The text form is registered under /StampText, the resource name that the drawing
            // call below refers to.
            XObjects["/StampText"] = headerGraphics.ContentStreamContainer;
            PdfCosArray procSetArray = new PdfCosArray();
            procSetArray.Add(PdfNames.PDF);
            PdfCosDictionary resourceDictionary = new PdfCosDictionary();
            resourceDictionary[PdfNames.ProcSet] = procSetArray;
            resourceDictionary[PdfNames.XObject] = XObjects;
            string gState = "";
            // An ExtGState with both stroke (CA) and fill (ca) alpha is added only for opacity
            // from 0 up to but not including 1. Otherwise gState stays empty and no gs operator is
            // written.
            if (Opacity < 1.0)
            {
                if (Opacity >= 0)
                {
                    PdfCosDictionary d_opacity = new PdfCosDictionaryContainer();
                    d_opacity[PdfNames.Type] = PdfNames.ExtGState;
                    d_opacity[PdfNames.CA] = new PdfCosNumber(Opacity);
                    d_opacity[PdfNames.ca] = new PdfCosNumber(Opacity);
                    PdfCosDictionary extGStates = new PdfCosDictionary();
                    extGStates["/Opacity"] = d_opacity;
                    resourceDictionary[PdfNames.ExtGState] = extGStates;
                    gState = "/Opacity gs\r\n";
                }
            }
            cosStreamForm[PdfNames.Resources] = resourceDictionary;
            cosStreamForm.InternalStream = new PdfBlockStream();
            ContentStreamWriter.SetGraphicsState(cosStreamForm.InternalStream, gState);
            // The box is the rectangle's size placed at the origin: a rectangle 100, 200, 250, 260
            // gives 0, 0, 150, 60, and Math.Abs keeps it positive if the corners are reversed.
            double[] rectArr = Rectangle.GetValues();
            double[] bboxArr = new double[] { 0, 0, Math.Abs(rectArr[2] - rectArr[0]), Math.Abs(rectArr[3] - rectArr[1]) };
            double tmp;
            // For quarter turns, width and height swap (150, 60 becomes 60, 150), and the rotation
            // matrix below maps the box back onto the page.
            if (Rotation == 90 || Rotation == -90 || Rotation == 270 || Rotation == -270)
            {
                tmp = bboxArr[2];
                bboxArr[2] = bboxArr[3];
                bboxArr[3] = tmp;
            }
            cosStreamForm[PdfNames.BBox] = new PdfCosArray(bboxArr);
            double[] matrixArr = ContentStreamWriter.PageRotationMatrix(bboxArr, Rotation);
            cosStreamForm[PdfNames.Matrix] = new PdfCosArray(matrixArr);
            // Drawing happens only when a color is set. Otherwise the stream holds just the
            // graphics state and is left uncompressed.
            if (Color != null)
            {
                // Fills the doubleBuffer field with the color's components, and len of them are
                // used for both the fill and the stroke color.
                int len = Color.GetComponents(doubleBuffer, 0);
                ContentStreamWriter.SetFillColorSpace(cosStreamForm.InternalStream, Color.ColorSpace.FreePlugin);
                ContentStreamWriter.SetFillColor(cosStreamForm.InternalStream, Color.ColorSpace, doubleBuffer, 0, len);
                ContentStreamWriter.SetStrokeColorSpace(cosStreamForm.InternalStream, Color.ColorSpace.FreePlugin);
                ContentStreamWriter.SetStrokeColor(cosStreamForm.InternalStream, Color.ColorSpace, doubleBuffer, 0, len);
                ContentStreamWriter.SetLineWidth(cosStreamForm.InternalStream, 1);
                // The border is inset 1 unit on each side with 5-unit corner radii, so a 150 by 60
                // box gets a 148 by 58 outline starting at (1, 1).
                ContentStreamWriter.DrawRoundedRectangle(cosStreamForm.InternalStream, 1, 1, bboxArr[2] - 2, bboxArr[3] - 2, 5, 5, 0);
                ContentStreamWriter.Stroke(cosStreamForm.InternalStream);
                // Flips the y axis and shifts by 10 before the text form is placed.
                ContentStreamWriter.ConcatenateMatrix(cosStreamForm.InternalStream, 1, 0, 0, -1, 0, 10);
                // The text scale factors are (box width − 8) / text width and box height / text
                // height, so a 150-wide box and a 40-wide text form give 142 / 40 = 3.55.
                ContentStreamWriter.DrawXObject(cosStreamForm.InternalStream, "/StampText", 4, 0, headerGraphics.Width, headerGraphics.Height, 0, (bboxArr[2] - 8) / headerGraphics.Width, bboxArr[3] / headerGraphics.Height, 1, 1);
                cosStreamForm.InternalStream = PdfStreamFilters.Compress(cosStreamForm.InternalStream);
                // /Filter is set together with compression so that readers inflate the stream.
                cosStreamForm[PdfNames.Filter] = PdfNames.FlateDecode;
            }
            PdfCosDictionary ap = new PdfCosDictionary();
            ap[PdfNames.N] = cosStreamForm;
            // Replaces any existing /AP, and the appearance field wraps the same stream.
            CosDictionary[PdfNames.AP] = ap;
            appearance = new PdfAnnotationAppearance(cosStreamForm);
        }
    }
}
