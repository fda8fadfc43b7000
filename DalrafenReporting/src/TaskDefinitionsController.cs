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
    /// OData feed of task schedules for the signed-in user. The filter on Get always demands
    /// credentials, regardless of the system setting.
    /// </summary>
    public class TaskDefinitionsController : ODataController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ExternalAccessKeyService _externalAccessKeyService;
        private TaskScheduleDataRepository _taskDataRepository;

        /// <summary>
        /// Web API creates a new controller for each request, so these services are built per
        /// request.
        /// </summary>
        public TaskDefinitionsController()
        {
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
            _taskDataRepository = new TaskScheduleDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// The filter runs before this action and sets the principal it reads. Each failed check
        /// below yields an empty feed with status 200 rather than an error; only the filter answers
        /// 401. EnableQuery applies the OData query options to the returned IQueryable.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey", AuthorizationRequiredAlways = true)]
        public IQueryable<TaskScheduleOdata> Get(string accessKey)
        {
            // The cast assumes the filter set a ClaimsPrincipal whose identity is a
            // ClaimsIdentity.
            ClaimsIdentity identity = (ClaimsIdentity)base.RequestContext.Principal.Identity;
            if (identity != null)
            {
                // This claim is written by the filter and holds the user's InternalId.
                var userId = identity.FindFirst(c => c.Type == ClaimTypes.NameIdentifier)?.Value;
                if (!string.IsNullOrEmpty(userId))
                {
                    _Log.Debug("Checking for revit user: " + userId);
                    // The user is looked up again so the query can use the Id rather than the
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
                                // Data is returned only when ResourceName is "DalrafenDatabase", in
                                // any case. Other keys produce an empty feed.
                                _Log.Debug("Retrieved ExternalAccessKey");

                                //Note there is only really one available option at this point in time - requesting data from Dalrafen
                                if (externalAccessKey.ResourceName.Equals("DalrafenDatabase", StringComparison.OrdinalIgnoreCase))
                                    return _taskDataRepository.GetAllTaskSchedulesForReporting(dalrafenUser.Id);
                                else
                                {
                                    _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                                    return new List<TaskScheduleOdata>().AsQueryable();
                                }
                            }
                            else
                            {
                                _Log.Info("A valid access accessKey was not provided");
                                return new List<TaskScheduleOdata>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("An accessKey was not provided");
                            return new List<TaskScheduleOdata>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("Authenticated user not located");
                        return new List<TaskScheduleOdata>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("Authenticated user ID not located");
                    return new List<TaskScheduleOdata>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("Authenticated attribute not located");
                return new List<TaskScheduleOdata>().AsQueryable();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
