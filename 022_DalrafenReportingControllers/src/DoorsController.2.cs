using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing doors inside a Revit model
    /// </summary>
    public class DoorsController : BaseController<Doors>
    {
    }
}
