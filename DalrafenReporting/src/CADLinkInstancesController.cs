using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of CADLinkInstances. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing cad link instances inside a Revit model
    /// </summary>
    public class CADLinkInstancesController : BaseController<CADLinkInstances>
    {
    }
}
