using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of ProjectDBFieldData. The empty body leaves everything to BaseController.
    /// </summary>
    public class ProjectDBFieldDataController : BaseController<ProjectDBFieldData>
    {
    }
}
