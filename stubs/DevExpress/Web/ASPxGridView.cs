// Stands in for DevExpress.Web's grid (not served): the columns, their rows read from the bound
// data by field name, and the arguments of the row, cell and display-text events.
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Utils;

namespace DevExpress.Web
{
    public class ASPxGridView
    {
        public IList DataSource { get; set; }

        /// <summary>The value of one field of a row: one value for one field, an array for several.</summary>
        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            // Here visibleIndex indexes the DataSource list directly, so sorting, grouping and
            // paging are not taken into account. In ASPxGridView, visible indexes follow the rows
            // as they are shown.
            var row = DataSource[visibleIndex];
            var values = new object[fieldNames.Length];
            for (int i = 0; i < fieldNames.Length; i++)
            {
                values[i] = GetFieldValue(row, fieldNames[i]);
            }
            return fieldNames.Length == 1 ? values[0] : values;
        }

        internal static object GetFieldValue(object row, string fieldName)
        {
            if (row is System.Data.DataRow dataRow) return dataRow[fieldName];
            if (row is IDictionary dictionary) return dictionary[fieldName];
            return row?.GetType().GetProperty(fieldName)?.GetValue(row);
        }
    }

    public class EditPropertiesBase
    {
        public string DisplayFormatString { get; set; }
    }

    public class GridViewDataColumn
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public int GroupIndex { get; set; } = -1;
        public int MinWidth { get; set; }
        public int ExportWidth { get; set; }
        public Unit Width { get; set; }
        public EditPropertiesBase PropertiesEdit { get; } = new EditPropertiesBase();
        public GridViewHeaderStyle HeaderStyle { get; } = new GridViewHeaderStyle();
        public ASPxGridView Grid { get; set; }
    }

    public class GridViewHeaderStyle
    {
        public DefaultBoolean Wrap { get; set; } = DefaultBoolean.Default;
    }

    public class ASPxSummaryItem
    {
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
    }

    public class ASPxSummaryItemCollection : List<ASPxSummaryItem>
    {
        public ASPxSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            var item = new ASPxSummaryItem { SummaryType = summaryType, FieldName = fieldName };
            Add(item);
            return item;
        }
    }

    public class ASPxGridViewTableRowEventArgs : System.EventArgs
    {
        private readonly object _row;

        public ASPxGridViewTableRowEventArgs(TableRow row, object dataRow)
        {
            Row = row;
            _row = dataRow;
        }

        public TableRow Row { get; }

        public object GetValue(string fieldName)
        {
            return ASPxGridView.GetFieldValue(_row, fieldName);
        }
    }

    public class ASPxGridViewTableDataCellEventArgs : System.EventArgs
    {
        private readonly object _row;

        public ASPxGridViewTableDataCellEventArgs(GridViewDataColumn column, TableCell cell, object dataRow)
        {
            DataColumn = column;
            Cell = cell;
            _row = dataRow;
        }

        public GridViewDataColumn DataColumn { get; }
        public TableCell Cell { get; }

        public object GetValue(string fieldName)
        {
            return ASPxGridView.GetFieldValue(_row, fieldName);
        }
    }

    public class ASPxGridViewColumnDisplayTextEventArgs : System.EventArgs
    {
        public ASPxGridViewColumnDisplayTextEventArgs(GridViewDataColumn column, int visibleIndex, object value)
        {
            Column = column;
            VisibleIndex = visibleIndex;
            Value = value;
            DisplayText = value?.ToString();
        }

        public GridViewDataColumn Column { get; }
        public int VisibleIndex { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);
    public delegate void ASPxGridViewTableDataCellEventHandler(object sender, ASPxGridViewTableDataCellEventArgs e);
    public delegate void ASPxGridViewColumnDisplayTextEventHandler(object sender, ASPxGridViewColumnDisplayTextEventArgs e);
}
