using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of FloorTypes. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing floor types inside a Revit model
    /// </summary>
    public class FloorTypesController : BaseController<FloorTypes>
    {
    }
}
