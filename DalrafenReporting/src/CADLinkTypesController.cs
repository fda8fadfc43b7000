using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of CADLinkTypes. The empty body means all behaviour comes from BaseController.
    /// Read-only reporting API for accessing cad link types inside a Revit model
    /// </summary>
    public class CADLinkTypesController : BaseController<CADLinkTypes>
    {
    }
}
