/*
 * Reads the names once at construction, unescaping each one. After that, the Collection overrides
 * apply every change first to the list and then to the COS array at the same index.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Colorant names kept in step with the underlying COS array. Every change is mirrored into it
    /// through PdfSyntaxHelper.EscapeName.
    /// </summary>
    public class PdfDeviceNColorantNameCollection : Collection<string>
    {
        private PdfCosArray token;

        internal PdfDeviceNColorantNameCollection(PdfCosArray token)
        {
            this.token = token;

            int count = 0;

            // Non-name elements are skipped, while later edits use the same index in both lists,
            // so the two line up only while the array holds nothing but names.
            for (int i = 0; i < token.Length; i++)
            {
                PdfCosName name = token.GetElement(i) as PdfCosName;
                if (name != null)
                {
                    // Substring(1) drops the leading slash before unescaping. Calling
                    // base.InsertItem keeps loading from writing the names back into the array.
                    string nameValue = Mivoza.Pdf.NetStandard.PdfSyntaxHelper.UnescapeName(name.Value.Substring(1));
                    base.InsertItem(count, nameValue);
                    count += 1;
                }
            }
        }

        protected override void InsertItem(int index, string newItem)
        {
            base.InsertItem(index, newItem);
            token.Insert(index, new PdfCosName("/" + NetStandard.PdfSyntaxHelper.EscapeName(newItem)));
        }

        protected override void SetItem(int index, string newItem)
        {
            base.SetItem(index, newItem);
            token[index] = new PdfCosName("/" + NetStandard.PdfSyntaxHelper.EscapeName(newItem));
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            token.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            token.Clear();
        }
    }
}
