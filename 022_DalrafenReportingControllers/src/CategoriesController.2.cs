using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing categories inside a Revit model
    /// </summary>
    public class CategoriesController : BaseController<Categories>
    {
    }
}
