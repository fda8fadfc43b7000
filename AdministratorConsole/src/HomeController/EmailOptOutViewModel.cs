/*
 * Carries an error message for the email opt-out page, empty rather than null by default.
 */
namespace AdministratorConsole.Models.HomeController
{
    public class EmailOptOutViewModel
    {
        public EmailOptOutViewModel()
        {
            ErrorMessage = string.Empty;
        }

        public string ErrorMessage { get; set; }
    }
}
