using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing structural foundation types inside a Revit model
    /// </summary>
    public class StructuralFoundationTypesController : BaseController<StructuralFoundationTypes>
    {
    }
}
