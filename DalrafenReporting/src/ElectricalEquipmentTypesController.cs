using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of ElectricalEquipmentTypes. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing electrical equipment types inside a Revit model
    /// </summary>
    public class ElectricalEquipmentTypesController : BaseController<ElectricalEquipmentTypes>
    {
    }
}
