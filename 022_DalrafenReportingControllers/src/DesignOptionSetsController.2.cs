using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing design option sets inside a Revit model
    /// </summary>
    public class DesignOptionSetsController : BaseController<DesignOptionSets>
    {
    }
}
