using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of Ducts. All behaviour is inherited from BaseController.
    /// </summary>
    public class DuctsController : BaseController<Ducts>
    {
    }
}
