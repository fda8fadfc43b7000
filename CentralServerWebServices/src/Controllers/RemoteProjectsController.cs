/*
 * Lets a central server, identified by its service token, read and replace the list of projects
 * this server keeps for it. GET returns the stored projects of the server named in the route; POST
 * maps the posted projects to project details and hands them, with the request's token, to
 * ProjectServices.SyncProjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using CentralServerWebServices.Filters;
using log4net;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// The projects a central server reports to this (main) server, with its service token: GET
    /// lists those stored for it, POST replaces them by ProjectServices.SyncProjects.
    /// </summary>
    [ServiceAuthenticationFilter]
    public class RemoteProjectsController : ApiController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [HttpGet]
        [Route("REST/{server}/RemoteProjects")]
        public HttpResponseMessage Get(string server)
        {
            // The result is projected to an anonymous object, so only the listed fields reach the
            // response.
            var projects = new RemoteProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString).GetAllRemoteProjects(server);
            return Request.CreateResponse(HttpStatusCode.OK, projects.Select(p => new
            {
                p.Id, p.ExternalId, p.Name, p.DateCreated, p.ProjectType, p.CentralServerName, p.Number, p.Office, p.Active, p.UseSecureRequests
            }).ToList());
        }

        [HttpPost]
        [Route("REST/{server}/RemoteProjects")]
        public HttpResponseMessage Post(string server, List<RemoteProject> projects)
        {
            try
            {
                // A missing body is treated as an empty list and is passed to SyncProjects as an
                // empty array.
                var details = (projects ?? new List<RemoteProject>()).Select(p => new ProjectDetails
                {
                    ExternalId = p.ExternalId,
                    Name = p.Name,
                    DateCreated = p.DateCreated,
                    RevitServerVersion = p.ProjectType,
                    CentralServerName = server
                }).ToArray();
                // The token is read from the request again so SyncProjects gets the same one the
                // filter accepted.
                new ProjectServices().SyncProjects(AuthenticationFilterAttribute.GetRequestToken(Request), server, details);
                _Log.Info("Synchronized " + details.Length + " remote projects of " + server);
                return Request.CreateResponse(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                // Any failure in the mapping or the sync is logged and answered with a fixed 500
                // message.
                _Log.Error("Error synchronizing the remote projects of " + server, ex);
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, "Error synchronizing remote projects - see logs.");
            }
        }
    }
}
