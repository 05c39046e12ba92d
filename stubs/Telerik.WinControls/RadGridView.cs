// Stand-in for Telerik UI for WinForms (not served): RadGridView is a DataGridView. The Telerik columns are
// DataGridView columns (FieldName = DataPropertyName, IsVisible = Visible), MasterTemplate forwards to the
// grid's own switches, rows are wrapped in GridViewRowInfo, and a right click raises ContextMenuOpening
// with a context menu that the handler fills.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Localization;
using Telerik.WinControls.UI.Localization;

namespace Telerik.WinControls.UI
{
    public enum RadGridViewEnterKeyMode { None, EnterMovesToNextCell, EnterMovesToNextRow }

    public enum SystemRowPosition { Top, Bottom }

    public class RadGridView : DataGridView
    {
        public RadGridView()
        {
            AutoGenerateColumns = false;
            MasterTemplate = new GridViewTemplate(this);
            Columns = new GridViewColumnCollection(base.Columns);
            RootElement = new RadElement();
            ShowNoDataText = true;
        }

        public GridViewTemplate MasterTemplate { get; private set; }

        public new GridViewColumnCollection Columns { get; private set; }

        public RadElement RootElement { get; private set; }

        public RadGridViewEnterKeyMode EnterKeyMode { get; set; }

        public bool ShowGroupPanel { get; set; }

        public bool ShowNoDataText { get; set; }

        public bool AllowDeleteRow
        {
            get { return AllowUserToDeleteRows; }
            set { AllowUserToDeleteRows = value; }
        }

        public new GridViewRowInfo CurrentRow
        {
            get { return base.CurrentRow == null ? null : new GridViewRowInfo(base.CurrentRow); }
        }

        public new event RowValidatingEventHandler RowValidating;

        public event ContextMenuOpeningEventHandler ContextMenuOpening;

        // Telerik validates the current row when another row becomes current, and keeps it when the
        // handler cancels. Mono's DataGridView never raises its own RowValidating: every change of the
        // current cell passes here, so the pending edit is committed and the row asked first. A row
        // deleted from the bound list (one item short of the rows then) is moved off unasked.
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            if (RowValidating != null && base.CurrentRow != null && rowIndex >= 0 && rowIndex != base.CurrentRow.Index
                && (DataSource == null || BindingContext[DataSource, DataMember].Count == Rows.Count))
            {
                if (IsCurrentCellInEditMode && !EndEdit()) return false;
                var args = new RowValidatingEventArgs(new GridViewRowInfo(base.CurrentRow));
                RowValidating(this, args);
                if (args.Cancel) return false;
            }
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
            if (e.Button != MouseButtons.Right || e.RowIndex < 0) return;

            // Telerik selects the row under the pointer before its context menu opens.
            ClearSelection();
            Rows[e.RowIndex].Selected = true;
            var args = new ContextMenuOpeningEventArgs(new RadDropDownMenu());
            if (ContextMenuOpening != null) ContextMenuOpening(this, args);
            if (!args.Cancel && args.ContextMenu.Items.Count > 0)
                args.ContextMenu.Show(this, PointToClient(Cursor.Position));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ShowNoDataText && Rows.Count == 0)
            {
                string text = LocalizationProvider<RadGridLocalizationProvider>.CurrentProvider.GetLocalizedString(RadGridStringId.NoDataText);
                TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }

    /// <summary>The grid's template: its switches are the DataGridView's own.</summary>
    public class GridViewTemplate : ISupportInitialize
    {
        private readonly RadGridView _grid;

        internal GridViewTemplate(RadGridView grid)
        {
            _grid = grid;
        }

        public GridViewColumnCollection Columns { get { return _grid.Columns; } }

        public SystemRowPosition AddNewRowPosition { get; set; }

        public bool EnableGrouping { get; set; }

        public bool AllowAddNewRow
        {
            get { return _grid.AllowUserToAddRows; }
            set { _grid.AllowUserToAddRows = value; }
        }

        public bool AllowColumnReorder
        {
            get { return _grid.AllowUserToOrderColumns; }
            set { _grid.AllowUserToOrderColumns = value; }
        }

        public bool AllowColumnResize
        {
            get { return _grid.AllowUserToResizeColumns; }
            set { _grid.AllowUserToResizeColumns = value; }
        }

        public bool AllowRowResize
        {
            get { return _grid.AllowUserToResizeRows; }
            set { _grid.AllowUserToResizeRows = value; }
        }

        public bool EnableAlternatingRowColor
        {
            get { return !_grid.AlternatingRowsDefaultCellStyle.BackColor.IsEmpty; }
            set { _grid.AlternatingRowsDefaultCellStyle.BackColor = value ? Color.FromArgb(240, 240, 240) : Color.Empty; }
        }

        public bool ShowRowHeaderColumn
        {
            get { return _grid.RowHeadersVisible; }
            set { _grid.RowHeadersVisible = value; }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class RadElement
    {
        public string AccessibleDescription { get; set; }
        public string AccessibleName { get; set; }
        public Rectangle ControlBounds { get; set; }
    }

    public class GridViewColumnCollection : IEnumerable
    {
        private readonly DataGridViewColumnCollection _columns;

        internal GridViewColumnCollection(DataGridViewColumnCollection columns)
        {
            _columns = columns;
        }

        public GridViewDataColumn this[string name] { get { return _columns[name] as GridViewDataColumn; } }

        public int Count { get { return _columns.Count; } }

        public void Add(GridViewDataColumn column)
        {
            _columns.Add(column);
        }

        public IEnumerator GetEnumerator()
        {
            return _columns.GetEnumerator();
        }
    }

    public class GridViewColumn : DataGridViewColumn
    {
        public GridViewColumn(DataGridViewCell cellTemplate) : base(cellTemplate)
        {
            SortMode = DataGridViewColumnSortMode.Automatic;
        }

        public bool IsVisible
        {
            get { return Visible; }
            set { Visible = value; }
        }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public GridViewDataColumn(DataGridViewCell cellTemplate) : base(cellTemplate) { }

        public string FieldName
        {
            get { return DataPropertyName; }
            set { DataPropertyName = value; }
        }
    }

    public class GridViewTextBoxColumn : GridViewDataColumn
    {
        public GridViewTextBoxColumn() : base(new DataGridViewTextBoxCell()) { }
    }

    public class GridViewCheckBoxColumn : GridViewDataColumn
    {
        public GridViewCheckBoxColumn() : base(new DataGridViewCheckBoxCell()) { }
    }

    public class GridViewComboBoxColumn : GridViewDataColumn
    {
        public GridViewComboBoxColumn() : base(new DataGridViewComboBoxCell()) { }

        private DataGridViewComboBoxCell Template { get { return (DataGridViewComboBoxCell)CellTemplate; } }

        public object DataSource
        {
            get { return Template.DataSource; }
            set { Template.DataSource = value; }
        }

        public string DisplayMember
        {
            get { return Template.DisplayMember; }
            set { Template.DisplayMember = value ?? string.Empty; }
        }

        public string ValueMember
        {
            get { return Template.ValueMember; }
            set { Template.ValueMember = value ?? string.Empty; }
        }
    }

    public class GridViewRowInfo
    {
        private readonly DataGridViewRow _row;

        internal GridViewRowInfo(DataGridViewRow row)
        {
            _row = row;
        }

        public object DataBoundItem { get { return _row.DataBoundItem; } }

        /// <summary>Deletes the row; a bound row's item leaves its list, which takes the row off the grid.</summary>
        public void Delete()
        {
            var grid = _row.DataGridView;
            // The row's open edit is dropped with it, not left for the row that takes its place.
            if (grid.CurrentCell != null && grid.CurrentCell.RowIndex == _row.Index) grid.CancelEdit();
            if (grid.DataSource == null) grid.Rows.Remove(_row);
            else grid.BindingContext[grid.DataSource, grid.DataMember].RemoveAt(_row.Index);
        }
    }

    public delegate void RowValidatingEventHandler(object sender, RowValidatingEventArgs e);

    public class RowValidatingEventArgs : CancelEventArgs
    {
        public RowValidatingEventArgs(GridViewRowInfo row)
        {
            Row = row;
        }

        public GridViewRowInfo Row { get; private set; }
    }

    public delegate void ContextMenuOpeningEventHandler(object sender, ContextMenuOpeningEventArgs e);

    public class ContextMenuOpeningEventArgs : CancelEventArgs
    {
        public ContextMenuOpeningEventArgs(RadDropDownMenu contextMenu)
        {
            ContextMenu = contextMenu;
        }

        public RadDropDownMenu ContextMenu { get; private set; }
    }

    public class RadDropDownMenu : ContextMenuStrip { }

    public class RadMenuItem : ToolStripMenuItem
    {
        public RadMenuItem(string text) : base(text) { }
    }
}
