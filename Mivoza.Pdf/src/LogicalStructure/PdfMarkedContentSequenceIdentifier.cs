/*
 * Wraps a single COS number that serves as a marked-content identifier in a structure element's
 * content.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    public class PdfMarkedContentSequenceIdentifier : IPdfStructureElementContent
    {
        /// <summary>
        /// CosContent returns this same number object and the Identifier setter changes it, so
        /// edits show up in that object without replacing it.
        /// </summary>
        PdfCosNumber cosNumber;

        public PdfMarkedContentSequenceIdentifier()
        {
            // The parameterless constructor leaves the number's value to PdfCosNumber's default.
            cosNumber = new PdfCosNumber();
        }

        public PdfMarkedContentSequenceIdentifier(int id)
        {
            cosNumber = new PdfCosNumber(id);
        }

        internal PdfMarkedContentSequenceIdentifier(PdfCosNumber cosNumber)
        {
            this.cosNumber = cosNumber;
        }

        /// <summary>
        /// Gets Cos object.
        /// </summary>
        public PdfCosObject CosContent
        {
            get
            {
                return cosNumber;
            }
        }

        /// <summary>
        /// Gets or sets identifier.
        /// </summary>
        public int Identifier
        {
            get
            {
                return (int)cosNumber.Value;
            }

            set
            {
                cosNumber.Value = value;
            }
        }
    }
}
