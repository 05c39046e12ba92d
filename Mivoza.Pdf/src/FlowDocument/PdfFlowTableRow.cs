#region Using Directives
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
#endregion Using Directives

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents table row.
    /// </summary>
    public class PdfFlowTableRow
    {
        #region Variables

        protected PdfStructureElement structureElement;
        private PdfFlowTableContent table;
        private PdfFlowTableCellCollection cells;
        private PdfBrush background;
        private double minHeight;
        private bool splitEnabled;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of a <see cref="PdfFlowTableRow"/> class. 
        /// </summary>
        public PdfFlowTableRow()
        {
            // Rows may be split across pages unless this is turned off.
            this.cells = new PdfFlowTableCellCollection(this);
            this.splitEnabled = true;
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="PdfFlowTableRow"/> class.
        /// </summary>
        /// <param name="cellContents">The cell elements.</param>
        public PdfFlowTableRow(params object[] cellContents) :
            this()
        {
            if (cellContents != null)
            {
                for (int i = 0; i < cellContents.Length; i++)
                {
                    if (cellContents[i] != null)
                    {
                        // Every non-null value becomes a string cell through ToString; null values
                        // are skipped, so the remaining cells move left.
                        this.cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
                    }
                }
            }
        }


        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets row logical structure element.
        /// </summary>
        public PdfStructureElement StructureElement
        {
            get
            {
                return this.structureElement;
            }
            set
            {
                this.structureElement = value;
            }
        }

        /// <summary>
        /// True if any non-null cell reports true.
        /// </summary>
        internal bool IsDrawable
        {
            get
            {
                bool formatEditor = false;
                for (int i = 0; i < this.cells.Count; i++)
                {
                    if (this.cells[i] != null)
                    {
                        formatEditor = formatEditor || this.cells[i].IsDrawable;
                    }
                }
                return formatEditor;
            }
        }

        /// <summary>
        /// Gets the table contains this row.
        /// </summary>
        /// <value>The flow content.</value>
        public PdfFlowTableContent Table
        {
            get
            {
                return this.table;
            }
            internal set
            {
                this.table = value;
            }
        }

        /// <summary>
        /// Gets cells in the row.
        /// </summary>
        /// <value>The content.</value>
        public PdfFlowTableCellCollection Cells
        {
            get
            {
                return this.cells;
            }
        }

        /// <summary>
        /// Gets or sets background.
        /// </summary>
        /// <value>The background.</value>
        public PdfBrush Background
        {
            get
            {
                return this.background;
            }
            set
            {
                this.background = value;
            }
        }

        /// <summary>
        /// Gets or sets minimal row height.The value is in 1/72 inch at 100%.
        /// </summary>
        /// <value>The min height.</value>
        /// <exception cref="System.ArgumentOutOfRangeException">the value specified is less than zero.</exception>
        public double MinHeight
        {
            get
            {
                // A zero value falls back to the table's minimum row height, when the row belongs
                // to a table.
                if (this.minHeight > 0)
                {
                    return this.minHeight;
                }
                else if (this.table != null)
                {
                    return this.table.MinRowHeight;
                }
                return this.minHeight;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("MinHeight");
                }
                this.minHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether a cell in the row can be split between pages. 
        /// </summary>
        public bool EnableRowSplit
        {
            get
            {
                return this.splitEnabled;
            }
            set
            {
                this.splitEnabled = value;
            }
        }

        #endregion Properties

        #region Methods

        internal virtual PdfFlowTableRow Copy()
        {
            PdfFlowTableRow row = new PdfFlowTableRow();
            row.EnableRowSplit = this.splitEnabled;
            // The stored field is copied, not the value that falls back to the table, so the copy
            // still follows the table default. The copy has no table until it is added to a
            // collection.
            row.MinHeight = this.minHeight;
            row.Background = this.background;
            for (int i = 0; i < this.cells.Count; i++)
            {
                if (this.cells[i] != null)
                {
                    row.Cells.Add(this.cells[i].Clone());
                }
                else
                {
                    // Null cells are kept, so the copy has the same cell positions.
                    row.Cells.Add(null);
                }
            }
            return row;
        }

        internal void BuildStructureElement(PdfStructureElement parent)
        {
            // A structure element is made only once, so each call appends the same element to the
            // parent given.
            if (this.structureElement == null)
            {
                this.structureElement = new PdfStructureElement("TR");
            }
            parent.AppendChild(this.structureElement);
        }
        #endregion Methods
    }
}
