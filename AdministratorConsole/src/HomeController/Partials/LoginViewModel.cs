/*
 * Carries the user for a login view and an optional message.
 */
using AdministratorConsole.Core.Models.DB;
            
namespace AdministratorConsole.Models.HomeController.Partials
{
    public class LoginViewModel
    {
        public RevitUser RevitUser { get; set; }
        /// <summary>
        /// True only when Message has visible text; a null, empty or whitespace-only message is not
        /// shown.
        /// </summary>
        public bool ShowCustomMessage
        {
            get
            { 
                return !string.IsNullOrWhiteSpace(Message);
            }
        }
        public string Message { get; set; }
    }
}
