// Stands in for DevExpress.XtraGrid.Views.Grid (DevExpress, not served): the table view. Its columns
// become DataGridView columns (bound by FieldName, unbound ones filled by CustomUnboundColumnData),
// its editors DataGridView column kinds, and ExportToXlsx writes the shown rows with ClosedXML.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.Data;
using DevExpress.Export;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CellSelect }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public class GridOptionsView
    {
        public bool ColumnAutoWidth { get; set; } = true;
        public DefaultBoolean ColumnHeaderAutoHeight { get; set; }
    }

    public class GridView : ColumnView
    {
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();

        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        /// <summary>
        /// GroupSummary is never read here: no grouping or group summaries are shown or exported,
        /// unlike DevExpress.
        /// </summary>
        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();

        private DataGridView grid
        {
            get { return GridControl == null ? null : GridControl.Grid; }
        }

        /// <summary>Creates a visible column for each data column of the data source that is not hidden.</summary>
        public void PopulateColumns()
        {
            // Existing columns are kept and new ones are appended, whereas DevExpress's
            // PopulateColumns first removes all columns.
            var table = sourceTable();
            if (table == null) return;
            foreach (DataColumn dc in table.Columns)
            {
                if (dc.ColumnMapping == MappingType.Hidden) continue;
                var col = CreateColumn();
                col.FieldName = dc.ColumnName;
                col.Caption = dc.ColumnName;
                col.DataType = dc.DataType;
                col.Visible = true;
                Columns.Add(col);
                OnColumnPopulated(col);
            }
        }

        public GridCell[] GetSelectedCells()
        {
            if (grid == null) return new GridCell[0];
            return grid.SelectedCells.Cast<DataGridViewCell>()
                .Where(c => c.OwningColumn.Tag is GridColumn && c.RowIndex >= 0)
                .Select(c => new GridCell(c.RowIndex, (GridColumn)c.OwningColumn.Tag)).ToArray();
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            // The row handle is the DataGridView row index, and a missing grid or an index out of
            // range throws, where DevExpress returns null for a handle that is not valid.
            var row = grid.Rows[rowHandle].DataBoundItem as DataRowView;
            if (column.UnboundType != UnboundColumnType.Bound) return RaiseUnboundData(column, rowHandle, row);
            return row == null ? null : row.Row[column.FieldName];
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = grid.Rows[rowHandle].DataBoundItem as DataRowView;
            // An unbound column is skipped and CellValueChanged is not raised, while DevExpress
            // sends unbound values to CustomUnboundColumnData and raises CellValueChanged.
            if (row == null || column.UnboundType != UnboundColumnType.Bound) return;
            row.Row[column.FieldName] = value ?? DBNull.Value;
            grid.InvalidateRow(rowHandle);
        }

        public override void CloseEditor()
        {
            if (grid == null) return;
            grid.EndEdit();
            if (grid.DataSource != null && grid.BindingContext != null)
                grid.BindingContext[grid.DataSource].EndCurrentEdit();
        }

        /// <summary>
        /// DataAware writes each cell's value under one header row; WYSIWYG writes the text each
        /// cell shows (check edits as their display values) under the view's header rows.
        /// </summary>
        public void ExportToXlsx(string filePath)
        {
            CloseEditor();
            var cols = OrderedVisibleColumns().ToList();
            var wysiwyg = ExportSettings.DefaultExportType == ExportType.WYSIWYG;
            using (var wb = new XLWorkbook())
            {
                var ws = wb.Worksheets.Add("Sheet1");
                int r = wysiwyg ? WriteExportHeader(ws, cols) : 1;
                for (int c = 0; c < cols.Count; c++)
                    ws.Cell(r, c + 1).Value = cols[c].Caption ?? cols[c].FieldName;
                ws.Row(r).Style.Font.Bold = true;
                if (grid != null)
                {
                    foreach (DataGridViewRow gr in grid.Rows)
                    {
                        if (gr.IsNewRow) continue;
                        r++;
                        for (int c = 0; c < cols.Count; c++)
                        {
                            var value = GetRowCellValue(gr.Index, cols[c]);
                            ws.Cell(r, c + 1).Value = wysiwyg ? displayText(cols[c], value) : (value == null || value == DBNull.Value ? "" : value);
                        }
                    }
                }
                wb.SaveAs(filePath);
            }
        }

        /// <summary>Rows written above the column captions in a WYSIWYG export; returns the captions' row.</summary>
        protected virtual int WriteExportHeader(IXLWorksheet ws, IList<GridColumn> columns)
        {
            return 1;
        }

        protected virtual GridColumn CreateColumn()
        {
            return new GridColumn();
        }

        protected virtual void OnColumnPopulated(GridColumn column)
        {
        }

        protected virtual IEnumerable<GridColumn> OrderedVisibleColumns()
        {
            return Columns.Where(c => c.Visible);
        }

        protected virtual Color HeaderBackColor(GridColumn column)
        {
            return Color.Empty;
        }

        protected virtual bool IsFrozen(GridColumn column)
        {
            return false;
        }

        protected override void OnGridControlSet(GridControl gridControl)
        {
            gridControl.Grid.CellFormatting += onCellFormatting;
            gridControl.Grid.CellValueChanged += onCellValueChanged;
        }

        internal override void LayoutGrid()
        {
            var dgv = grid;
            if (dgv == null) return;
            var table = sourceTable();
            dgv.Columns.Clear();
            dgv.DataSource = GridControl.DataSource;
            dgv.MultiSelect = OptionsSelection.MultiSelect;
            dgv.SelectionMode = OptionsSelection.MultiSelectMode == GridMultiSelectMode.CellSelect
                ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            dgv.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            foreach (var col in OrderedVisibleColumns())
            {
                bool bound = col.UnboundType == UnboundColumnType.Bound;
                // A bound column without a matching source column is left off the grid, and every
                // unbound column is made read-only, whereas DevExpress shows the first with empty
                // cells and lets unbound columns be edited.
                if (bound && (table == null || !table.Columns.Contains(col.FieldName))) continue;
                var dc = createGridColumn(col);
                dc.Name = col.FieldName;
                dc.HeaderText = col.Caption ?? col.FieldName;
                dc.ToolTipText = col.ToolTip;
                if (bound) dc.DataPropertyName = col.FieldName;
                dc.ReadOnly = col.OptionsColumn.ReadOnly || !bound;
                if (!col.AppearanceCell.BackColor.IsEmpty) dc.DefaultCellStyle.BackColor = col.AppearanceCell.BackColor;
                var headerColor = HeaderBackColor(col);
                if (!headerColor.IsEmpty) dc.HeaderCell.Style.BackColor = headerColor;
                dc.Tag = col;
                dgv.Columns.Add(dc);
                dc.Frozen = IsFrozen(col);
            }
        }

        private static DataGridViewColumn createGridColumn(GridColumn col)
        {
            var edit = col.RealColumnEdit;
            var combo = edit as RepositoryItemComboBox;
            if (combo != null)
            {
                // TextEditStyle is ignored: the DataGridView combo column accepts only its listed
                // items, whereas a DevExpress combo with the Standard style also takes typed text.
                var cc = new DataGridViewComboBoxColumn();
                cc.Items.AddRange(combo.Items.ToArray());
                cc.DisplayStyle = col.ShowButtonMode == ShowButtonModeEnum.ShowAlways
                    ? DataGridViewComboBoxDisplayStyle.DropDownButton : DataGridViewComboBoxDisplayStyle.Nothing;
                return cc;
            }
            if (edit is RepositoryItemCheckEdit) return new DataGridViewCheckBoxColumn();
            var tc = new DataGridViewTextBoxColumn();
            if (edit is RepositoryItemMemoExEdit) tc.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            return tc;
        }

        private static object displayText(GridColumn col, object value)
        {
            var check = col.RealColumnEdit as RepositoryItemCheckEdit;
            if (check != null && check.ExportMode != ExportMode.Value && value is bool)
                return ((bool)value ? check.DisplayValueChecked : check.DisplayValueUnchecked)?.ToString() ?? value.ToString();
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        private DataTable sourceTable()
        {
            var ds = GridControl == null ? null : GridControl.DataSource;
            var view = ds as DataView;
            return view != null ? view.Table : ds as DataTable;
        }

        private void onCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var col = grid.Columns[e.ColumnIndex].Tag as GridColumn;
            if (col == null || col.UnboundType == UnboundColumnType.Bound) return;
            e.Value = RaiseUnboundData(col, e.RowIndex, grid.Rows[e.RowIndex].DataBoundItem);
            e.FormattingApplied = true;
        }

        private void onCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var col = grid.Columns[e.ColumnIndex].Tag as GridColumn;
            if (col != null) RaiseCellValueChanged(e.RowIndex, col, grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
        }
    }
}
