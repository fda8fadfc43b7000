using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing families inside a Revit model
    /// </summary>
    public class FamilyController : BaseController<Family>
    {
    }
}
