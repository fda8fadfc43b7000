/*
 * Answers an administrator's POST for one project by storing three archive options as project
 * settings and inserting a new ProjectArchive server process, whose id it returns. The request is
 * checked first, then the project looked up, then the settings written, then the process queued;
 * any exception becomes a 500.
 */
using System;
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
using CentralServerWebServices.Models.REST;
using log4net;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// Requests the archive of a project: a new ProjectArchive server process for it, its options
    /// kept as the project's "Archive" settings. Administrators only.
    /// </summary>
    [AuthenticationFilter]
    [RoleAuthorizationFilter(Roles = "Administrator")]
    public class ArchiveProjectController : ApiController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// All three archive options are stored under this settings category.
        /// </summary>
        public const string ArchiveSettingsCategory = "Archive";

        [HttpPost]
        [Route("REST/ArchiveProject/{id}")]
        public HttpResponseMessage Archive(string id, ArchiveProjectRequest request)
        {
            var db = DatabaseConnectionStrings.DatabaseConnectionString;
            try
            {
                // A missing body or location ends the call with 400 before any database access, so
                // nothing is stored.
                if (request == null || String.IsNullOrEmpty(request.ArchiveLocation))
                {
                    return Request.CreateErrorResponse(HttpStatusCode.BadRequest, "An ArchiveLocation is required.");
                }
                // An unknown project id gives 404, again before anything is written.
                var project = new ProjectDataRepository(db, DatabaseConnectionStrings.ProjectConnectionString).GetProject(id);
                if (project == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Project " + id + " not found");
                }

                var settings = new ProjectSettingsService(db);
                // The settings are written before the process row, so if the insert fails they
                // stay stored while the caller gets a 500.
                settings.InsertSetting(project.Id, ArchiveSettingsCategory, "ArchiveLocation", request.ArchiveLocation);
                // Both numbers and flags are stored as text through ToString.
                settings.InsertSetting(project.Id, ArchiveSettingsCategory, "ArchiveArtifacts", request.ArchiveArtifacts.ToString());
                settings.InsertSetting(project.Id, ArchiveSettingsCategory, "ArchiveBackupCount", request.ArchiveBackupCount.ToString());

                // Uses the Name claim of the signed-in identity; with no principal, a non-claims
                // identity or no such claim, the requester is recorded as "API".
                string requester = (RequestContext.Principal?.Identity as ClaimsIdentity)?.FindFirst(ClaimTypes.Name)?.Value ?? "API";
                // The process starts as New and records local time, not UTC.
                var process = new ServerProcessDataRepository(db).Insert(new ServerProcess
                {
                    ProjectId = project.Id,
                    CreatedBy = requester,
                    ActionType = ServerProcessActionType.ProjectArchive.ToString(),
                    Status = ServerProcessStatus.New.ToString(),
                    Created = DateTime.Now
                });
                _Log.Info("Archive of project " + project.Name + " requested by " + requester);
                // Answers 201 with the new process id; if Insert returns null, the body is null.
                return Request.CreateResponse(HttpStatusCode.Created, process?.Id);
            }
            catch (Exception ex)
            {
                // The full exception is only logged; the caller sees a fixed message.
                _Log.Error("Error requesting the archive of project " + id, ex);
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, "Error requesting the archive - see logs.");
            }
        }
    }
}
