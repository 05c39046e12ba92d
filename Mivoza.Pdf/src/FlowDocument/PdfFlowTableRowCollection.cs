#region Using Directives
using System.Collections.ObjectModel;
using Mivoza.Pdf.Graphics;
#endregion Using Directives

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents collection of the <see cref="PdfFlowTableRow"/> objects.
    /// </summary>
    public class PdfFlowTableRowCollection : Collection<PdfFlowTableRow>
    {
        #region Variables

        private PdfFlowTableContent table;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of a <see cref="PdfFlowTableRowCollection"/> class. 
        /// </summary>
        internal PdfFlowTableRowCollection(PdfFlowTableContent table)
        {
            this.table = table;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Inserts a row at the specified index of the collection. 
        /// </summary>
        /// <param name="index">The zero-based index where row should be inserted. </param>
        /// <param name="newRow">The row to insert.</param>
        protected override void InsertItem(int index, PdfFlowTableRow newRow)
        {
            // Each row added or replaced is joined to this collection's table.
            newRow.Table = this.table;
            base.InsertItem(index, newRow);
        }

        /// <summary>
        /// Replaces the row at the specified index of the collection. 
        /// </summary>
        /// <param name="index">The zero-based index of the row to replace. </param>
        /// <param name="newRow">The row to replace.</param>
        protected override void SetItem(int index, PdfFlowTableRow newRow)
        {
            newRow.Table = this.table;
            base.SetItem(index, newRow);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection. 
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove. </param>
        protected override void RemoveItem(int index)
        {
            // A removed row is detached from the table.
            this[index].Table = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all elements from the collection. 
        /// </summary>
        protected override void ClearItems()
        {
            // Clearing does not detach the rows, so cleared rows still point to the table.
            base.ClearItems();
        }

        /// <summary>
        /// Adds a row to the end of the collection.
        /// </summary>
        /// <returns></returns>
        public PdfFlowTableRow Add()
        {
            PdfFlowTableRow newRow = new PdfFlowTableRow();
            newRow.Table = this.table;
            base.Add(newRow);
            return newRow;
        }

        /// <summary>
        /// Adds a new row with cells to the collection.
        /// </summary>
        /// <param name="cellContents">The element to add to the collection.</param>
        /// <returns></returns>
        public PdfFlowTableRow AddRowWithCells(params object[] cellContents)
        {
            PdfFlowTableRow newRow = this.Add();
            if (cellContents != null)
            {
                // When the table's default cell has a matching type, values are made through
                // CreateCell so they take the default formatting; otherwise plain cells are made.
                // This needs a non-null table.
                bool autoUpdateCellType = this.table.DefaultCell is PdfFlowTableStringCell;
                bool autoUpdateImageCellType = this.table.DefaultCell is PdfFlowTableImageCell;
                bool autoUpdateFormXObjectCellType = this.table.DefaultCell is PdfFlowTableFormXObjectCell;
                for (int i = 0; i < cellContents.Length; i++)
                {
                    if (cellContents[i] == null)
                    {
                        // A null value gives an empty string cell, so it still takes up a column.
                        newRow.Cells.Add(new PdfFlowTableStringCell());
                    }
                    else if (cellContents[i] is PdfImage)
                    {
                        if (autoUpdateImageCellType)
                        {
                            newRow.Cells.Add(this.table.CreateCell(cellContents[i]));
                        }
                        else
                        {
                            newRow.Cells.Add(new PdfFlowTableImageCell(cellContents[i] as PdfImage));
                        }
                    }
                    else if (cellContents[i] is PdfFormXObject)
                    {
                        if (autoUpdateFormXObjectCellType)
                        {
                            newRow.Cells.Add(this.table.CreateCell(cellContents[i]));
                        }
                        else
                        {
                            newRow.Cells.Add(new PdfFlowTableFormXObjectCell(cellContents[i] as PdfFormXObject));
                        }
                    }
                    else if (cellContents[i] is PdfFlowTableCell)
                    {
                        // A cell passed in is added as it is, without a copy.
                        newRow.Cells.Add(cellContents[i] as PdfFlowTableCell);
                    }
                    else if (cellContents[i] is PdfFlowContent)
                    {
                        PdfFlowTableCompositeCell compCell = new PdfFlowTableCompositeCell();
                        compCell.Content.Add(cellContents[i] as PdfFlowContent);
                        newRow.Cells.Add(compCell);
                    }
                    else if (autoUpdateCellType)
                    {
                        newRow.Cells.Add(this.table.CreateCell(cellContents[i]));
                    }
                    else
                    {
                        // Any other value becomes its ToString text.
                        newRow.Cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
                    }
                }
            }
            return newRow;
        }

        #endregion Methods
    }
}
