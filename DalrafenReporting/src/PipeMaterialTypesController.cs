using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of PipeMaterialTypes. The empty body leaves everything to BaseController.
    /// </summary>
    public class PipeMaterialTypesController : BaseController<PipeMaterialTypes>
    {
    }
}
