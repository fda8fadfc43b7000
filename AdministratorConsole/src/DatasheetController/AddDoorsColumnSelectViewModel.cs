/*
 * Carries a project id and the available database columns for choosing door columns, and has no
 * behavior.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.DatasheetController
{
    public class AddDoorsColumnSelectViewModel
    {
        #region PROPERTIES
        public string ProjectId { get; set; }
        public DatabaseColumn[] AllColumns { get; set; }
        #endregion
    }
}
