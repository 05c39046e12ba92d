/*
 * Draws the visible appearance of a signature widget from the signature held by its parent
 * PdfSignatureField. RebuildAppearance sizes the appearance to the widget rectangle, swapping
 * width and height for quarter-turn rotations, and stores the rotation matrix on the stream. It
 * then writes up to four text lines (contact info, reason, location and signing date) into a form
 * named /n2. That form is paired with an empty form named /n0, and both are stacked inside a
 * 100×100 form that is scaled to fill the widget.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a signature form field widget.
    /// </summary>
    public class PdfSignatureWidget : PdfFieldWidget
    {
        /// <summary>
        /// Initializes a new instance of the PdfSignatureWidget class.
        /// </summary>
        public PdfSignatureWidget()
        {

        }

        internal PdfSignatureWidget(PdfCosDictionary widgetDictionary)
            : base(widgetDictionary)
        {

        }

        // internal
        #region internal

        internal PdfSignatureField SignatureField
        {
            get
            {
                // This is the owning field cast to PdfSignatureField, and it is null if the field
                // has another type.
                return Field as PdfSignatureField;
            }
        }

        internal override void RebuildAppearance()
        {
            // Without a signature the existing appearance is left untouched;
            // PdfSignatureField.CreateAppearance clears it in that case instead.
            if (SignatureField.Signature == null)
            {
                return;
            }

            PdfStandardRectangle widgetRectangle = Rectangle;

            int rotation = Rotation;

            double width = widgetRectangle.Width;
            double height = widgetRectangle.Height;

            // Quarter-turn rotations swap the box. For example, a 200×50 rectangle with rotation
            // 90 gets a 50×200 appearance, which the rotation matrix then turns to fit.
            switch(rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    double swap = width;
                    width = height;
                    height = swap;
                    break;
            }

            NormalAppearance = new PdfAnnotationAppearance(width, height);
 
            // A zero-sized rectangle still gets a new, empty appearance, but nothing is drawn into
            // it.
            if (width == 0 || height == 0)
            {
                return;
            }

            PdfCosArray matrixArray = CreateRotationMatrix();

            // The matrix from CreateRotationMatrix goes into the appearance stream so the content
            // follows the widget rotation.
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrixArray;
            
            PdfStandardFont signatureFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

            PdfBrush signatureFontBrush = new PdfBrush(TextColor != null ? TextColor : new PdfRgbColor(0, 0, 0));

            // A null or empty signature value produces an empty string, and empty lines are
            // skipped when drawing.
            string contactString = string.IsNullOrEmpty(SignatureField.Signature.ContactInfo) ? "" : "Digitally signed by " + SignatureField.Signature.ContactInfo;
            string reasonString = string.IsNullOrEmpty(SignatureField.Signature.Reason) ? "" : "Reason: " + SignatureField.Signature.Reason;
            string locationString = string.IsNullOrEmpty(SignatureField.Signature.Location) ? "" : "Location: " + SignatureField.Signature.Location;

            string dateString = "";

            // The signing date comes from /M of the signature dictionary. It is parsed and then
            // formatted with the invariant culture, so the text does not depend on the machine's
            // locale.
            PdfCosString dateObject = SignatureField.Signature.Signature[PdfNames.M] as PdfCosString;

            if (dateObject != null)
            {
                dateString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", PdfTokenConverter.ParseDate(dateObject.Value));
            }

            double contactStringWidth = signatureFont.GetTextWidth(contactString);
            double reasonStringWidth = signatureFont.GetTextWidth(reasonString);
            
            double locationStringWidth = signatureFont.GetTextWidth(locationString);
            double dateStringWidth = signatureFont.GetTextWidth(dateString);

            // The /n2 form is as wide as the longest line plus 2 units, which leaves 1 unit on
            // each side of text drawn at x = 1.
            double maxStringWidth = Math.Max(Math.Max(Math.Max(contactStringWidth, reasonStringWidth), locationStringWidth), dateStringWidth) + 2;
          
            // A height of 40 holds the four possible lines, which start at y = 1 and step by 10
            // (1, 11, 21, 31).
            PdfFormXObject normalN2Appearance = new PdfFormXObject(maxStringWidth, 40);

            normalN2Appearance.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n2");

            // Lines are drawn in a fixed order, and only non-empty lines advance top, so missing
            // values leave no gaps.
            double top = 1;

            // draw data
            if (contactString != "")
            {
                normalN2Appearance.Graphics.DrawString(contactString, signatureFont, signatureFontBrush, 1, top);
                top += 10;
            }

            if (reasonString != "")
            {
                normalN2Appearance.Graphics.DrawString(reasonString, signatureFont, signatureFontBrush, 1, top);
                top += 10;
            }

            if (locationString != "")
            {
                normalN2Appearance.Graphics.DrawString(locationString, signatureFont, signatureFontBrush, 1, top);
                top += 10;
            }

            if (dateString != "")
            {
                normalN2Appearance.Graphics.DrawString(dateString, signatureFont, signatureFontBrush, 1, top);
                top += 10;
            }

            // /n0 gets the same size as /n2 but no content.
            PdfFormXObject normalN0Appearance = new PdfFormXObject(maxStringWidth, 40);

            normalN0Appearance.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n0");

            // Both layers are stretched over the whole 100×100 form, so the text is scaled
            // separately in each direction. That form is then stretched again to the widget's
            // width and height.
            PdfFormXObject normalAppearance = new PdfFormXObject(100, 100);

            normalAppearance.Graphics.DrawFormXObject(normalN0Appearance, 0, 0, normalAppearance.Width, normalAppearance.Height);
            normalAppearance.Graphics.DrawFormXObject(normalN2Appearance, 0, 0, normalAppearance.Width, normalAppearance.Height);

            appearance.Graphics.DrawFormXObject(normalAppearance, 0, 0, width, height);
        }

        #endregion
    }
}
