/*
 * Carries a single alert message text for a model view.
 */
namespace AdministratorConsole.Models.Shared
{
    public class ModelAlertMessageViewModel
    {
        public string Message { get; set; }
    }
}
