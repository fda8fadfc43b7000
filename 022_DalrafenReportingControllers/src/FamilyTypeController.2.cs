using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing family types inside a Revit model
    /// </summary>
    public class FamilyTypeController : BaseController<FamilyType>
    {
    }
}
