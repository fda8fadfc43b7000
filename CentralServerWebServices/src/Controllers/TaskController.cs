/*
 * Starts one task definition now on a POST: it loads the schedule, then its project, then decides
 * as whom to start it. A token carrying an external id must name a known user with access to the
 * project; any other token starts it with user id -1. TaskHelper.CreateTask then creates the
 * tasks, and their ids are returned.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Web.Http;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using CentralServerWebServices.Filters;
using CentralServerWebServices.Helpers;
using log4net;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// Starts a task definition (task schedule) now: its tasks are created for the task
    /// processors. A user token starts it as that user, who must have access to its project; an
    /// application token as the API user.
    /// </summary>
    [AuthenticationFilter]
    public class TaskController : ApiController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [HttpPost]
        [Route("REST/Task/{id:int}")]
        public HttpResponseMessage Start(int id)
        {
            var db = DatabaseConnectionStrings.DatabaseConnectionString;
            var pdb = DatabaseConnectionStrings.ProjectConnectionString;
            try
            {
                // An unknown definition id gives 404 before the project is read.
                var schedule = new TasksDataRepository(db, pdb).GetTaskSchedule(id);
                if (schedule == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Task definition " + id + " not found");
                }
                var projectService = new ProjectService(db, pdb);
                // The project comes from the schedule, not from the request; if it is gone, the
                // 404 message differs from the one above.
                var project = projectService.GetProjectById(schedule.ProjectId);
                if (project == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "The project of task definition " + id + " was not found");
                }

                // Stays -1 when the token carries no external id claim.
                int userId = -1;
                string externalId = (RequestContext.Principal?.Identity as ClaimsIdentity)?.FindFirst(AuthenticationFilterAttribute.ExternalIdClaim)?.Value;
                if (externalId != null)
                {
                    RevitUser user = new RevitUserDataRepository(db).GetUser(externalId);
                    // A claim naming an unknown user is refused with 403, the same as a user
                    // without access.
                    if (user == null || !projectService.CheckProjectAccess(user, project))
                    {
                        return Request.CreateErrorResponse(HttpStatusCode.Forbidden, "You do not have access to the project of this task definition.");
                    }
                    userId = user.Id;
                }

                // CreateTask gets the user id resolved above and "API" among its arguments.
                var tasks = TaskHelper.CreateTask(project, userId, schedule, db, pdb, DatabaseConnectionStrings.ProjectDatabaseServer, null, null, "API", null);
                _Log.Info("Started task definition " + id + " via REST: " + tasks.Count + " task(s)");
                // Answers 201 with the new task ids, e.g. [101, 102] when the definition yields
                // two tasks.
                return Request.CreateResponse(HttpStatusCode.Created, tasks.Select(t => t.Id).ToList());
            }
            catch (Exception ex)
            {
                // Any failure is logged with the definition id and answered with a fixed 500
                // message.
                _Log.Error("Error starting task definition " + id, ex);
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, "Error starting the task definition - see logs.");
            }
        }
    }
}
