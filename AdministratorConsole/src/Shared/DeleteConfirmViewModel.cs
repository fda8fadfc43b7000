/*
 * Holds the target action, controller and message that a delete confirmation view shows.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.Shared
{
    public class DeleteConfirmViewModel
    {
        public string TargetAction { get; set; }
        public string TargetController { get; set; }
        public string Message { get; set; }
    }
}
