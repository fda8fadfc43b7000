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
    /// Feed of Doors. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing doors inside a Revit model
    /// </summary>
    public class DoorsController : BaseController<Doors>
    {
    }
}
