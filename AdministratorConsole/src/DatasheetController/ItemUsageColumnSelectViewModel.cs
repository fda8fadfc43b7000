/*
 * Carries a project id, a category and its database columns for picking item usage columns.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ItemUsageColumnSelectViewModel
    {
        #region PROPERTIES
        public string ProjectId { get; set; }
        public string Category { get; set; }
        public DatabaseColumn[] AllColumns { get; set; }
        #endregion
    }
}
