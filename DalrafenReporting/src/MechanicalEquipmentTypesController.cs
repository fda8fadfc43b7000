using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of MechanicalEquipmentTypes. All of its behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing mechanical equipment types inside a Revit model
    /// </summary>
    public class MechanicalEquipmentTypesController : BaseController<MechanicalEquipmentTypes>
    {
        
    }
}
