/*
 * Holds one spreadsheet row: its index and the cell values read from it.
 */
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers
{
    public class SpreadsheetRecord
    {
        public int RowIndex { get; set; }
        public IEnumerable<SpreadsheetCellValue> Cells { get; set; }
    }
}
