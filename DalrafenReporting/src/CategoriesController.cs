using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of Categories. The empty body leaves everything to BaseController.
    /// Read-only reporting API for accessing categories inside a Revit model
    /// </summary>
    public class CategoriesController : BaseController<Categories>
    {
    }
}
