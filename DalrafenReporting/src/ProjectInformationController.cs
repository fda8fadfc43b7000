using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of ProjectInformation. The empty body leaves everything to BaseController.
    /// Read-only reporting API for accessing project information inside a Revit model
    /// </summary>
    public class ProjectInformationController : BaseController<ProjectInformation>
    {
    }
}
