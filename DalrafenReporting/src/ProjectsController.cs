using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting.Admin;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using Microsoft.AspNet.OData;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// OData feed of projects for the signed-in user. The filter on Get always requires
    /// credentials, even when the system setting turns authentication off.
    /// </summary>
    public class ProjectsController : ODataController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ExternalAccessKeyService _externalAccessKeyService;
        private ProjectService _projectService;
        private ProjectDataRepository _projectDataRepository;

        /// <summary>
        /// Web API builds a new controller per request, so these services are created for each
        /// request.
        /// </summary>
        public ProjectsController()
        {
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
            // These two services take both the main and the project connection strings.
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
        }

        /// <summary>
        /// The filter runs before the action and sets the principal read here. Every failed check
        /// below returns an empty feed with status 200, not an error; only the filter sends a 401.
        /// EnableQuery then applies the request's OData query options to the returned IQueryable.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey", AuthorizationRequiredAlways = true)]
        public IQueryable<ProjectOdata> Get(string accessKey)
        {
            // The cast depends on the filter having set a ClaimsPrincipal whose identity is a
            // ClaimsIdentity.
            ClaimsIdentity identity = (ClaimsIdentity)base.RequestContext.Principal.Identity;
            if (identity != null)
            {
                // This claim is set by the filter, and its value is the user's InternalId.
                var userId = identity.FindFirst(c => c.Type == ClaimTypes.NameIdentifier)?.Value;
                if (!string.IsNullOrEmpty(userId))
                {
                    _Log.Debug("Checking for revit user: " + userId);
                    // The user is loaded again so the repository gets the user's Id, not the
                    // InternalId from the claim.
                    RevitUser dalrafenUser = UserAtheticationHelper.GetRevitUser(false, userId, DatabaseConnectionStrings.DatabaseConnectionString);
                    if (dalrafenUser != null)
                    {
                        _Log.Info("Retrieving record from a Dalrafen report");

                        //Access key is required for authentication
                        if (!string.IsNullOrEmpty(accessKey))
                        {
                            //Try to find a matching access key
                            var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                            if (externalAccessKey != null)
                            {
                                // Only a ResourceName of "DalrafenDatabase", compared ignoring
                                // case, returns projects. Any other key yields an empty feed.
                                _Log.Debug("Retrieved ExternalAccessKey");

                                //Note there is only really one available option at this point in time - requesting data from Dalrafen
                                if (externalAccessKey.ResourceName.Equals("DalrafenDatabase", StringComparison.OrdinalIgnoreCase))
                                    return _projectDataRepository.GetAllProjectsReporting(dalrafenUser.Id, false);
                                else
                                {
                                    _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                                    return new List<ProjectOdata>().AsQueryable();
                                }
                            }
                            else
                            {
                                _Log.Info("A valid access accessKey was not provided");
                                return new List<ProjectOdata>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("An accessKey was not provided");
                            return new List<ProjectOdata>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("Authenticated user not located");
                        return new List<ProjectOdata>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("Authenticated user ID not located");
                    return new List<ProjectOdata>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("Authenticated attribute not located");
                return new List<ProjectOdata>().AsQueryable();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
