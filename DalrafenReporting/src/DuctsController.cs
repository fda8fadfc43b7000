using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of Ducts. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing ducts inside a Revit model
    /// </summary>
    public class DuctsController : BaseController<Ducts>
    {
    }
}
