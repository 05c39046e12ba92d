using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a strongly typed collection of <see cref="PdfFlowContent"/> objects that can be accessed by index.
    /// </summary>
    public class PdfFlowContentCollection : Collection<PdfFlowContent>
    {
        /// <summary>
        /// Only this assembly can create the collection; users get it from the library.
        /// </summary>
        internal PdfFlowContentCollection()
        {
        }

        /// <summary>
        /// Adds an element to the collection.
        /// </summary>
        /// <param name="index"> The zero-based index at which new item should be inserted.</param>
        /// <param name="newItem">The new <see cref="PdfFlowContent"/>.</param>
        protected override void InsertItem(int index, PdfFlowContent newItem)
        {
            // The overrides only pass through, so null and duplicate items are accepted as in the
            // base collection.
            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new <see cref="PdfFlowContent"/> to replace items.</param>
        protected override void SetItem(int index, PdfFlowContent newItem)
        {
            base.SetItem(index,  newItem);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all items in the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }
    }
}
