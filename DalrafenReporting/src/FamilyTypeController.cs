using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;
using AdministratorConsole.Core.Globals;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of FamilyType. The empty body leaves everything to BaseController.
    /// Read-only reporting API for accessing family types inside a Revit model
    /// </summary>
    public class FamilyTypeController : BaseController<FamilyType>
    {
    }
}
