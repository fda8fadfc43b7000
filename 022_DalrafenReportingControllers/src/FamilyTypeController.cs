using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of FamilyType. The empty body leaves everything to BaseController.
    /// </summary>
    public class FamilyTypeController : BaseController<FamilyType>
    {
    }
}
