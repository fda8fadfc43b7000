/*
 * Holds the Revit user that a forgotten-password page works with.
 */
using AdministratorConsole.Core.Models.DB;
             
namespace AdministratorConsole.Models.HomeController
{
    public class ForgottenPasswordViewModel
    {
        public RevitUser CurrentRevitUser { get; set; }
    }
}
