/*
 * Carries the message, body, target controller and action, and dialog element identifiers for a
 * confirmation dialog that calls back.
 */
namespace AdministratorConsole.Models.Shared
{
    public class ModalConfirmCallbackViewModel
    {
        public string TargetAction { get; set; }
        public string TargetController { get; set; }
        public string Message { get; set; }
        public string DialogId { get; set; }
        public string DialogContainer { get; set; }
        public string Body { get; set; }
    }
}
