using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.CADManagementController.Partials
{
    /// <summary>
    /// One row of the Revit user sessions list.
    /// </summary>
    public class RevitUserSessionListItem
    {
        public RevitUserSessionListItem(RevitUserSession revitUserSession)
        {
            RevitUserSession = revitUserSession;
        }

        public RevitUserSession RevitUserSession { get; }
    }
}
