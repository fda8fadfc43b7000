// Stands in for DevExpress.XtraGrid.Columns (DevExpress, not served): a grid column and its options.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        public bool ReadOnly { get; set; }
    }

    public class GridColumn
    {
        private RepositoryItem _defaultEdit;

        public string FieldName { get; set; }
        public string Caption { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public RepositoryItem ColumnEdit { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public UnboundColumnType UnboundType { get; set; }

        /// <summary>Type of the data column the column was populated from (null when unbound).</summary>
        internal Type DataType { get; set; }

        internal ColumnView View { get; set; }

        /// <summary>The editor in use: ColumnEdit, else the default one of the data type (a check edit for bool).</summary>
        public RepositoryItem RealColumnEdit
        {
            get
            {
                if (ColumnEdit != null) return ColumnEdit;
                if (_defaultEdit == null && DataType == typeof(bool)) _defaultEdit = new RepositoryItemCheckEdit();
                return _defaultEdit;
            }
        }

        /// <summary>Position in the view's column collection; setting it moves the column there.</summary>
        public int AbsoluteIndex
        {
            get { return View == null ? -1 : View.Columns.IndexOf(this); }
            set
            {
                if (View == null) return;
                var cols = View.Columns;
                cols.Remove(this);
                cols.Insert(Math.Max(0, Math.Min(value, cols.Count)), this);
            }
        }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        internal ColumnView View { get; set; }

        public GridColumn ColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(c => c.FieldName == fieldName);
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = View;
            base.InsertItem(index, item);
        }
    }
}
