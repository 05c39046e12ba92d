using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Mark information dictionary; each flag is written as a Cos boolean and read as false when
    /// absent.
    /// </summary>
    public class PdfMarkInformation
    {
        PdfCosDictionary cosDict;

        public PdfMarkInformation()
        {
            // A plain dictionary is used here, unlike the other classes, which create a container
            // dictionary.
            cosDict = new PdfCosDictionary();
        }

        internal PdfMarkInformation(PdfCosDictionary cosDict)
        {
            this.cosDict = cosDict;
        }

        /// <summary>
        /// Gets Cos object.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDict;
            }
        }

        /// <summary>
        /// Gets or sets flag indicating whether document is marked-content PDF.
        /// </summary>
        public bool IsTaggedPdf
        {
            get
            {
                return cosDict.GetKeyValueAsBool(PdfNames.Marked, false);
            }

            set
            {
                // Setting false writes an explicit false rather than removing the key, so the key
                // is always present after a set.
                cosDict[PdfNames.Marked] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets flag indicating whether document contains user properties.
        /// </summary>
        public bool HasUserProperties
        {
            get
            {
                // Read through the same boolean helper as the other flags, so an absent key and an
                // explicit false give the same result.
                return cosDict.GetKeyValueAsBool(PdfNames.UserProperties, false);
            }

            set
            {
                cosDict[PdfNames.UserProperties] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets flag indicating whether tages are suspects.
        /// </summary>
        public bool HasTagSuspects
        {
            get
            {
                // A missing Suspects key reads as false.
                return cosDict.GetKeyValueAsBool(PdfNames.Suspects, false);
            }

            set
            {
                cosDict[PdfNames.Suspects] = new PdfCosBoolean(value);
            }
        }
    }
}
