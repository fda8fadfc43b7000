using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of CADLinkTypes. The empty body means all behaviour comes from BaseController.
    /// </summary>
    public class CADLinkTypesController : BaseController<CADLinkTypes>
    {
    }
}
