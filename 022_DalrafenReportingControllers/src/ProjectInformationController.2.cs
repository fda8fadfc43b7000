using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing project information inside a Revit model
    /// </summary>
    public class ProjectInformationController : BaseController<ProjectInformation>
    {
    }
}
