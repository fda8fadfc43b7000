using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing Revit warnings present in a model
    /// </summary>
    public class RevitWarningsController : BaseController<RevitWarnings>
    {
    }
}
