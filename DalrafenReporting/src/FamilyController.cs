using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of Family. The empty body leaves everything to BaseController.
    /// Read-only reporting API for accessing families inside a Revit model
    /// </summary>
    public class FamilyController : BaseController<Family>
    {
    }
}
