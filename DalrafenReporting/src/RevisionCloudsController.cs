using AdministratorConsole.Core.Models.DB.Reporting;
using System.Web;
using System.Web.Http;
using log4net;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Feed of RevisionClouds. All behaviour is inherited from BaseController.
    /// Read-only reporting API for accessing revision clouds inside a Revit model
    /// </summary>
    public class RevisionCloudsController : BaseController<RevisionClouds>
    {
    }
}
