using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of StructuralFoundationTypes. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing structural foundation types inside a Revit model
    /// </summary>
    public class StructuralFoundationTypesController : BaseController<StructuralFoundationTypes>
    {
    }
}
