/*
 * Holds the destination array that page destinations read and write slot by slot. Derived
 * constructors set the protected type field, and named destinations replace the array with null.
 */
using System;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents base PDF destination object.
    /// </summary>
    public abstract class PdfDestination
    {
        #region Variables

        private Core.Cos.PdfCosArray destinationArray;
        protected PdfDestinationType type;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfDestination class.
        /// </summary>
        public PdfDestination()
            : base()
        {
            // The default array is [null page, /XYZ, left 0, top 792, zoom 1]. Read through
            // PdfPageDestination, this gives ZoomMode XYZ, Left 0, Top 792 and Zoom 100, since the
            // stored factor 1 is shown times 100.
            destinationArray = new Mivoza.Pdf.Core.Cos.PdfCosArray();
            destinationArray.Add(Core.Cos.PdfCosNull.Instance);
            destinationArray.Add(Core.PdfNames.XYZ);
            destinationArray.Add(new Core.Cos.PdfCosNumber(0));
            destinationArray.Add(new Core.Cos.PdfCosNumber(792));
            destinationArray.Add(new Core.Cos.PdfCosNumber(1));
        }

        #endregion

        #region Properties

        internal Core.Cos.PdfCosArray DestinationArray
        {
            get { return destinationArray; }
            set { destinationArray = value; }
        }

        /// <summary>
        /// Gets AcroForm type.
        /// </summary>
        public PdfDestinationType Type
        {
            get { return type; }
        }

        #endregion
    }
}
