using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents check box form widget.
    /// </summary>
    public class PdfCheckBoxWidget : PdfCheckWidget
    {
        // constructors
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfCheckBoxWidget class.
        /// </summary>
        public PdfCheckBoxWidget()
        {
            // Initialize Constants.
            AnnotationDictionary[PdfNames.Type] = PdfNames.Annot;
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;

            AnnotationDictionary[PdfNames.H] = PdfNames.I;
            AnnotationDictionary[PdfNames.AS] = PdfNames.Off;

            // Placeholder 1x1 rectangle; the matching 1x1 appearances below share that size.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.F] = new PdfCosNumber((double)4);

            PdfCosDictionary AP = new PdfCosDictionary();
            // The normal appearance starts with a Yes entry holding a null placeholder, and the
            // appearance state starts as Off, so a new check box is unchecked.
            AP[PdfNames.Yes] = PdfCosNull.Instance;

            PdfCosDictionary N = new PdfCosDictionary();
            N[PdfNames.N] = AP;

            AnnotationDictionary[PdfNames.AP] = N;

            // ZapfDingbats at size 1 is the default glyph font for the check mark.
            Font = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 1);

            TextColor = new PdfRgbColor(0, 0, 0);

            CheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);

            UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1, 1);
        }

        internal PdfCheckBoxWidget(PdfCosDictionary WidgetAnnotationModel)
            : base(WidgetAnnotationModel)
        {

        }

        #endregion
    }
}
