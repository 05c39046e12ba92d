/*
 * Lays out, paginates and draws a multi-column table inside a flow document. ResetLayout builds
 * working copies of the rows, their heights and a byte grid of spanning cells. Each Layout call
 * then fits the next run of rows into the given height, computes column widths and row heights,
 * and records the fitted range in firstLayoutRow and lastLayoutRow. DrawContent paints exactly
 * that range, and Split builds two new tables from the rows on either side of the cut. When a row
 * or a spanning cell breaks across the cut, new entries are inserted into layoutRows, rowHeights
 * and cellMap together so their indexes stay aligned. Header rows live in a nested table that is
 * laid out and drawn at the top of every pass.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// PdfFlowTableContent represents a table in a pdf flow document.
    /// </summary>
    public class PdfFlowTableContent : PdfFlowContent
    {
        #region Nested Classes
        /// <summary>
        /// IComparer for row spanning cells.
        /// </summary>
        private class RowSpanCellInfoComparer : IComparer<RowSpanCellInfo>
        {
            #region IComparer<RowSpanCellInfo> Members
            /// <summary>
            /// Compares 2 row spanning cell info.
            /// </summary>
            /// <param name="x">Object to compare.</param>
            /// <param name="y">Object to compare.</param>
            /// <returns>Sort result.</returns>
            public int Compare(RowSpanCellInfo x, RowSpanCellInfo y)
            {
                // Orders entries by originalColumn alone, so SplitSpanningCells handles spanning
                // cells from left to right. Equal columns return 0, and List.Sort is unstable, so
                // the order among entries in the same column is not fixed.
                if (x.originalColumn < y.originalColumn)
                    return -1;
                if (x.originalColumn > y.originalColumn)
                    return 1;
                return 0;
            }

            #endregion
        }
        /// <summary>
        /// Defines content of a row spanning cell. Used internally.
        /// </summary>
        private class RowSpanCellInfo
        {
            /// <summary>
            /// cell is the spanning cell. orignalRow and originalColumn give its top-left position
            /// in layoutRows and in the column grid. rowSpan and colSpan are clipped to the table
            /// edges by BuildSpanMap. width and height are filled in by CalculateRowHeights and are
            /// used when the cell is drawn.
            /// </summary>
            internal PdfFlowTableCell cell;
            internal int orignalRow;
            internal int originalColumn;
            internal int rowSpan;
            internal int colSpan;
            internal double width;
            internal double height;
        }

        #endregion

        #region Member Variables
        // private:
        #region private
        private PdfFlowTableContent rootTable;
        #endregion
        // private:
        #region private
        private EventHandler<PdfFlowTableCellDrawEventArgs> beforeCellDraw;
        #endregion
        #region private
        /// <summary>
        /// Backing delegate for AfterCellDraw. The event accessors update it with a
        /// compare-exchange loop, and DrawContent invokes it after each cell.
        /// </summary>
        private EventHandler<PdfFlowTableCellDrawEventArgs> afterCellDraw;
        #endregion
        #region private
        /// <summary>
        /// Column definitions. The constructors store the array they are given without copying it,
        /// so the header table and the tables built by Split share the same column objects.
        /// </summary>
        private PdfFlowTableColumn[] tableColumns;
        #endregion
        // private:
        #region private
        private PdfFlowTableRowCollection layoutRows;
        #endregion
        // private:
        #region private
        private double[] columnWidths;
        #endregion
        // private:
        #region private
        private double[] rowHeights;
        #endregion
        // private:
        #region private
        private List<byte[]> cellMap;
        #endregion
        // private:
        #region private
        private Dictionary<PdfFlowTableCell, RowSpanCellInfo> spanCells;
        #endregion
        #region private
        /// <summary>
        /// Nested table that holds the header rows and uses the same column array. It is null for a
        /// table built with a rootTable, which means a header table never has a header of its own.
        /// </summary>
        private PdfFlowTableContent headerTable;
        #endregion
        #region private
        /// <summary>
        /// The rows as the caller added them. Layout works on layoutRows, which starts with the
        /// same row objects; row splits insert into and replace entries in that list, while this
        /// collection keeps its own count and order.
        /// </summary>
        private PdfFlowTableRowCollection rows;
        #endregion
        // private:
        #region private
        private double minRowHeight;
        #endregion
        // private:
        #region private
        private PdfFlowTableCell defaultCell;
        #endregion
        // private:
        #region private
        private PdfPen border;
        #endregion
        // private:
        #region private
        private int layoutPassCount;
        #endregion
        // private:
        #region private
        private int failedLayoutCount;
        #endregion
        // private:
        #region private
        private int firstLayoutRow;
        #endregion
        // private:
        #region private
        private int lastLayoutRow;
        #endregion

        #endregion // Member Variables

        #region CTOR
        /// <summary>
        /// Initializes a new instance of the PdfFlowTableContent class.
        /// </summary>
        protected PdfFlowTableContent()
        {
            // The row collection is bound to this table, and span state starts empty; both exist
            // before any layout runs.
            rows = new PdfFlowTableRowCollection(this);
            spanCells = new Dictionary<PdfFlowTableCell, RowSpanCellInfo>();
            // DefaultCell starts as a string cell whose inner margins are built from 1.0.
            // CreateCell copies its style into every new cell.
            defaultCell = new PdfFlowTableStringCell();
            defaultCell.InnerMargins = new PdfFlowContentMargins(1.0);
            layoutPassCount = 0;
            failedLayoutCount = 0;
        }
        /// <summary>
        /// Initializes a new instance of the PdfFlowTableContent class.
        /// </summary>
        /// <param name="columnCount">Number of columns.</param>
        public PdfFlowTableContent(int columnCount)
            :this()
        {
            // At least one column is required; zero or a negative count throws.
            if (columnCount <= 0)
                throw new ArgumentOutOfRangeException("columnCount");

            // Every column gets an equal relative width, read as a percentage by
            // CalculateColumnWidths. For example, 4 columns get 25 each, so a 400-point table
            // gives each column 100 points.
            tableColumns = new PdfFlowTableColumn[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                tableColumns[i] = new PdfFlowTableColumn();
                tableColumns[i].Width = 100.0 / columnCount;
                tableColumns[i].WidthIsRelativeToTable = true;
            }
            // Holds the point widths computed for the current layout, one slot per column.
            columnWidths = new double[columnCount];
            // The header table gets this table as its root, so handlers attached to this table's
            // cell-draw events also run for header cells.
            headerTable = new PdfFlowTableContent(tableColumns, this);
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowTableContent class.
        /// </summary>
        /// <param name="columns">Table columns.</param>
        public PdfFlowTableContent(PdfFlowTableColumn[] columns)
            : this(columns, null)
        {

        }

        /// <summary>
        /// A non-null rootTable marks a header table. Only a table without a root creates a header;
        /// without that check, every header would build another header and the constructor would
        /// recurse without end.
        /// </summary>
        private PdfFlowTableContent(PdfFlowTableColumn[] columns, PdfFlowTableContent rootTable)
            : this()
        {
            // Columns are validated before anything is stored: the array must be non-null and
            // non-empty, and no column may be null.
            if (columns == null)
                throw new ArgumentNullException("columns");

            if (columns.Length == 0)
                throw new ArgumentOutOfRangeException("columns.Length");

            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i] == null)
                    throw new ArgumentNullException("columns[" + i.ToString() + "]");
            }

            // The array reference is kept as given, so later edits to these column objects change
            // the layout of every table that shares them.
            tableColumns = columns;
            columnWidths = new double[columns.Length];
            if (rootTable == null)
                headerTable = new PdfFlowTableContent(columns, this);
            this.rootTable = rootTable;
        }
        #endregion // CTOR

        #region Events

        /// <summary>
        /// Returns null for an ordinary table and the owning table for a header table. DrawContent
        /// uses it to forward cell-draw events.
        /// </summary>
        internal PdfFlowTableContent RootTable
        {
            get
            {
                return rootTable;
            }
        }
        /// <summary>
        /// Occurs before a cell is drawn.
        /// </summary>
        public event EventHandler<PdfFlowTableCellDrawEventArgs> BeforeCellDraw
        {
            // Adds the handler without a lock. The loop reads the current delegate, combines it
            // with the new handler, and stores the result only if the field still holds the value
            // it read; otherwise it retries, so concurrent subscriptions are not lost.
            add
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> oldValue;
                EventHandler<PdfFlowTableCellDrawEventArgs> newValue;
                do
                {
                    oldValue = this.beforeCellDraw;
                    newValue = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Combine(oldValue, value);
                } while (oldValue != System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowTableCellDrawEventArgs>>(ref this.beforeCellDraw, newValue, oldValue));
            }
            // Removes the handler with the same read, build and compare-exchange retry loop as
            // add.
            remove
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> oldValue;
                EventHandler<PdfFlowTableCellDrawEventArgs> newValue;
                do
                {
                    oldValue = this.beforeCellDraw;
                    newValue = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Remove(oldValue, value);
                } while (oldValue != System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowTableCellDrawEventArgs>>(ref this.beforeCellDraw, newValue, oldValue));
            }
        }

        /// <summary>
        /// Occurs after a cell is drawn.
        /// </summary>
        public event EventHandler<PdfFlowTableCellDrawEventArgs> AfterCellDraw
        {
            // Works like BeforeCellDraw's add: combine with the current delegate and retry until
            // the compare-exchange succeeds.
            add
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> oldValue;
                EventHandler<PdfFlowTableCellDrawEventArgs> newValue;
                do
                {
                    oldValue = this.afterCellDraw;
                    newValue = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Combine(oldValue, value);
                } while (oldValue != System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowTableCellDrawEventArgs>>(ref this.afterCellDraw, newValue, oldValue));
            }
            // Removes the handler from afterCellDraw with the same compare-exchange retry loop.
            remove
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> oldValue;
                EventHandler<PdfFlowTableCellDrawEventArgs> newValue;
                do
                {
                    oldValue = this.afterCellDraw;
                    newValue = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Remove(oldValue, value);
                } while (oldValue != System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowTableCellDrawEventArgs>>(ref this.afterCellDraw, newValue, oldValue));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets collection of table columns.
        /// </summary>
        public PdfFlowTableColumn[] Columns
        {
            // Returns the live array, so edits to its column objects also reach the header table,
            // which shares it.
            get { return tableColumns; }
            internal set { tableColumns = value; }
        }

        /// <summary>
        /// Point widths from the latest CalculateColumnWidths call. They are valid only after
        /// Layout has run.
        /// </summary>
        internal double[] ColumnWidths
        {
            get
            {
                return columnWidths;
            }
        }

        /// <summary>
        /// The nested header table, or null when this table is itself a header.
        /// </summary>
        internal PdfFlowTableContent HeaderTable
        {
            get
            {
                return headerTable;
            }
        }
        /// <summary>
        /// Gets collection of header rows.
        /// </summary>
        public PdfFlowTableRowCollection HeaderRows
        {
            // Header rows are stored in the nested header table, not in this table's row
            // collection.
            get { return headerTable.Rows; }
        }

        /// <summary>
        /// Gets collection of table rows.
        /// </summary>
        public PdfFlowTableRowCollection Rows
        {
            get { return rows; }
        }

        /// <summary>
        /// Gets or sets minimum row height.
        /// </summary>
        public double MinRowHeight
        {
            // Split copies this value into both parts. Row heights during layout are seeded from
            // each row's own MinHeight.
            get { return minRowHeight; }
            set
            {
                // Negative values throw; zero is allowed.
                if (value < 0.0)
                    throw new ArgumentOutOfRangeException("MinRowHeight");
                minRowHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets default cell style.
        /// </summary>
        public PdfFlowTableCell DefaultCell
        {
            // May be set to null, but CreateCell then throws PdfInvalidFlowLayoutException.
            get { return defaultCell; }
            set { defaultCell = value; }
        }

        /// <summary>
        /// Gets or sets table border.
        /// </summary>
        public PdfPen Border
        {
            // ResetLayout passes this pen to the header table, and Split passes it to both parts.
            get { return border; }
            set { border = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a shallow copy of the instance using DefaultCell property.
        /// </summary>
        /// <param name="cellContent">Value to be assigned to the cell's Content property depending on the type of the cell.</param>
        /// <returns>Duplicate of the instance.</returns>
        public PdfFlowTableCell CreateCell(object cellContent)
        {
            // A new cell is always modeled on DefaultCell, so it must be set.
            if (this.defaultCell == null)
                throw new PdfInvalidFlowLayoutException("A new cell cannot be created when DefaultCell is null.");

            PdfFlowTableCell cell = null;

            // The concrete cell type is chosen from DefaultCell's runtime type: string, image or
            // form XObject.
            PdfFlowTableStringCell tempCell = defaultCell as PdfFlowTableStringCell;
            if (tempCell != null)
            {
                PdfFlowTableStringCell newCell = new PdfFlowTableStringCell();
                newCell.Background = tempCell.Background;
                newCell.Color = tempCell.Color;
                // The default's content is copied first, so a null cellContent leaves the new cell
                // with DefaultCell's text.
                newCell.Content = tempCell.Content;
                newCell.Font = tempCell.Font;
                newCell.HorizontalAlign = tempCell.HorizontalAlign;
                newCell.ForceLongWordsWrap = tempCell.ForceLongWordsWrap;
                newCell.VerticalAlign = tempCell.VerticalAlign;
                newCell.OverflowMode = tempCell.OverflowMode;
                // The margins are built as a new object, so changing one cell's margins does not
                // change DefaultCell or any other cell.
                newCell.InnerMargins = new PdfFlowContentMargins(tempCell.InnerMargins);
                newCell.Multiline = tempCell.Multiline;

                if (cellContent != null)
                {
                    // Any non-null object is turned into text through ToString. For example, the
                    // integer 42 becomes "42".
                    newCell.Content = cellContent.ToString();
                }
                cell = newCell;
            }
            else
            {
                // The image cell is built with the copy constructor. Its content is replaced only
                // when cellContent is a PdfImage; any other object leaves the copied content in
                // place.
                PdfFlowTableImageCell tempCell2 = defaultCell as PdfFlowTableImageCell;
                if (tempCell2 != null)
                {
                    PdfFlowTableImageCell newCell2 = new PdfFlowTableImageCell(tempCell2);
                    PdfImage img = cellContent as PdfImage;
                    if (img != null)
                    {
                        newCell2.Content = img;
                    }
                    cell = newCell2;
                }
                else
                {
                    // Form XObject cells follow the same rule: content is replaced only when
                    // cellContent is a PdfFormXObject.
                    PdfFlowTableFormXObjectCell tempCell3 = defaultCell as PdfFlowTableFormXObjectCell;
                    if (tempCell3 != null)
                    {
                        PdfFlowTableFormXObjectCell newCell3 = new PdfFlowTableFormXObjectCell(tempCell3);
                        PdfFormXObject img = cellContent as PdfFormXObject;
                        if (img != null)
                        {
                            newCell3.Content = img;
                        }
                        cell = newCell3;
                    }
                }
            }

            // A new borders object is created so later border edits on this cell do not touch
            // DefaultCell. Each side is copied together with its Set flag.
            if (defaultCell.Borders != null)
            {
                cell.Borders = new PdfFlowContentBorders();
                cell.Borders.Top = defaultCell.Borders.Top;
                cell.Borders.TopSet = defaultCell.Borders.TopSet;
                cell.Borders.Bottom = defaultCell.Borders.Bottom;
                cell.Borders.BottomSet = defaultCell.Borders.BottomSet;
                cell.Borders.Left = defaultCell.Borders.Left;
                cell.Borders.LeftSet = defaultCell.Borders.LeftSet;
                cell.Borders.Right = defaultCell.Borders.Right;
                cell.Borders.RightSet = defaultCell.Borders.RightSet;
            }
            return cell;
        }

        /// <summary>
        /// Gets height of a flow document content with the given width.
        /// </summary>
        public override double GetContentHeight(double width)
        {
            // The result is cached by width and recomputed only when the width differs from the
            // last call. A recompute calls ResetLayout, which discards any pagination state from
            // earlier Layout calls.
            if (this.widthForContentHeight != width)
            {
                widthForContentHeight = width;
                double actualHeight = 0;
                PdfVisualRectangle[] updated = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
                ResetLayout();
                // An effectively unlimited height lets every row fit in one pass. The outer bounds
                // in slot 2 then hold the full height, including margins and header.
                int result = Layout(0, 0, width, 999999999.0, updated, ref actualHeight);
                contentHeight = updated[2].Height;
            }
            return contentHeight;
        }



        /// <summary>
        /// Lays the table out from row 0 and cuts it after the last row that fits. xPosition is
        /// passed to Layout as the available width and yPosition as the available height.
        /// </summary>
        internal override PdfFlowContent[] Split(double xPosition, double yPosition)
        {
            PdfFlowContent[] continuationContents = new PdfFlowContent[2];

            double actualHeight = 0;
            PdfVisualRectangle[] updated = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
            ResetLayout();
            int result = Layout(0, 0, xPosition, yPosition, updated, ref actualHeight);

            // Result -1 means not even the first row fits, so nothing goes on this page and the
            // whole table continues.
            if (result == -1)
            {
                continuationContents[0] = null;
                continuationContents[1] = this;
            }
            else if (result == 0)
            {
                // First part: a new table on the same column array with this table's style. Its
                // bottom margins are zeroed so no gap appears at the cut.
                PdfFlowTableContent first = new PdfFlowTableContent(this.tableColumns);
                first.DefaultCell = this.defaultCell;
                first.Background = this.Background;
                first.Border = this.border;
                first.MinRowHeight = this.MinRowHeight;
                if (this.OuterMargins != null)
                {
                    first.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
                    first.OuterMargins.Bottom = 0;
                }
                if (this.InnerMargins != null)
                {
                    first.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
                    first.InnerMargins.Bottom = 0;
                }

                // Takes rows 0 through lastLayoutRow from layoutRows, not from Rows. If a row was
                // broken at the cut, its head part lands here and its tail part lands in the
                // second table.
                for (int i = 0; i <= lastLayoutRow; i++)
                    first.Rows.Add(layoutRows[i].Copy());

                // Second part: same style, with its top margins zeroed so the continuation starts
                // flush at the top of the next area.
                PdfFlowTableContent second = new PdfFlowTableContent(this.tableColumns);
                second.DefaultCell = this.defaultCell;
                second.Background = this.Background;
                second.Border = this.border;
                second.MinRowHeight = this.MinRowHeight;
                if (this.OuterMargins != null)
                {
                    second.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
                    second.OuterMargins.Top = 0;
                }
                if (this.InnerMargins != null)
                {
                    second.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
                    second.InnerMargins.Top = 0;
                }

                // Takes every layoutRows entry after lastLayoutRow, including any tail row that
                // Layout inserted.
                for (int i = lastLayoutRow + 1; i < layoutRows.Count; i++)
                    second.Rows.Add(layoutRows[i].Copy());

                continuationContents[0] = first;
                // Both parts share this table's structure element, so tagged output treats them as
                // a single table.
                first.StructureElement = this.structureElement;
                continuationContents[1] = second;
                second.StructureElement = this.structureElement;
            }
            else
            {
                // Result 1 means every row fits, so the table is placed whole and nothing
                // continues.
                continuationContents[0] = this;
                continuationContents[1] = null;
            }

            return continuationContents;
        }

        /// <summary>
        /// Must run before the first Layout call. It restarts pagination at row 0 and rebuilds the
        /// working row list, the row heights and the span map from Rows.
        /// </summary>
        internal override void ResetLayout()
        {
            if (headerTable != null)
            {
                // The header table inherits this table's background and border before its own
                // reset, so both draw with the same style.
                if (headerTable.Rows.Count > 0)
                {
                    headerTable.Background = this.Background;
                    headerTable.Border = this.border;
                    headerTable.ResetLayout();
                }
            }

            // A pass count of 0 makes the next Layout count and place the top margins.
            // lastLayoutRow = -1 makes that Layout start at row 0.
            layoutPassCount = 0;
            firstLayoutRow = 0;
            lastLayoutRow = -1;

            // Heights are seeded from each row's MinHeight; CalculateRowHeights raises them to fit
            // the cell content.
            rowHeights = new double[rows.Count];
            for (int i = 0; i < rowHeights.Length; i++)
            {
                rowHeights[i] = rows[i].MinHeight;
            }

            // A new list holding the same row objects. Splits during layout insert into and
            // replace entries in this list, leaving Rows' own order and count unchanged.
            layoutRows = new PdfFlowTableRowCollection(this);
            for (int i = 0; i < rows.Count; i++)
            {
                layoutRows.Add(rows[i]);
            }

            // Built from Rows, which matches layoutRows at this point because no split has
            // happened yet.
            BuildSpanMap();
        }

        /// <summary>
        /// Lays out the rows that follow the last laid-out row within the given height. Returns -1
        /// when not even the first pending row fits, 0 when only part of the table fits
        /// (lastLayoutRow marks the end), and 1 when every remaining row fits. Fills layoutPrepared
        /// with the content bounds [0], the bounds inside the outer margins [1], and the outer
        /// bounds [2]. Each call moves firstLayoutRow forward, so ResetLayout must run first to
        /// restart from row 0.
        /// </summary>
        internal override int Layout(double xPosition, double yPosition, double width, double height, PdfVisualRectangle[] layoutPrepared, ref double actualHeight)
        {
            // headerHeight stays 0 when there is no header, so the rows get the full height.
            double headerHeight = 0;
            double currentHeight = height;
            if (headerTable != null)
            {
                if (headerTable.Rows.Count > 0)
                {
                    // The header is laid out afresh on every pass, so it repeats at the top of
                    // each page. Its margins are copied from this table with the bottom zeroed, so
                    // it joins the first row without a gap.
                    headerTable.ResetLayout();
                    headerTable.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
                    headerTable.OuterMargins.Bottom = 0;
                    headerTable.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
                    headerTable.InnerMargins.Bottom = 0;
                    // After the first pass the header's top margins are zeroed too, because
                    // continuation pages do not repeat the table's top margin.
                    if (layoutPassCount > 0)
                    {
                        headerTable.OuterMargins.Top = 0;
                        headerTable.InnerMargins.Top = 0;
                    }
                    // The header writes into the same layoutPrepared array. Only slot 2's height
                    // is read back here; the slots are overwritten further down.
                    int result = headerTable.Layout(xPosition, yPosition, width, height, layoutPrepared, ref actualHeight);

                    // Rows get what the header leaves. For example, height 700 and a 40-point
                    // header leave 660.
                    currentHeight -= layoutPrepared[2].Height;
                    headerHeight = layoutPrepared[2].Height;
                }
            }

            // Each pass continues right after the previous pass's last row. This is why
            // ResetLayout must run before a fresh layout.
            firstLayoutRow = lastLayoutRow + 1;
            // The width left for columns after both margin pairs. For example, width 500 with
            // outer margins 10 and 10 and inner margins 5 and 5 leaves 470.
            double actualWidth = width - (OuterMargins.Left + OuterMargins.Right) - (InnerMargins.Left + InnerMargins.Right);

            double tableWidth = CalculateColumnWidths(actualWidth);

            CalculateRowHeights(currentHeight);

            // Top margins count only on the first pass of a table without a header. When there is
            // a header, its measured height already includes them and is added back after the
            // loop.
            double actualTableHeight = OuterMargins.Top + InnerMargins.Top;
            if ((layoutPassCount > 0) || ((headerTable != null) && (headerTable.Rows.Count > 0)))
                actualTableHeight = 0;

            int rowIndex = 0;
            double requiredHeight = 0;
            int currentRowIndex = 0;
            bool isSplit = false;
            bool isRowHeightAdjusted = false;

            for (rowIndex = firstLayoutRow; rowIndex < layoutRows.Count; rowIndex++)
            {
                currentRowIndex = rowIndex;
                requiredHeight = rowHeights[rowIndex];

                // The 0.001 tolerance keeps a row that fits exactly, give or take rounding, from
                // moving to the next area.
                if ((actualTableHeight + requiredHeight - currentHeight) > 1.0E-3)
                {
                    // When even the first pending row does not fit, earlier failed calls are
                    // counted. After two failures in a row the third throws, instead of pushing
                    // the table to new areas forever.
                    if (rowIndex == firstLayoutRow)
                    {
                        if (this.failedLayoutCount > 1)
                        {
                            throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because a row cannot be fitted in the available space.");
                        }
                    }

                    // Height still free for the row that overflows.
                    double fitHeight = currentHeight - actualTableHeight;

                    // A row is split only if the space left is taller than its MinHeight and the
                    // row allows splitting.
                    if (fitHeight > layoutRows[rowIndex].MinHeight)
                    {
                        if (layoutRows[rowIndex].EnableRowSplit)
                        {
                            // SplitRow breaks each non-spanning cell at fitHeight. A null head
                            // means no cell had content to place, so the row is not split.
                            PdfFlowTableRow[] rowParts = SplitRow(layoutRows[rowIndex], fitHeight);
                            if (rowParts[0] != null)
                            {
                                // The head row takes exactly fitHeight, and the tail row is
                                // inserted after it with height 0. cellMap and rowHeights each get
                                // a matching new row so all three lists stay index-aligned.
                                rowHeights[rowIndex] = fitHeight;
                                DuplicateCellMapRow(rowIndex);
                                InsertRowHeight(rowIndex + 1, 0);
                                layoutRows[rowIndex] = rowParts[0];
                                layoutRows.Insert(rowIndex + 1, rowParts[1]);
                                // The split row fills the area to the bottom.
                                actualTableHeight = currentHeight;
                                isSplit = true;
                                // Moves past the head row, so lastLayoutRow = rowIndex - 1 ends
                                // the pass on that head row.
                                rowIndex++;
                            }
                        }
                    }

                    if (layoutRows[rowIndex].MinHeight < fitHeight)
                    {
                        // Cells that span into the overflowing row are broken at fitHeight.
                        // currentRowIndex is the head row's index, even after rowIndex was moved
                        // to the tail. The return value tells whether a row was inserted.
                        isRowHeightAdjusted = SplitSpanningCells(currentRowIndex, isSplit, fitHeight);
                    }

                    // When spanning cells inserted a new row without a row split, the current row
                    // was cut to fitHeight and now counts as placed on this page.
                    if (isRowHeightAdjusted && !isSplit)
                    {
                        rowIndex++;
                    }
                    break;
                }
                else
                {
                    // The row fits whole, so its height is added and the loop goes on.
                    actualTableHeight += requiredHeight;
                }
            }
            // The header's height is added back so the reported height covers the header and the
            // rows.
            actualTableHeight += headerHeight;

            // No row could be placed, so the failure is counted and the caller gets -1. A table
            // with no rows skips this and reports only its margins and header.
            if (rowIndex == firstLayoutRow)
            {
                if (layoutRows.Count > 0)
                {
                    this.failedLayoutCount++;
                    return -1;
                }
            }

            // Slot 0 is the content area inside both margin pairs. On the first pass its top moves
            // down and its height shrinks by both top margins.
            layoutPrepared[0].Left = xPosition + OuterMargins.Left + InnerMargins.Left;
            layoutPrepared[0].Top = yPosition;
            layoutPrepared[0].Width = tableWidth;
            layoutPrepared[0].Height = actualTableHeight;
            if (layoutPassCount == 0)
            {
                layoutPrepared[0].Top += (OuterMargins.Top + InnerMargins.Top);
                layoutPrepared[0].Height -= (OuterMargins.Top + InnerMargins.Top);
            }


            // Slot 1 is the area inside the outer margins, where the background is painted. On the
            // first pass it moves down only by the outer top margin.
            layoutPrepared[1].Left = xPosition + OuterMargins.Left;
            layoutPrepared[1].Top = yPosition;
            layoutPrepared[1].Width = tableWidth + InnerMargins.Left + InnerMargins.Right;
            layoutPrepared[1].Height = actualTableHeight;
            if (layoutPassCount == 0)
            {
                layoutPrepared[1].Top += OuterMargins.Top;
                layoutPrepared[1].Height -= OuterMargins.Top;
            }

            // Slot 2 is the outer box, including all margins.
            layoutPrepared[2].Left = xPosition;
            layoutPrepared[2].Top = yPosition;
            layoutPrepared[2].Width = tableWidth + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right;
            layoutPrepared[2].Height = actualTableHeight;

            actualHeight = actualTableHeight;

            // A successful pass advances the pass count, clears the failure count and records the
            // last placed row.
            layoutPassCount++;
            failedLayoutCount = 0;
            lastLayoutRow = rowIndex - 1;

            // Rows are left over, so 0 tells the caller the table continues.
            if (rowIndex < layoutRows.Count)
                return 0;
            else
            {
                // On the last pass the bottom margins are added, then clamped to the available
                // height. For example, height 100, slot 2 at 98, inner bottom 2 and outer bottom 3
                // give 103, which is clamped to 100.
                layoutPrepared[1].Height += InnerMargins.Bottom;
                if (layoutPrepared[1].Height > height) layoutPrepared[1].Height = height;
                layoutPrepared[2].Height += InnerMargins.Bottom + OuterMargins.Bottom;
                if (layoutPrepared[2].Height > height) layoutPrepared[2].Height = height;
                actualHeight = layoutPrepared[2].Height;
                return 1;
            }
        }

        /// <summary>
        /// Draws the rows laid out by the latest Layout pass, from firstLayoutRow through
        /// lastLayoutRow. The header is drawn first and the rows start below its height without
        /// margins. The graphics must be page graphics.
        /// </summary>
        internal override void DrawContent(PdfGraphics graphics, double xPosition, double yPosition, double sampleCount, double height, PdfVisualRectangle[] bounds)
        {
            // The graphics must be PdfPageGraphics; any other type makes the cast throw.
            PdfPage page = ((PdfPageGraphics)graphics).GraphicsContainer as PdfPage;

            // Hook for the base class, called with the page and bounds before anything is drawn.
            OnBeforeContentDraw(page, bounds);

            if (this.Background != null)
            {
                // When the table is tagged, the background is marked as an artifact so it stays
                // out of the logical structure.
                if (structureElement != null)
                {
                    graphics.BeginArtifactMarkedContent();
                }
                graphics.DrawRectangle(Background, bounds[1].Left, bounds[1].Top, bounds[1].Width, bounds[1].Height);
                if (structureElement != null)
                {
                    graphics.EndMarkedContent();
                }
            }

            double headerHeight = 0;

            if (headerTable != null)
            {
                if (headerTable.Rows.Count > 0)
                {
                    // The header is drawn at the same position and bounds. Its height, less its
                    // own margins, then offsets the first body row.
                    headerTable.DrawContent(graphics, xPosition, yPosition, sampleCount, height, bounds);
                    headerHeight = headerTable.GetContentHeight(sampleCount, true);
                    headerHeight = headerHeight - headerTable.OuterMargins.Top - headerTable.OuterMargins.Bottom - headerTable.InnerMargins.Top - headerTable.InnerMargins.Bottom;
                }
            }

            PdfFlowTableCell cell = null;
            // Body rows start at the content top, below the header.
            double currentY = bounds[0].Top + headerHeight;
            double currentX = 0;
            double rowHeight = 0;

            // Only the rows placed by the latest Layout pass are drawn.
            for (int i = firstLayoutRow; i <= lastLayoutRow; i++)
            {
                currentX = bounds[0].Left;
                rowHeight = rowHeights[i];
                for (int j = 0; j < tableColumns.Length; j++)
                {
                    // GetCell returns null for grid positions covered by a span but not at its
                    // origin. Those positions are skipped, while x still advances at the end of
                    // each column.
                    cell = GetCell(i, j);
                    if (cell != null)
                    {
                        double currentWidth = columnWidths[j];
                        double currentHeight = rowHeight;
                        // A spanning cell is drawn at the combined width and height recorded by
                        // CalculateRowHeights, not at the size of one grid slot.
                        if (spanCells.ContainsKey(cell))
                        {
                            RowSpanCellInfo info = spanCells[cell];
                            currentWidth = info.width;
                            currentHeight = info.height;
                        }
                        // This table's own handlers run first, then the root table's. That way
                        // handlers attached to the main table also see header cells, with the
                        // header table as sender.
                        if (this.beforeCellDraw != null)
                        {
                            PdfFlowTableCellDrawEventArgs preEvent = new PdfFlowTableCellDrawEventArgs(page, cell);
                            preEvent.CellBounds = new PdfVisualRectangle(currentX, currentY, currentWidth, currentHeight);
                            this.beforeCellDraw(this, preEvent);
                        }
                        if (this.rootTable != null)
                        {
                            if (this.rootTable.beforeCellDraw != null)
                            {
                                PdfFlowTableCellDrawEventArgs preEvent = new PdfFlowTableCellDrawEventArgs(page, cell);
                                preEvent.CellBounds = new PdfVisualRectangle(currentX, currentY, currentWidth, currentHeight);
                                this.rootTable.beforeCellDraw(this, preEvent);
                            }
                        }

                        // The column index j is passed along with the cell's box.
                        cell.DrawContent(graphics, j, currentX, currentY, currentWidth, currentHeight);

                        // After-draw handlers follow the same order as before-draw: this table
                        // first, then the root table.
                        if (this.afterCellDraw != null)
                        {
                            PdfFlowTableCellDrawEventArgs postEvent = new PdfFlowTableCellDrawEventArgs(page, cell);
                            postEvent.CellBounds = new PdfVisualRectangle(currentX, currentY, currentWidth, currentHeight);
                            this.afterCellDraw(this, postEvent);
                        }
                        if (this.rootTable != null)
                        {
                            if (this.rootTable.afterCellDraw != null)
                            {
                                PdfFlowTableCellDrawEventArgs postEvent = new PdfFlowTableCellDrawEventArgs(page, cell);
                                postEvent.CellBounds = new PdfVisualRectangle(currentX, currentY, currentWidth, currentHeight);
                                this.rootTable.afterCellDraw(this, postEvent);
                            }
                        }
                    }
                    // x advances by one column even for empty or covered slots, so cells stay
                    // aligned to the grid.
                    currentX += columnWidths[j];
                }
                // y advances by this row's height alone. A span's extra height is already part of
                // the rows it covers.
                currentY += rowHeight;
            }

            OnAfterContentDraw(((PdfPageGraphics)graphics).GraphicsContainer as PdfPage, bounds);
        }
        #region private
        /// <summary>
        /// Builds cellMap, one byte per row and column: 0 for a slot with its own cell, 1 for a
        /// slot covered by a span, 2 for a span's origin. Each span is also recorded in spanCells.
        /// </summary>
        private void BuildSpanMap()
        {
            spanCells.Clear();
            cellMap = new List<byte[]>();

            for (int i = 0; i < rows.Count; i++)
            {
                cellMap.Add(new byte[tableColumns.Length]);
            }

            bool isOverlapped = false;

            //Search and set spans for cells.
            for (int i = 0; i < rows.Count; i++)
            {
                PdfFlowTableRow row = rows[i];
                // j counts the cells listed in the row, not grid columns. Slots covered by spans
                // from earlier rows take no entry in the list.
                for (int j = 0; j < row.Cells.Count; j++)
                {
                    PdfFlowTableCell cell = row.Cells[j];
                    if (cell.ColSpan > 1 || cell.RowSpan > 1)
                    {
                        int originalColIndex = -1;
                        int tempColIndex = -1;
                        // Finds the grid column of the j-th listed cell by counting slots not
                        // marked 1. For example, with row map [0,1,1,0] and j = 1, the cell lands
                        // in column 3.
                        for (int k = 0; k < tableColumns.Length; k++)
                        {
                            if (cellMap[i][k] != 1)
                            {
                                tempColIndex++;
                                if (tempColIndex == j)
                                {
                                    originalColIndex = k;
                                    break;
                                }
                            }
                        }
                        if (originalColIndex >= 0)
                        {
                            // Spans are clipped to the table. For example, with 5 rows, a cell in
                            // row 3 with RowSpan 4 ends at row 5, giving rowSpan 2.
                            int rowNum = Math.Min(rows.Count, i + (int)cell.RowSpan);
                            int colNum = Math.Min(tableColumns.Length, originalColIndex + (int)cell.ColSpan);

                            // A span clipped down to a single slot is treated as an ordinary cell.
                            if ((rowNum - i > 1) || (colNum - originalColIndex > 1))
                            {
                                // The span is recorded only if its whole rectangle is still
                                // unmarked.
                                for (int row2 = i; row2 < rowNum && !isOverlapped; row2++)
                                {
                                    for (int col = originalColIndex; col < colNum && !isOverlapped; col++)
                                    {
                                        isOverlapped = cellMap[row2][col] != 0;
                                    }
                                }

                                if (isOverlapped == false)
                                {
                                    for (int row2 = i; row2 < rowNum; row2++)
                                    {
                                        for (int col = originalColIndex; col < colNum; col++)
                                        {
                                            // The whole rectangle is marked 1, then its top-left
                                            // slot is changed to 2 as the origin.
                                            cellMap[row2][col] = 1;
                                        }
                                    }
                                    cellMap[i][originalColIndex] = 2;

                                    RowSpanCellInfo info = new RowSpanCellInfo();

                                    info.cell = cell;
                                    info.orignalRow = i;
                                    info.originalColumn = originalColIndex;
                                    info.rowSpan = rowNum - i;
                                    info.colSpan = colNum - originalColIndex;

                                    spanCells[cell] = info;
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Returns the total width of all columns. Columns with Width 0 share
        /// whatever width remains. For example, with width 500, one fixed column of 100, one at 20%
        /// (100), and two at 0, each zero-width column gets (500 - 200) / 2 = 150.
        /// </summary>
        private double CalculateColumnWidths(double width)
        {
            // Fixed columns take their Width in points. Every column whose Width is 0 is counted
            // to share the leftover width, whether it is fixed or relative.
            double totalFixedColumnWidth = 0.0;
            double totalConvertibleWidthCount = 0.0;

            for (int i = 0; i < tableColumns.Length; i++)
            {
                if (tableColumns[i].WidthIsRelativeToTable == false)
                {
                    columnWidths[i] = tableColumns[i].Width;
                    totalFixedColumnWidth += columnWidths[i];
                }

                if (tableColumns[i].Width == 0)
                {
                    totalConvertibleWidthCount += 1.0;
                }
            }

            // The fixed widths alone must fit in the table.
            if (totalFixedColumnWidth > width)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }

            double temp = totalFixedColumnWidth;

            //Convert percentage width to actual widths
            for (int i = 0; i < tableColumns.Length; i++)
            {
                if (tableColumns[i].WidthIsRelativeToTable == true)
                {
                    // A relative width is a percentage of the table width. For example, 25 in a
                    // 400-point table gives 100.
                    columnWidths[i] = width * tableColumns[i].Width / 100.0;
                    temp += columnWidths[i];
                }
            }

            // The 0.1-point tolerance absorbs rounding. For example, three columns at 33.34% of
            // 300 total 300.06 and are accepted.
            if ((temp - width) > 0.1)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }

            //Set width for columns with Column.Width = 0
            if (totalConvertibleWidthCount > 0)
            {
                // The leftover width is split evenly among the Width-0 columns.
                double tempcolwidth = (width - temp) / totalConvertibleWidthCount;
                for (int i = 0; i < tableColumns.Length; i++)
                {
                    if (tableColumns[i].Width == 0)
                    {
                        columnWidths[i] = tempcolwidth;
                        temp += tempcolwidth;
                    }
                }
            }
            // Returns the sum of all column widths, which can fall short of width when no column
            // takes the leftover.
            return temp;
        }

        private void CalculateRowHeights(double childRowHeight)
        {
            RowSpanCellInfo cellInfo = null;
            int rowIndex = 0;

            // Heights from firstLayoutRow onward are reset to each row's MinHeight, because
            // earlier passes may have raised them.
            for (rowIndex = firstLayoutRow; rowIndex < layoutRows.Count; rowIndex++)
            {
                rowHeights[rowIndex] = layoutRows[rowIndex].MinHeight;
            }

            for (rowIndex = firstLayoutRow; rowIndex < layoutRows.Count; rowIndex++)
            {
                double requiredRowHeight = rowHeights[rowIndex];
                double calculatedRowHeight = 0;
                for (int c = 0; c < tableColumns.Length; c++)
                {
                    // The row's height becomes the tallest content of its cells, measured at the
                    // width of every column each cell spans.
                    PdfFlowTableCell cell = GetCell(rowIndex, c);
                    if (cell != null)
                    {
                        double requiredColWidth = 0;
                        int indexMax = Math.Min(c + (int)cell.ColSpan, tableColumns.Length);
                        for (int i = c; i < indexMax; i++)
                        {
                            requiredColWidth += columnWidths[i];
                        }
                        calculatedRowHeight = cell.GetCellHeight(requiredColWidth);

                        // For a spanning cell, its width is recorded, and its height is the sum of
                        // the rows it covers, raised to its own content height if that is larger.
                        if (spanCells.ContainsKey(cell))
                        {
                            cellInfo = spanCells[cell];
                            cellInfo.width = requiredColWidth;
                            cellInfo.height = 0.0;
                            indexMax = Math.Min(rowIndex + (int)cell.RowSpan, layoutRows.Count);
                            for (int i = rowIndex; i < indexMax; i++)
                            {
                                cellInfo.height += rowHeights[i];
                            }
                            if (cellInfo.height < calculatedRowHeight)
                            {
                                cellInfo.height = calculatedRowHeight;
                            }

                            // A cell spanning several rows does not raise its first row's height.
                            // Its extra height goes to the last row it covers in the pass below.
                            if (cellInfo.rowSpan > 1)
                            {
                                calculatedRowHeight = 0;
                            }
                        }
                    }

                    if (calculatedRowHeight > requiredRowHeight)
                    {
                        requiredRowHeight = calculatedRowHeight;
                    }
                }

                if (requiredRowHeight > rowHeights[rowIndex])
                {
                    rowHeights[rowIndex] = requiredRowHeight;
                }
            }

            // For each span, the heights of its rows are summed. If the content needs more, the
            // difference is added to the last covered row. For example, rows of 20 and 15 with
            // content needing 50 make the second row 30.
            double sum = 0;
            foreach (KeyValuePair<PdfFlowTableCell, RowSpanCellInfo> item in spanCells)
            {
                cellInfo = item.Value;
                sum = 0;
                rowIndex = cellInfo.orignalRow;
                for (; rowIndex < cellInfo.orignalRow + cellInfo.rowSpan; rowIndex++)
                {
                    sum += rowHeights[rowIndex];
                }
                if (cellInfo.height < sum)
                {
                    cellInfo.height = sum;
                }
                else
                {
                    rowHeights[cellInfo.orignalRow + cellInfo.rowSpan - 1] += (cellInfo.height - sum);
                }
            }
        }

        /// <summary>
        /// Grows the array by one slot at index, holding height. For example, [10,20,30] with index
        /// 1 and height 0 becomes [10,0,20,30].
        /// </summary>
        private void InsertRowHeight(int index, double height)
        {
            double[] newHeights = new double[rowHeights.Length + 1];
            Array.Copy(rowHeights, 0, newHeights, 0, index);
            Array.Copy(rowHeights, index, newHeights, index + 1, rowHeights.Length - index);
            newHeights[index] = height;
            rowHeights = newHeights;
        }

        /// <summary>
        /// Copies cellMap row index into a new row inserted right after it, so a tail row starts
        /// with the same slot coverage as its head.
        /// </summary>
        private void DuplicateCellMapRow(int index)
        {
            byte[] newRow = new byte[tableColumns.Length];
            Array.Copy(cellMap[index], newRow, newRow.Length);
            cellMap.Insert(index + 1, newRow);
        }

        /// <summary>
        /// In the row after fromrow, the first slot of each covered run that has no origin before
        /// it is promoted from 1 to 2. A span that continues there thus gets an origin on that row.
        /// For example, [1,1,0,1] becomes [2,1,0,2].
        /// </summary>
        private void MarkSpanOrigins(int fromrow)
        {
            byte[] row = cellMap[fromrow + 1];
            bool isOriginalRow = true;
            for (int c = 0; c < row.Length; c++)
            {
                if (row[c] == 2)
                {
                    isOriginalRow = false;
                }
                if (row[c] == 1 && isOriginalRow == true)
                {
                    row[c] = 2;
                    isOriginalRow = false;
                }
                if (row[c] == 0)
                {
                    isOriginalRow = true;
                }
            }
        }

        /// <summary>
        /// Breaks every spanning cell that covers rowIndex at the cut. It rebuilds the span
        /// dictionary, and when no row split happened it inserts one row. Returns whether the rows
        /// now end at rowIndex with content continuing below, starting from isSplit.
        /// </summary>
        private bool SplitSpanningCells(int rowIndex, bool isSplit, double adjustedRowHeight)
        {
            bool isRowHeightAdjusted = isSplit;

            Dictionary<PdfFlowTableCell, RowSpanCellInfo> tableCellInfoTemp = new Dictionary<PdfFlowTableCell, RowSpanCellInfo>();
            List<RowSpanCellInfo> spanRowHeightUpdationRow = new List<RowSpanCellInfo>();

            //update spanning cell info
            foreach (KeyValuePair<PdfFlowTableCell, RowSpanCellInfo> item in spanCells)
            {
                RowSpanCellInfo info = item.Value;
                // A span that ends on rowIndex after starting above it, with no row split, is kept
                // whole because it finishes on this page. The other spans covering rowIndex are
                // queued to be broken.
                if (info.orignalRow <= rowIndex)
                {
                    if (rowIndex < info.orignalRow + info.rowSpan)
                    {
                        if ((rowIndex == (info.orignalRow + info.rowSpan - 1)) && (rowIndex != info.orignalRow) && (!isSplit))
                        {
                            tableCellInfoTemp[item.Key] = item.Value;
                            continue;
                        }
                        else
                        {
                            spanRowHeightUpdationRow.Add(info);
                            continue;
                        }
                    }
                }
                else
                {
                    // When a row was inserted by the row split, spans starting below the cut shift
                    // down by one.
                    if ((info.orignalRow > rowIndex) && isSplit)
                    {
                        info.orignalRow += 1;
                    }
                }
                tableCellInfoTemp[item.Key] = item.Value;
            }

            // Left-to-right order matters: index i is matched below against the i-th span origin
            // in the new row.
            spanRowHeightUpdationRow.Sort(new RowSpanCellInfoComparer());
            for (int i = 0; i < spanRowHeightUpdationRow.Count; i++)
            {
                RowSpanCellInfo info = spanRowHeightUpdationRow[i];
                if ((info.orignalRow <= rowIndex) && (rowIndex < info.orignalRow + info.rowSpan))
                {
                    double fullRowHeight = 0;
                    // The part of the span on this page is the sum of its rows from its origin
                    // through rowIndex. Without a row split it is capped at the height left.
                    for (int j = info.orignalRow; j <= rowIndex; j++)
                    {
                        fullRowHeight += rowHeights[j];
                    }

                    if ((!isSplit) && (fullRowHeight > adjustedRowHeight))
                    {
                        fullRowHeight = adjustedRowHeight;
                    }
                    // Breaks the cell at the part's width and height into the content that fits
                    // and the remainder.
                    PdfFlowTableCell[] rowSpanSplitDetail = info.cell.BreakCell(info.width, fullRowHeight);

                    // If nothing fits and no row was split, the span stays as it is. If a row was
                    // split, an empty copy becomes the head so the remainder can continue below.
                    if ((rowSpanSplitDetail[0] == null) || rowSpanSplitDetail[0].IsSeparator)
                    {
                        if (isSplit == false)
                        {
                            tableCellInfoTemp[info.cell] = info;
                            continue;
                        }
                        else
                        {
                            rowSpanSplitDetail[0] = info.cell.CreateEmptyCopy();
                        }
                    }

                    // The head covers the span's origin row through rowIndex and keeps its
                    // columns.
                    RowSpanCellInfo rowSpanInfo1 = new RowSpanCellInfo();

                    rowSpanInfo1.cell = rowSpanSplitDetail[0];
                    rowSpanInfo1.colSpan = info.colSpan;
                    rowSpanInfo1.originalColumn = info.originalColumn;
                    rowSpanInfo1.orignalRow = info.orignalRow;
                    rowSpanInfo1.rowSpan = rowIndex - info.orignalRow + 1;
                    rowSpanInfo1.width = info.width;
                    rowSpanInfo1.height = fullRowHeight;
                    rowSpanSplitDetail[0].ColSpan = (uint)rowSpanInfo1.colSpan;
                    rowSpanSplitDetail[0].RowSpan = (uint)rowSpanInfo1.rowSpan;

                    // The tail starts at rowIndex + 1 and covers the remaining rows, plus one when
                    // the inserted row must also be covered. For example, a span over rows 2 to 5
                    // cut at row 3 with a row split gets a head of 2 rows and a tail of 3.
                    RowSpanCellInfo rowSpanInfo2 = new RowSpanCellInfo();

                    rowSpanInfo2.cell = rowSpanSplitDetail[1];
                    rowSpanInfo2.colSpan = info.colSpan;
                    rowSpanInfo2.originalColumn = info.originalColumn;
                    rowSpanInfo2.orignalRow = rowIndex + 1;
                    rowSpanInfo2.rowSpan = info.rowSpan - rowSpanInfo1.rowSpan;
                    if (isSplit == true || rowSpanInfo2.rowSpan == 0)
                    {
                        rowSpanInfo2.rowSpan++;
                    }
                    rowSpanInfo2.width = info.width;
                    rowSpanInfo2.height = info.height - fullRowHeight;
                    rowSpanSplitDetail[1].ColSpan = (uint)rowSpanInfo2.colSpan;
                    rowSpanSplitDetail[1].RowSpan = (uint)rowSpanInfo2.rowSpan;

                    tableCellInfoTemp[rowSpanSplitDetail[0]] = rowSpanInfo1;
                    tableCellInfoTemp[rowSpanSplitDetail[1]] = rowSpanInfo2;

                    // The first span broken without a row split inserts a new row after rowIndex,
                    // holding every cell of that row except the span being broken. The current row
                    // is cut to the fitted height. This happens only once per call.
                    if ((isSplit == false) && (isRowHeightAdjusted == false))
                    {
                        isRowHeightAdjusted = true;
                        rowHeights[rowIndex] = fullRowHeight;
                        DuplicateCellMapRow(rowIndex);
                        InsertRowHeight(rowIndex + 1, 0);
                        layoutRows.Insert(rowIndex + 1, new PdfFlowTableRow());
                        for (int k = 0; k < layoutRows[rowIndex].Cells.Count; k++)
                        {
                            if (layoutRows[rowIndex].Cells[k] != info.cell)
                            {
                                layoutRows[rowIndex + 1].Cells.Add(layoutRows[rowIndex].Cells[k]);
                            }
                        }
                    }

                    // Spans that continue into the new row get origin marks there, so the tail
                    // cells can be placed.
                    MarkSpanOrigins(rowIndex);

                    // Walks the new row's map. Slots marked 0 or 2 each take one cell position.
                    // The i-th origin gets the tail cell, and the row is padded with nulls if it
                    // has too few cells.
                    byte[] rowData = cellMap[rowIndex + 1];
                    int tempColIndex = -1;
                    int colIndex = 0;
                    for (int j = 0; j < rowData.Length; j++)
                    {
                        if (rowData[j] == 2)
                        {
                            tempColIndex++;
                            colIndex++;
                            if (i == colIndex - 1)
                            {
                                for (; tempColIndex > layoutRows[rowIndex + 1].Cells.Count; )
                                {
                                    layoutRows[rowIndex + 1].Cells.Add(null);
                                }
                                layoutRows[rowIndex + 1].Cells.Insert(tempColIndex, rowSpanInfo2.cell);
                            }
                        }
                        if (rowData[j] == 0)
                        {
                            tempColIndex++;
                        }
                    }

                    // The head replaces the original cell in its origin row. When that row lies
                    // above rowIndex, its layoutRows entry is replaced by a copy of the row, and
                    // the head is set in that copy.
                    if (info.orignalRow == rowIndex)
                    {
                        int cellIndex = layoutRows[rowIndex].Cells.IndexOf(info.cell);
                        layoutRows[rowIndex].Cells[cellIndex] = rowSpanInfo1.cell;
                    }
                    else
                    {
                        PdfFlowTableRow detachedRowFormat = layoutRows[info.orignalRow].Copy();
                        int cellIndex = layoutRows[info.orignalRow].Cells.IndexOf(info.cell);
                        layoutRows[info.orignalRow] = detachedRowFormat;
                        detachedRowFormat.Cells[cellIndex] = rowSpanInfo1.cell;
                    }
                }
            }

            // When this method inserted a row, every span starting below it shifts down by one.
            if ((isSplit == false) && (isRowHeightAdjusted == true))
            {
                foreach (KeyValuePair<PdfFlowTableCell, RowSpanCellInfo> item in spanCells)
                {
                    if (item.Value.orignalRow > rowIndex)
                    {
                        item.Value.orignalRow += 1;
                    }
                }
            }

            // The rebuilt dictionary replaces spanCells, so later lookups see the head and tail
            // entries instead of the broken cell.
            spanCells = tableCellInfoTemp;
            return isRowHeightAdjusted;
        }

        /// <summary>
        /// A position inside a span rectangle yields the span cell at its origin and null
        /// elsewhere. Any other position maps to the row's cell list by counting slots up to
        /// colIndex that are not marked 1. For example, with map [2,1,0], column 2 is list entry 1.
        /// </summary>
        private PdfFlowTableCell GetCell(int rowIndex, int colIndex)
        {
            PdfFlowTableCell cell = null;

            foreach (KeyValuePair<PdfFlowTableCell, RowSpanCellInfo> item in spanCells)
            {
                int itemRow = item.Value.orignalRow;
                int itemCol = item.Value.originalColumn;
                int itemRowEnd = itemRow + item.Value.rowSpan;
                int itemColEnd = itemCol + item.Value.colSpan;

                if (rowIndex >= itemRow && rowIndex < itemRowEnd &&
                    colIndex >= itemCol && colIndex < itemColEnd)
                {
                    if (rowIndex == itemRow && colIndex == itemCol)
                    {
                        return item.Key;
                    }

                    return null;
                }
            }

            // Positions past the last row or column have no cell.
            if (rowIndex >= layoutRows.Count || colIndex >= tableColumns.Length)
            {
                return null;
            }

            int tempCellIndex = -1;
            for (int i = 0; i <= colIndex; i++)
            {
                if (cellMap[rowIndex][i] != 1)
                {
                    tempCellIndex++;
                }
            }

            // Returns null when the row lists fewer cells than the slot count calls for.
            if (tempCellIndex >= 0)
                if (tempCellIndex < layoutRows[rowIndex].Cells.Count)
                    cell = layoutRows[rowIndex].Cells[tempCellIndex];
            return cell;
        }

        /// <summary>
        /// Counts slots marked 0 or 2 in the cell's layout row until the count reaches the cell's
        /// position in its row's list. It returns that position if it is reached and -1 otherwise.
        /// </summary>
        internal int GetColumnIndex(PdfFlowTableCell cell)
        {
            int colIndex = -1;
            int rowIndex = layoutRows.IndexOf(cell.Row);
            int tempCellIndex = cell.Row.Cells.IndexOf(cell);
            for (int i = 0; i < tableColumns.Length; i++)
            {
                if (cellMap[rowIndex][i] == 2 || cellMap[rowIndex][i] == 0)
                {
                    colIndex++;
                }
                if (colIndex == tempCellIndex)
                {
                    break;
                }
            }
            if (colIndex != tempCellIndex)
            {
                colIndex = -1;
            }
            return colIndex;
        }

        /// <summary>
        /// Breaks a row at height into a head row and a tail row. Plain cells are broken with
        /// BreakCell; a spanning cell is placed whole in the head and left out of the tail, because
        /// SplitSpanningCells handles it.
        /// </summary>
        internal PdfFlowTableRow[] SplitRow(PdfFlowTableRow row, double height)
        {
            PdfFlowTableRow headRow = new PdfFlowTableRow();
            PdfFlowTableRow tailRow = new PdfFlowTableRow();
            headRow.Background = tailRow.Background = row.Background;
            // The row's index is looked up in its own table's layoutRows, which is also the index
            // GetCell uses.
            int rowIndex = row.Table.layoutRows.IndexOf(row);

            bool isSplit = false;
            PdfFlowTableCell[] splitDetails = null;

            for (int i = 0; i < tableColumns.Length; i++)
            {
                PdfFlowTableCell cell = GetCell(rowIndex, i);
                if (cell != null)
                {
                    RowSpanCellInfo info = null;
                    double width = columnWidths[i];
                    if (spanCells.ContainsKey(cell))
                    {
                        info = spanCells[cell];
                        width = info.width;
                    }
                    int cellIndex = layoutRows[rowIndex].Cells.IndexOf(cell);
                    // A null slot or a spanning cell gets an empty pair instead of a BreakCell
                    // result.
                    if (row.Cells[cellIndex] != null && info == null)
                    {
                        splitDetails = row.Cells[cellIndex].BreakCell(width, height);
                    }
                    else
                    {
                        splitDetails = new PdfFlowTableCell[2];
                    }

                    // The row counts as split only if at least one plain cell's head part is real
                    // content rather than a separator.
                    if (splitDetails[0] != null)
                    {
                        isSplit |= !splitDetails[0].IsSeparator;
                    }

                    if (info != null)
                    {
                        splitDetails[0] = info.cell;
                    }
                    headRow.Cells.Add(splitDetails[0]);
                    if (info == null)
                    {
                        tailRow.Cells.Add(splitDetails[1]);
                    }
                }
            }

            PdfFlowTableRow[] result = new PdfFlowTableRow[2];
            // After a split, every non-null cell in the head loses its bottom border and every
            // non-null cell in the tail loses its top border, so no line is drawn at the cut.
            if (isSplit)
            {
                result[0] = headRow;
                for (int i = 0; i < headRow.Cells.Count; i++)
                {
                    if (headRow.Cells[i] != null)
                    {
                        if (headRow.Cells[i].Borders != null)
                        {
                            if (headRow.Cells[i].Borders.Bottom != null)
                            {
                                headRow.Cells[i].Borders.Bottom = null;
                                headRow.Cells[i].Borders.BottomSet = false;
                            }
                        }
                    }
                }
                result[1] = tailRow;
                for (int i = 0; i < tailRow.Cells.Count; i++)
                {
                    if (tailRow.Cells[i] != null)
                    {
                        if (tailRow.Cells[i].Borders != null)
                        {
                            if (tailRow.Cells[i].Borders.Top != null)
                            {
                                tailRow.Cells[i].Borders.Top = null;
                                tailRow.Cells[i].Borders.TopSet = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Nothing fits, so the head is null and the original row is returned as the tail.
                // Each of its cells has its Row pointed back at that row.
                result[0] = null;
                result[1] = row;
                for (int k = 0; k < row.Cells.Count; k++)
                {
                    if (row.Cells[k] != null)
                    {
                        row.Cells[k].Row = row;
                    }
                }
            }
            return result;
        }
        #endregion private

        /// <summary>
        /// The Table element is created once and reused, but it is appended to parent on each call.
        /// </summary>
        internal override void AppendStructure(PdfStructureElement parent)
        {
            if (structureElement == null)
            {
                structureElement = new PdfStructureElement("Table");
            }

            parent.AppendChild(structureElement);

            // Each header row gets its structure element, and each non-null header cell is tagged
            // as a TH under that row.
            for (int i = 0; i < headerTable.Rows.Count; i++)
            {
                headerTable.Rows[i].BuildStructureElement(structureElement);
                for (int j = 0; j < headerTable.Rows[i].Cells.Count; j++)
                {
                    if (headerTable.Rows[i].Cells[j] != null)
                    {
                        headerTable.Rows[i].Cells[j].SetStructureElement(headerTable.Rows[i].StructureElement, new PdfStructureElement("TH"));
                    }
                }
            }

            // Each body row gets its structure element, and each non-null body cell is tagged as a
            // TD; null cells get no tag.
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].BuildStructureElement(structureElement);
                for (int j = 0; j < rows[i].Cells.Count; j++)
                {
                    if (rows[i].Cells[j] != null)
                    {
                        rows[i].Cells[j].SetStructureElement(rows[i].StructureElement, new PdfStructureElement("TD"));
                    }
                }
            }
        }

        #endregion // Methods
    }
}
