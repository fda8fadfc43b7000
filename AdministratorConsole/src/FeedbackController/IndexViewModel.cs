/*
 * Feedback page model holding only the current user; nothing else reaches the view.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;

namespace AdministratorConsole.Models.FeedbackController
{
    public class IndexViewModel
    {
        public RevitUser CurrentRevitUser { get; set; }
    }
}
