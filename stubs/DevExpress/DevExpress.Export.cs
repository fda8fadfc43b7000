// Stands in for DevExpress.Export (DevExpress, not served): the process-wide export mode that
// GridView.ExportToXlsx reads.
namespace DevExpress.Export
{
    public enum ExportType { Default, DataAware, WYSIWYG }

    public static class ExportSettings
    {
        public static ExportType DefaultExportType { get; set; }
    }
}
