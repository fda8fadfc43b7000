using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of DoorWall. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing door wall inside a Revit model
    /// </summary>
    public class DoorWallController : BaseController<DoorWall>
    {
    }
}
