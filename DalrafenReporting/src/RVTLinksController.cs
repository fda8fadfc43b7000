using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of RVTLinks. The empty body leaves everything to BaseController.
    /// </summary>
    public class RVTLinksController : BaseController<RVTLinks>
    {
    }
}
