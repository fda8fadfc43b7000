/*
 * Carries a project id, a category, its database columns and the chosen columns as one string for
 * picking item usage filters.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ItemUsageFilterSelectViewModel
    {
        #region PROPERTIES
        public string ProjectId { get; set; }
        public string Category { get; set; }
        public DatabaseColumn[] AllColumns { get; set; }
        public string SelectedColumnString { get; set; }
        #endregion
    }
}
