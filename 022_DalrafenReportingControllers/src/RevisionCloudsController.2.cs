using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing revision clouds inside a Revit model
    /// </summary>
    public class RevisionCloudsController : BaseController<RevisionClouds>
    {
    }
}
