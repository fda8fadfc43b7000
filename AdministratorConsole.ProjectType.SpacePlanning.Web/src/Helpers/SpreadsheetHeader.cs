/*
 * Pairs a zero-based column index with header text; -1 marks a placeholder.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers
{
    public class SpreadsheetHeader
    {
        public int ColumnIndex { get; set; }
        public string DisplayText { get; set; }
    }
}
