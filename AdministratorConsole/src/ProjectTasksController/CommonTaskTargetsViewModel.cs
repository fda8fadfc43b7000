/*
 * Declares a view model for common task targets that adds no members and uses everything
 * ProjectControllerViewModel provides.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.ProjectController;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Web;

namespace AdministratorConsole.Models.ProjectTasksController
{
        #region Public Classes

    public class CommonTaskTargetsViewModel : ProjectControllerViewModel
    {
    }

    #endregion Public Classes
}
