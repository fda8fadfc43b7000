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
    /// Feed of DesignOptions. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing design options inside a Revit model
    /// </summary>
    public class DesignOptionsController : BaseController<DesignOptions>
    {
    }
}
