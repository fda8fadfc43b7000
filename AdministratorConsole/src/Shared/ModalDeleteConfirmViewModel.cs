/*
 * Holds the same action, controller and message as the plain delete confirmation, plus the id and
 * container for a modal dialog.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.Shared
{
    public class ModalDeleteConfirmViewModel
    {
        public string TargetAction { get; set; }
        public string TargetController { get; set; }
        public string Message { get; set; }
        public string DialogId { get; set; }
        public string DialogContainer { get; set; }
    }
}
