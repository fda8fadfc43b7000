using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing structural column types inside a Revit model
    /// </summary>
    public class StructuralColumnTypesController : BaseController<StructuralColumnTypes>
    {
    }
}
