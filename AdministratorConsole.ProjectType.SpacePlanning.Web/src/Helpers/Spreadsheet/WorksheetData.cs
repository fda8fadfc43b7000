/*
 * Describes one worksheet to generate: its sheet name, whether it becomes the active sheet, and
 * the row objects to import.
 */
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Spreadsheet
{
    public class WorksheetData
    {
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public IEnumerable<object> Data { get; set; }
    }
}
