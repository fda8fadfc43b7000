// Stands in for DevExpress.XtraGrid.Views.Base (DevExpress, not served): the view base classes and
// their event arguments.
using System;
using System.ComponentModel;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl _gridControl;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return _gridControl; }
            set
            {
                _gridControl = value;
                if (value != null) OnGridControlSet(value);
            }
        }

        /// <summary>
        /// BeginInit and EndInit do nothing here, while in DevExpress they hold back layout updates
        /// until initialization ends.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected virtual void OnGridControlSet(GridControl grid)
        {
        }

        /// <summary>Puts the view's columns and the control's data source on the hosted grid.</summary>
        internal abstract void LayoutGrid();
    }

    public class GridCell
    {
        public GridCell(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }
    }

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object row, bool isGetData)
        {
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            Row = row;
            IsGetData = isGetData;
        }

        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Row { get; }
        public bool IsGetData { get; }
        public bool IsSetData { get { return !IsGetData; } }
        public object Value { get; set; }
    }

    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>A view of columns over the control's data source.</summary>
    public abstract class ColumnView : BaseView
    {
        protected ColumnView()
        {
            ColumnsCollection = CreateColumnCollection();
            ColumnsCollection.View = this;
        }

        internal GridColumnCollection ColumnsCollection { get; }

        public GridColumnCollection Columns
        {
            get { return ColumnsCollection; }
        }

        public event CustomColumnDataEventHandler CustomUnboundColumnData;

        public event CellValueChangedEventHandler CellValueChanged;

        protected virtual GridColumnCollection CreateColumnCollection()
        {
            return new GridColumnCollection();
        }

        /// <summary>Ends the cell edit in progress and writes it into the data source row.</summary>
        public abstract void CloseEditor();

        protected object RaiseUnboundData(GridColumn column, int rowIndex, object row)
        {
            // Only get requests are raised: IsGetData is always true, so an edit never asks the
            // handler to store an unbound value, as DevExpress does with IsSetData.
            var args = new CustomColumnDataEventArgs(column, rowIndex, row, true);
            CustomUnboundColumnData?.Invoke(this, args);
            return args.Value;
        }

        protected void RaiseCellValueChanged(int rowHandle, GridColumn column, object value)
        {
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }
    }
}
