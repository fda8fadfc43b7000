// Stands in for DevExpress.Web.Mvc's pivot grid settings and extension (not served): the fields with
// their areas, the unbound-field event, and the drill-down source: the data rows behind one cell,
// found by grouping the rows on the row-area and column-area fields as the grid lays them out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.PivotGrid;
using DevExpress.Utils;
using DevExpress.Web.ASPxPivotGrid;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPivotGrid.Customization;

namespace DevExpress.Web.Mvc
{
    /// <summary>
    /// Settings here only hold values and render nothing; the drill-down lookup, which reads fields
    /// through GetValue and the unbound-field event, is the one part that computes anything.
    /// </summary>
    public class MVCxPivotGridField : PivotGridFieldBase
    {
    }

    public class MVCxPivotGridFieldCollection : List<MVCxPivotGridField>
    {
        public MVCxPivotGridField Add(Action<MVCxPivotGridField> method)
        {
            var field = new MVCxPivotGridField();
            method(field);
            Add(field);
            return field;
        }
    }

    public class PivotGridOptionsData { public PivotDataProcessingEngine DataProcessingEngine { get; set; } }
    public class PivotGridOptionsFilter { public FilterPanelMode FilterPanelMode { get; set; } }
    public class PivotGridOptionsCustomization
    {
        public bool AllowDrag { get; set; }
        public bool AllowDragInCustomizationForm { get; set; }
        public CustomizationFormStyle CustomizationFormStyle { get; set; }
    }
    public class PivotGridOptionsView
    {
        public bool ShowFilterHeaders { get; set; }
        public ScrollBarMode HorizontalScrollBarMode { get; set; }
    }
    public class PivotGridClientSideEvents
    {
        public string BeginCallback { get; set; }
        public string CellClick { get; set; }
    }
    public class PivotGridCellStyle { public string Cursor { get; set; } }
    public class PivotGridStyles { public PivotGridCellStyle CellStyle { get; } = new PivotGridCellStyle(); }

    public class PivotGridSettings
    {
        public string Name { get; set; }
        public object CallbackRouteValues { get; set; }
        public Unit Width { get; set; }
        public PivotGridOptionsData OptionsData { get; } = new PivotGridOptionsData();
        public PivotGridOptionsFilter OptionsFilter { get; } = new PivotGridOptionsFilter();
        public PivotGridOptionsCustomization OptionsCustomization { get; } = new PivotGridOptionsCustomization();
        public PivotGridOptionsView OptionsView { get; } = new PivotGridOptionsView();
        public PivotGridClientSideEvents ClientSideEvents { get; } = new PivotGridClientSideEvents();
        public PivotGridStyles Styles { get; } = new PivotGridStyles();
        public MVCxPivotGridFieldCollection Fields { get; } = new MVCxPivotGridFieldCollection();
        public event EventHandler<CustomFieldDataEventArgs> CustomUnboundFieldData;

        internal object GetValue(IList<object> rows, int rowIndex, MVCxPivotGridField field)
        {
            if (string.IsNullOrEmpty(field.UnboundFieldName))
                return rows[rowIndex]?.GetType().GetProperty(field.FieldName)?.GetValue(rows[rowIndex]);
            var args = new CustomFieldDataEventArgs(field, rows, rowIndex);
            CustomUnboundFieldData?.Invoke(this, args);
            return args.Value;
        }
    }

    public static class PivotGridExtension
    {
        /// <summary>
        /// The rows behind the cell at (columnIndex, rowIndex): rows and columns are the distinct value
        /// combinations of the visible row-area and column-area fields, in sorted order.
        /// </summary>
        public static PivotDrillDownDataSource CreateDrillDownDataSource(PivotGridSettings settings, object dataObject, int columnIndex, int rowIndex)
        {
            var rows = ((IEnumerable)dataObject).Cast<object>().ToList();
            var rowFields = AreaFields(settings, PivotArea.RowArea);
            var columnFields = AreaFields(settings, PivotArea.ColumnArea);
            string Key(int i, List<MVCxPivotGridField> fields) => string.Join("\u001f", fields.Select(f => Convert.ToString(settings.GetValue(rows, i, f))));

            // Keys join the string forms of the area fields' values and sort as text in the
            // current culture, so numbers sort as text ("10" before "9"), unlike DevExpress, which
            // orders field values by value by default; no subtotal cells are counted, so each
            // index names one full combination of values.
            var rowKeys = Enumerable.Range(0, rows.Count).Select(i => Key(i, rowFields)).Distinct().OrderBy(k => k, StringComparer.CurrentCulture).ToList();
            var columnKeys = Enumerable.Range(0, rows.Count).Select(i => Key(i, columnFields)).Distinct().OrderBy(k => k, StringComparer.CurrentCulture).ToList();
            var selected = Enumerable.Range(0, rows.Count)
                .Where(i => (rowIndex >= rowKeys.Count || Key(i, rowFields) == rowKeys[rowIndex])
                         && (columnIndex >= columnKeys.Count || Key(i, columnFields) == columnKeys[columnIndex]))
                .Select(i => rows[i]).ToList();
            return new PivotDrillDownDataSource(selected);
        }

        private static List<MVCxPivotGridField> AreaFields(PivotGridSettings settings, PivotArea area) =>
            settings.Fields.Where(f => f.Area == area && f.Visible).OrderBy(f => f.AreaIndex).ToList();
    }
}

namespace DevExpress.XtraPivotGrid
{
    public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }

    public class PivotGridFieldBase
    {
        public PivotArea Area { get; set; }
        public int AreaIndex { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public string UnboundFieldName { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public FormatInfo CellFormat { get; } = new FormatInfo();
    }

    public class CustomFieldDataEventArgs : EventArgs
    {
        private readonly IList<object> _rows;

        public CustomFieldDataEventArgs(PivotGridFieldBase field, IList<object> rows, int listSourceRowIndex)
        {
            Field = field;
            _rows = rows;
            ListSourceRowIndex = listSourceRowIndex;
        }

        public PivotGridFieldBase Field { get; }
        public int ListSourceRowIndex { get; }
        public object Value { get; set; }

        /// <summary>
        /// Columns are read only as public properties of the row object, so a DataTable source
        /// gives null here, unlike DevExpress, which reads columns from any supported list source.
        /// </summary>
        public object GetListSourceColumnValue(int listSourceRowIndex, string columnName) =>
            _rows[listSourceRowIndex]?.GetType().GetProperty(columnName)?.GetValue(_rows[listSourceRowIndex]);
    }
}

namespace DevExpress.XtraPivotGrid.Customization
{
    public enum CustomizationFormStyle { Simple, Excel2007 }
}

namespace DevExpress.PivotGrid
{
    public enum PivotDataProcessingEngine { Default, Legacy, LegacyOptimized, Optimized }
}

namespace DevExpress.Web.ASPxPivotGrid
{
    public enum FilterPanelMode { Filter, Prefilter }
}
