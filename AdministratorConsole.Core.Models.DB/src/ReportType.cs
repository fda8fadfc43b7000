/*
 * Three report kinds: Standard (0), DataEditing (1) and Report (2).
 */
namespace AdministratorConsole.Core.Models.DB
{
    public enum ReportType
    {
        Standard,
        DataEditing,
        Report
    }
}
