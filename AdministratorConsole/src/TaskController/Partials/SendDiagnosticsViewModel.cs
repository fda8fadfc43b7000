/*
 * Pairs the current RevitUser with one Task for a view; the alias makes Task mean the DB model
 * type.
 */
using AdministratorConsole.Core.Models.DB;
using Task = AdministratorConsole.Core.Models.DB.Task;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class SendDiagnosticsViewModel
    {
        public RevitUser CurrentUser { get; set; }
        public Task Task { get; set; }

    }
}
