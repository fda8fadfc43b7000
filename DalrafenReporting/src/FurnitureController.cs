/*
 * Exposes Furniture records through BaseController<Furniture>, which supplies all of the
 * behaviour; the subclass only fixes the entity type.
 */
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    public class FurnitureController : BaseController<Furniture>
    {
        public FurnitureController() : base()
        {
        }
    }
}
