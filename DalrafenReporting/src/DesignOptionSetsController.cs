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
    /// Feed of DesignOptionSets. The empty body leaves everything to BaseController.
    /// Read-only reporting API for accessing design option sets inside a Revit model
    /// </summary>
    public class DesignOptionSetsController : BaseController<DesignOptionSets>
    {
    }
}
