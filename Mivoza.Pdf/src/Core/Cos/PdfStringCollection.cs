using System;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents array of strings.
    /// </summary>
    public class PdfStringCollection : Collection<string>
    {
        #region Construction

        private PdfCosArray cosArray;
        /// <summary>
        /// Represents new instance of PdfStringCollection class.
        /// </summary>
        public PdfStringCollection()
        {
            cosArray = new PdfCosArray();
        }
        #endregion

        /// <summary>
        /// Represents new instance of PdfStringCollection class.
        /// </summary>
        /// <param name="cosArray">PDF cos array (array of strings).</param>
        internal PdfStringCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;
            // When wrapping an existing array, base.InsertItem is called directly so the items are
            // not inserted into the array a second time; non-string elements read as null.
            for (int index = 0; index < cosArray.Length; index++)
            {
                PdfCosString cosString = (cosArray[index] as PdfCosString);
                if (cosString != null)
                {
                    base.InsertItem(index, cosString.Value);
                }
                else
                {
                    base.InsertItem(index, null);
                }
            }
        }

        #region Properties

        /// <summary>
        /// Gets PDF cos array associated with this string collection.
        /// </summary>
        internal PdfCosObject DisconnectSelection
        {
            get
            {
                return cosArray;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Inserts specified string into specified position in collection.
        /// </summary>
        /// <param name="index">Position to insert at.</param>
        /// <param name="newItem">String to insert.</param>
        // overriden:
        protected override void InsertItem(int index, string newItem)
        {
            // The list is updated first, so an invalid index throws before the PDF array is
            // touched.
            base.InsertItem(index, newItem);
            PdfCosObject cosObject = (newItem == null) ? PdfCosNull.Instance : new PdfCosString(newItem);
            cosArray.Insert(index, cosObject);
        }

        /// <summary>
        /// Sets specified string into spefied position in collection.
        /// </summary>
        /// <param name="index">Position to set.</param>
        /// <param name="newItem">String to set.</param>
        // overriden:
        protected override void SetItem(int index, string newItem)
        {
            base.SetItem(index, newItem);
            PdfCosObject cosObject = (newItem == null) ? PdfCosNull.Instance : new PdfCosString(newItem);
            cosArray[index] = cosObject;
        }
        /// <summary>
        /// Removes string at specified position.
        /// </summary>
        /// <param name="index">Position element to be removed at.</param>
        // overriden:
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            cosArray.RemoveAt(index);
        }
        /// <summary>
        /// Removes all strings from collection.
        /// </summary>
        // overriden:
        protected override void ClearItems()
        {
            base.ClearItems();
            cosArray.Clear();
        }
        #endregion
    }
}
