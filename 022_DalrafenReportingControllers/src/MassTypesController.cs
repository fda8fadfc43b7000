using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of MassTypes. All behaviour is inherited from BaseController.
    /// </summary>
    public class MassTypesController : BaseController<MassTypes>
    {
    }
}
