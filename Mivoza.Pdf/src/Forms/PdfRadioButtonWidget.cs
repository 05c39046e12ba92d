using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents radio button form widget.
    /// </summary>
    public class PdfRadioButtonWidget : PdfCheckWidget
    {
        // constructors
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfRadioButtonWidget class.
        /// </summary>
        public PdfRadioButtonWidget()
        {
            // Initialize Constants.
            AnnotationDictionary[PdfNames.Type] = PdfNames.Annot;
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;

            // /H /I selects inverted highlighting while the button is pressed, and /AS /Off starts
            // the widget in its unchecked appearance state.
            AnnotationDictionary[PdfNames.H] = PdfNames.I;
            AnnotationDictionary[PdfNames.AS] = PdfNames.Off;

            // The 1×1 rectangle and flag 4 (print) are placeholders until the caller places the
            // widget.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.F] = new PdfCosNumber((double)4);

            // The /AP entry gets a dictionary whose /N entry maps /Yes to a null object. This
            // reserves the checked state name before any real appearance stream exists.
            PdfCosDictionary AP = new PdfCosDictionary();
            AP[PdfNames.Yes] = PdfCosNull.Instance;

            PdfCosDictionary N = new PdfCosDictionary();
            N[PdfNames.N] = AP;

            AnnotationDictionary[PdfNames.AP] = N;

            // ZapfDingbats at size 1 and black text are the defaults used to draw the check glyph.
            Font = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 1);

            TextColor = new PdfRgbColor(0, 0, 0);

            CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);

            UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
        }

        /// <summary>
        /// Wraps a widget dictionary read from an existing document, and none of the defaults above
        /// are applied.
        /// </summary>
        internal PdfRadioButtonWidget(PdfCosDictionary WidgetAnnotationModel)
            : base(WidgetAnnotationModel)
        {

        }

        #endregion

        // internal methods
        #region internal methods

        internal override void DrawBackground(PdfAnnotationAppearance Appearance)
        {
            PdfColor backgroundColor = BackgroundColor;

            // Nothing is painted when no background color is set. Otherwise the fill covers the
            // whole appearance box, as an ellipse for the Circle style and as a rectangle for any
            // other style.
            if (backgroundColor != null)
            {
                PdfBrush backgroundBrush = new PdfBrush(backgroundColor);

                if (CheckStyle == PdfCheckStyle.Circle)
                {
                    Appearance.Graphics.DrawEllipse(backgroundBrush, 0, 0, Appearance.Width, Appearance.Height);
                }
                else
                {
                    Appearance.Graphics.DrawRectangle(backgroundBrush, 0, 0, Appearance.Width, Appearance.Height);
                }
            }
        }

        internal override double[] DrawBorder(PdfAnnotationAppearance Appearance, bool uncheck)
        {
            PdfColor borderColor = BorderColor;

            double borderWidth = BorderWidth;

            // A color without a width gets width 1, and a width without a color gets black, so a
            // border is drawn if either one is set. If neither is set, nothing is drawn and all
            // insets stay zero.
            if (borderWidth == 0 && borderColor != null)
            {
                borderWidth = 1f;
            }

            if (borderWidth != 0 && borderColor == null)
            {
                borderColor = new PdfRgbColor(0, 0, 0);
            }

            double left = 0;
            double right = 0;
            double bottom = 0;
            double top = 0;

            if (borderColor != null)
            {
                PdfPen borderPen = new PdfPen(borderColor, borderWidth);

                if (CheckStyle == PdfCheckStyle.Circle)
                {
                    // The stroke is inset by half its width so that it stays inside the box. For
                    // example, width 2 on a 20×20 appearance strokes an 18×18 shape at (1,1), and
                    // the stroke covers 0 to 20.
                    Appearance.Graphics.DrawEllipse(borderPen, borderWidth / 2, borderWidth / 2
                        , Appearance.Width - borderWidth, Appearance.Height - borderWidth);
                }
                else
                {
                    Appearance.Graphics.DrawRectangle(borderPen, borderWidth / 2, borderWidth / 2
                        , Appearance.Width - borderWidth, Appearance.Height - borderWidth);
                }

                left = borderWidth;
                top = borderWidth;
                right = borderWidth;
                bottom = borderWidth;
            }
            // Insets are returned in the order left, bottom, right, top, and each equals the
            // border width when a border was drawn.
            return new double[] { left, bottom, right, top };
        }

        #endregion
    }
}
