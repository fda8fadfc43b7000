using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of RevitWarnings. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing Revit warnings present in a model
    /// </summary>
    public class RevitWarningsController : BaseController<RevitWarnings>
    {
    }
}
