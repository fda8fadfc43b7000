using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing revisions inside a Revit model
    /// </summary>
    public class RevisionsController : BaseController<Revisions>
    {
    }
}
