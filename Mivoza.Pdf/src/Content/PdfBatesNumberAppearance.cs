using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents a PDF bates number appearance.
    /// </summary>
    public class PdfBatesNumberAppearance
    {
        #region Fields
        private PdfFont font;

        private PdfBrush brush;

        private PdfPoint location;

        private PdfStringHorizontalAlign horizontalAlign;

        private PdfStringVerticalAlign verticalAlign;

        /// <summary>
        /// Initialize a new instance of the PdfBatesNumberAppearance class.
        /// </summary>
        public PdfBatesNumberAppearance()
        {
            font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            brush = new PdfBrush(new PdfRgbColor());
            location = new PdfPoint(0, 0);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Bates number font.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return font;
            }
            set
            {
                // Null is rejected because WriteBatesNumber passes the font directly to the string
                // appearance.
                if (value == null)
                {
                    throw new ArgumentNullException("Font");
                }

                font = value;
            }
        }

        /// <summary>
        /// Gets or sets the bates number brush.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return brush;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Brush");
                }

                brush = value;
            }
        }

        /// <summary>
        /// Gets or sets the bates number location.
        /// </summary>
        public PdfPoint Location
        {
            get
            {
                return location;
            }
            set
            {
                // Location is dereferenced for X and Y on every page, so null is rejected.
                if (value == null)
                {
                    throw new ArgumentNullException("Location");
                }
                location = value;
            }
        }

        /// <summary>
        /// Gets or sets bates number text horizontal align.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get
            {
                return horizontalAlign;
            }
            set
            {
                horizontalAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets bates number text vertical align.
        /// </summary>
        public PdfStringVerticalAlign VerticalAlign
        {
            get
            {
                return verticalAlign;
            }
            set
            {
                verticalAlign = value;
            }
        }
        #endregion
    }
}
