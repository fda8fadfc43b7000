/*
 * Sources a spreadsheet data range can come from: a sheet or a defined name.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers
{
    public enum SpreadsheetDataRangeSourceType
    {
        Sheet = 0,
        DefinedName = 1
    }
}
