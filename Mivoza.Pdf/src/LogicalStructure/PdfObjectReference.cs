/*
 * Wraps an object reference dictionary, which the public constructor tags Type OBJR. Its Pg entry
 * follows the Page property, and its Obj entry is read and written as a dictionary container.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Object reference.
    /// </summary>
    public class PdfObjectReference : IPdfStructureElementContent
    {
        PdfCosDictionary cosDict;

        /// <summary>
        /// Set only through the Page setter, so an instance built from an existing dictionary
        /// reports null here whatever its Pg entry holds.
        /// </summary>
        PdfPage page;

        public PdfObjectReference()
        {
            this.cosDict = new PdfCosDictionaryContainer();
            cosDict[PdfNames.Type] = PdfNames.OBJR;
        }

        internal PdfObjectReference(PdfCosDictionary cosDict)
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
        /// Gets or sets page.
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
                cosDict[PdfNames.Pg] = page == null ? null : page.CosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets stream.
        /// </summary>
        public PdfCosDictionaryContainer Stream
        {
            get
            {
                // Returns null when Obj is missing or holds an object of another type.
                return cosDict[PdfNames.Obj] as PdfCosDictionaryContainer;
            }

            set
            {
                cosDict[PdfNames.Obj] = value;
            }
        }
    }
}
