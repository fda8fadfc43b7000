using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of RVTLinkTypes. The empty body leaves everything to BaseController.
    /// </summary>
    public class RVTLinkTypesController : BaseController<RVTLinkTypes>
    {
    }
}
