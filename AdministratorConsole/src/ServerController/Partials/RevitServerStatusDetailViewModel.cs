/*
 * Pairs a Revit Server version string with its lock status for a status detail view.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class RevitServerStatusDetailViewModel
    {
        #region Public Properties

        public string RevitServerVersion { get; set; }
        public RevitLockStatus RevitLockStatus { get; set; }

        #endregion Public Properties
    }
}
