/*
 * Two plain data holders: one carries string metadata about an uploaded spreadsheet file, the
 * other carries three integer counters for updated, inserted and failed rows.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.FFERequirementsImport
{
    public class FFERequirementSpreadsheet
    {
        public string OriginalFileName { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string FileSize { get; set; }
        public string FileType { get; set; }
    }

    public class FFERequirementsSpreadsheetProcessorResult
    {
        public int Updated { get; set; }
        public int Inserted { get; set; }
        public int Error { get; set; }
    }
}
