using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing family instances inside a Revit model
    /// </summary>
    public class FamilyInstanceController : BaseController<FamilyInstance>
    {
    }
}
