#if PORTABLE || NETCORE || NETSTANDARD || WINDOWS_UWP
using System;
using System.Collections.ObjectModel;
#else
using System;
using System.Collections.ObjectModel;
#endif

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents table row cells collection.
    /// </summary>
    public class PdfFlowTableCellCollection : Collection<PdfFlowTableCell>
    {
        /// <summary>
        /// The table row.
        /// </summary>
        private PdfFlowTableRow _row;

        /// <summary>
        /// Creates a new instance of PdfFlowTableCellCollection.
        /// </summary>
        /// <param name="row">The table row.</param>
        internal PdfFlowTableCellCollection(PdfFlowTableRow row)
        {
            _row = row;
        }

        /// <summary>
        /// Inserts cell to the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="item">Item.</param>
        protected override void InsertItem(int index, PdfFlowTableCell item)
        {
            if(item != null)
            {
                item.Row = _row;
            }

            base.InsertItem(index, item);
        }

        /// <summary>
        /// Sets cell to the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="item">Item.</param>
        protected override void SetItem(int index, PdfFlowTableCell item)
        {
            item.Row = _row;
            base.SetItem(index, item);
        }

        /// <summary>
        /// Removes cell at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        protected override void RemoveItem(int index)
        {
            this[index].Row = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all items.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }
    }
}
