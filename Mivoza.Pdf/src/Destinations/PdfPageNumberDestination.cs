using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents destination by page number.
    /// </summary>
    public class PdfPageNumberDestination : PdfPageDestination
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfPageNumberDestination class.
        /// </summary>
        public PdfPageNumberDestination()
            : base()
        {
            type = PdfDestinationType.PageNumberDestination;
        }

        internal PdfPageNumberDestination(Core.Cos.PdfCosArray destinationArray)
            : base()
        {
            DestinationArray = destinationArray;
            type = PdfDestinationType.PageNumberDestination;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets page number.
        /// </summary>
        public int PageNumber
        {
            get
            {
                // A first slot that is not a number, as after the default constructor, which
                // leaves a null page there, reads as page 0, the number the setter starts from.
                PdfCosNumber pageNumber = DestinationArray[0] as PdfCosNumber;
                return pageNumber != null ? (int)pageNumber.Value : 0;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("PageNumber", "PageNumber cannot be less than 0.");
                }

                // A non-numeric first slot is replaced with a new number before the value is set.
                PdfCosNumber pageNumber = DestinationArray[0] as PdfCosNumber;
                if (pageNumber == null)
                {
                    pageNumber = new PdfCosNumber();
                    DestinationArray[0] = pageNumber;
                }
                pageNumber.Value = value;
            }
        }

        #endregion
    }
}
