// Stands in for the client of the maker's update server, which can't be had: the task-server
// page (001's TaskController) asks it whether a newer task server build exists.
namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// Stands in for the client of the maker's update server (not to be had): it knows of no newer
    /// task server build for any update version, so no upgrade is offered.
    /// </summary>
    public class DalrafenService
    {
        public bool IsTaskServerUpgradeAvailable(string updateVersion)
        {
            return false;
        }

        public string GetTaskServerCurrentUpgradeHistoryURL(string updateVersion)
        {
            return string.Empty;
        }
    }
}
