using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing design options inside a Revit model
    /// </summary>
    public class DesignOptionsController : BaseController<DesignOptions>
    {
    }
}
