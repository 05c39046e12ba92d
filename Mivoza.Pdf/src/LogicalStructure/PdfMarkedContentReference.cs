/*
 * Wraps a marked-content reference dictionary, which the public constructor marks with Type MCR.
 * Page and Stream keep the managed object in a field and write its COS dictionary into the Pg or
 * Stm entry, and Identifier reads and writes the MCID number.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.LogicalStructure
{
    public class PdfMarkedContentReference : IPdfStructureElementContent
    {
        PdfCosDictionary cosDict;

        /// <summary>
        /// Filled only by the Page setter, so an instance built from an existing dictionary returns
        /// null here even when that dictionary has a Pg entry.
        /// </summary>
        PdfPage page;

        PdfFormXObject formXObject;

        public PdfMarkedContentReference()
        {
            this.cosDict = new PdfCosDictionaryContainer();
            cosDict[PdfNames.Type] = PdfNames.MCR;
        }

        internal PdfMarkedContentReference(PdfCosDictionary cosDict)
        {
            this.cosDict = cosDict;
        }

        /// <summary>
        /// Gets Cos object.
        /// </summary>
        public PdfCosObject CosContent
        {
            get
            {
                return cosDict;
            }
        }

        /// <summary>
        /// Gets or sets document page.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return page;
            }

            set
            {
                page = value;
                // A null page assigns null to the Pg key instead of dereferencing the page.
                cosDict[PdfNames.Pg] = page == null ? null : page.CosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets content stream.
        /// </summary>
        public PdfFormXObject Stream
        {
            get
            {
                return formXObject;
            }

            set
            {
                formXObject = value;
                cosDict[PdfNames.Stm] = formXObject == null ? null : formXObject.CosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets to marked content identifier.
        /// </summary>
        public int Identifier
        {
            get
            {
                // Reads 0 when the dictionary has no MCID entry.
                return cosDict.GetKeyValueAsInt(PdfNames.MCID, 0);
            }

            set
            {
                cosDict[PdfNames.MCID] = new PdfCosNumber(value);
            }
        }
    }
}
