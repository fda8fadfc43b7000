using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of FamilyInstance. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing family instances inside a Revit model
    /// </summary>
    public class FamilyInstanceController : BaseController<FamilyInstance>
    {
    }
}
