using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Services;
using Microsoft.AspNet.OData;
using DalrafenReporting.Filters;
using log4net;
using System.Web;
using System.Web.Http;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of GlobalParameters. The empty body means every part of its behaviour comes from
    /// BaseController.
    /// Read-only reporting API for accessing global parameters inside a Revit model
    /// </summary>
    public class GlobalParametersController : BaseController<GlobalParameters>
    {
    }
}
