/*
 * Holds one system log entry for a view that shows a single diagnostic log.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ServerController
{
        #region Public Classes

    public class ViewDiagnosticLogViewModel
    {
        public SystemLog Log { get; set; }
    }

    #endregion Public Classes
}
