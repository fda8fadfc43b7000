/*
 * Carries a single alert message text for display in a view.
 */
namespace AdministratorConsole.Models.Shared
{
    public class AlertMessageViewModel
    { 
        public string Message { get; set; }
    }
}
