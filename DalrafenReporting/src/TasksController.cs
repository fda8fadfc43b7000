using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting.Admin;
using DalrafenReporting.Filters;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Web;
using System.Web.Http;
using AdministratorConsole.Core.Models;
using Microsoft.AspNet.OData;
using System.Security.Claims;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// OData feed of tasks for the signed-in user. The filter on Get always demands credentials,
    /// whatever the system setting says.
    /// </summary>
    public class TasksController : ODataController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ExternalAccessKeyService _externalAccessKeyService;
        private TaskScheduleDataRepository _taskDataRepository;

        /// <summary>
        /// Web API builds a new controller for each request, so these services are created per
        /// request.
        /// </summary>
        public TasksController()
        {
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
            _taskDataRepository = new TaskScheduleDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// The filter runs first and sets the principal this action reads. Every failed check below
        /// returns an empty feed with status 200, not an error; only the filter sends a 401.
        /// EnableQuery then applies the request's OData query options to the returned IQueryable.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey", AuthorizationRequiredAlways = true)]
        public IQueryable<TaskOdata> Get(string accessKey)
        {
            // The cast relies on the filter having set a ClaimsPrincipal whose identity is a
            // ClaimsIdentity.
            ClaimsIdentity identity = (ClaimsIdentity)base.RequestContext.Principal.Identity;
            if (identity != null)
            {
                // This is the claim the filter writes, and its value is the user's InternalId.
                var userId = identity.FindFirst(c => c.Type == ClaimTypes.NameIdentifier)?.Value;
                if (!string.IsNullOrEmpty(userId))
                {
                    _Log.Debug("Checking for revit user: " + userId);
                    // Re-loaded so the query can use the user's Id rather than the InternalId held
                    // in the claim.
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
                                // Only a ResourceName of "DalrafenDatabase", in any letter case,
                                // returns data. Any other key gives an empty feed.
                                _Log.Debug("Retrieved ExternalAccessKey");

                                //Note there is only really one available option at this point in time - requesting data from Dalrafen
                                if (externalAccessKey.ResourceName.Equals("DalrafenDatabase", StringComparison.OrdinalIgnoreCase))
                                    return _taskDataRepository.GetAllTasksForReporting(dalrafenUser.Id);
                                else
                                {
                                    _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                                    return new List<TaskOdata>().AsQueryable();
                                }
                            }
                            else
                            {
                                _Log.Info("A valid access accessKey was not provided");
                                return new List<TaskOdata>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("An accessKey was not provided");
                            return new List<TaskOdata>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("Authenticated user not located");
                        return new List<TaskOdata>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("Authenticated user ID not located");
                    return new List<TaskOdata>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("Authenticated attribute not located");
                return new List<TaskOdata>().AsQueryable();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
