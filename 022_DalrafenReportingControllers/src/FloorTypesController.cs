using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of FloorTypes. All behaviour is inherited from BaseController.
    /// </summary>
    public class FloorTypesController : BaseController<FloorTypes>
    {
    }
}
