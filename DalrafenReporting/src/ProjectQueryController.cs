/*
 * Serves OData report rows for a "ProjectQuery" access key, but only after the caller's claims
 * identity resolves to a known user. Get walks a fixed chain of checks: claims identity, name
 * identifier, user lookup, access key, resource name, the key's projects and its report. Each
 * failed check logs a message and returns an empty queryable instead of an error. The key's
 * projects are narrowed to those the user may access, unless the user is an administrator or
 * project coordinator. The report file under ProjectQueryLocation is then run for those project
 * ids, and each returned row is stamped with the report name and with the project's external id
 * taken from its projectId column.
 */
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Services.Models;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using Microsoft.AspNet.OData;
using std = System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Web.Http;
using System.Data;
using System.IO;
using DalrafenReporting.Properties;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Globals;

namespace DalrafenReporting.Controllers
{
    public class ProjectQueryController : ODataController
    {
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Both services are built in the constructor from the shared connection strings and are
        /// used only by Get.
        /// </summary>
        private ExternalAccessKeyService _externalAccessKeyService;
        private ProjectService _projectService;

        public ProjectQueryController()
        {
            _externalAccessKeyService = new ExternalAccessKeyService( DatabaseConnectionStrings.DatabaseConnectionString);
            _projectService = new ProjectService( DatabaseConnectionStrings.DatabaseConnectionString,  DatabaseConnectionStrings.ProjectConnectionString);
        }

        /// <summary>
        /// EnableQuery applies the request's OData query options to the returned IQueryable, so
        /// filtering and paging run over the in-memory list built here. The key arrives in a
        /// parameter named accessKey, the name given to the authorization attribute.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<ODataReport> Get(string accessKey)
        {
            // This is a direct cast: a null identity reaches the final else branch, but an
            // identity of another type throws InvalidCastException.
            var authenticatedIdentity = (ClaimsIdentity)RequestContext.Principal.Identity;
            if (authenticatedIdentity != null)
            {
                // If the NameIdentifier claim is missing, the ?. yields null, which is handled the
                // same way as an empty id.
                var externalId = authenticatedIdentity.FindFirst(c => c.Type == ClaimTypes.NameIdentifier)?.Value;
                if (!string.IsNullOrEmpty(externalId))
                {
                    _Log.Debug("Checking for revit user: " + externalId);
                    // A null result means no user matched the external id, and the request ends
                    // with an empty result.
                    var revitUser = UserAtheticationHelper.GetRevitUser(false, externalId, DatabaseConnectionStrings.DatabaseConnectionString);
                    if (revitUser != null)
                    {
                        _Log.Info("Retrieving record from a Dalrafen report");
                        if (!string.IsNullOrEmpty(accessKey))
                        {
                            var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                            if (externalAccessKey != null)
                            {
                                _Log.Debug("Retrieved ExternalAccessKey");
                                // Keys issued for other resources, such as ProjectDatabase or
                                // GridReport, are refused here. The comparison ignores case, so
                                // "projectquery" also matches.
                                if (externalAccessKey.ResourceName.Equals("ProjectQuery", std.StringComparison.OrdinalIgnoreCase))
                                {
                                    var externalKey = new ExternalKey(externalAccessKey);

                                    var projects = externalKey.Projects;
                                    if (projects != null)
                                    {
                                        _Log.Debug("Projects successfully retrieved");

                                        // The list starts empty, so a restricted user who can
                                        // reach none of the key's projects ends with Count 0
                                        // below.
                                        IList<AdministratorConsole.Core.Models.DB.Project> accessibleProjects = new List<AdministratorConsole.Core.Models.DB.Project>();
                                        // For users who are neither administrators nor project
                                        // coordinators, each project on the key is kept only if
                                        // CanAccessProject allows its Id. For example, a key with
                                        // projects 3, 7 and 9, where the user may open only 7,
                                        // leaves a list holding just 7.
                                        if (!revitUser.IsAdministrator && !revitUser.IsProjectCoordinator)
                                        {
                                            _Log.Debug("Does not have administrator access, checking project access for " + projects.Count + " projects");
                                            foreach (var project in projects)
                                            {
                                                if (revitUser.CanAccessProject(project.Id))
                                                {
                                                    _Log.Debug("Can access project: " + project.Id);
                                                    accessibleProjects.Add(project);
                                                }
                                                else
                                                {
                                                    _Log.Debug("Cannot access project: " + project.Id);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            _Log.Debug("Has administrator access");
                                            // Privileged users get the key's own list rather than
                                            // a filtered copy, so every project on the key is
                                            // queried.
                                            accessibleProjects = projects;
                                        }

                                        // A key with no report name ends the request with an empty
                                        // result.
                                        if (externalKey.Report != null)
                                        {
                                            // The full project list is loaded once here and
                                            // searched for each row below to turn internal project
                                            // ids into external ids.
                                            var allProjects = _projectService.GetAllProjects(false);
                                            _Log.Debug("Report successfully retrieved");
                                            // An empty accessible list skips the query entirely
                                            // and returns an empty result.
                                            if (accessibleProjects.Count > 0)
                                            {
                                                // The query file path joins the configured folder
                                                // with the report name. For example, folder
                                                // "D:\Queries\" and report "Costs.sql" give
                                                // "D:\Queries\Costs.sql". The query runs against the
                                                // indexing database.
                                                var projectQueryDetails = new ProjectQueryDetails(new ProjectQuery(DatabaseConnectionStrings.DalrafenIndexingConnectionString, Path.Combine(ProjectQueryLocation, externalKey.Report)));
                                                _Log.Debug("Selecting project data from: " + string.Join(",", accessibleProjects.Select(p => p.Id).ToList()));
                                                // Only the ids of accessible projects are passed, so
                                                // rows for the key's other projects are never
                                                // requested.
                                                var reportData = projectQueryDetails.GetReportData(accessibleProjects.Select(p => p.Id).ToList());

                                                if (reportData != null)
                                                {
                                                    var sqlDataReaderHelper = new SqlDataReaderHelper();
                                                    // Each row read from the result becomes one
                                                    // ODataReport item.
                                                    var response = sqlDataReaderHelper.GetList<ODataReport>(reportData);

                                                    _Log.Debug("Retrieved report data for " + externalKey.Report + ", populating required data");
                                                    foreach (var item in response)
                                                    {
                                                        // Every row is stamped with the report name from the
                                                        // key.
                                                        item.Report = externalKey.Report;
                                                        // Rows without a projectId column keep whatever
                                                        // ProjectId the mapping gave them.
                                                        if (item.DynamicProperties.ContainsKey("projectId"))
                                                        {
                                                            try
                                                            {
                                                                // A value of "42" parses to 42; if project 42
                                                                // exists, its ExternalId becomes ProjectId,
                                                                // otherwise ProjectId is set to "Unkown". A
                                                                // non-numeric or null value throws, the error is
                                                                // logged, and ProjectId is left unchanged.
                                                                int projectId = int.Parse(item.DynamicProperties["projectId"].ToString());
                                                                var project = allProjects.FirstOrDefault(p => p.Id == projectId);
                                                                if (project != null)
                                                                    item.ProjectId = project.ExternalId;
                                                                else
                                                                    item.ProjectId = "Unkown";
                                                            }
                                                            catch (std.Exception ex)
                                                            {
                                                                _Log.Error("Error parsing project id: " + item.DynamicProperties["projectId"]?.ToString(), ex);
                                                            }

                                                            // This runs after both success and failure, so the
                                                            // internal projectId column never reaches the
                                                            // caller.
                                                            item.DynamicProperties.Remove("projectId");
                                                        }
                                                    }

                                                    _Log.Debug("Sending back report data");
                                                    // The list is wrapped as an in-memory queryable so
                                                    // EnableQuery can apply the request's options to it.
                                                    return response.AsQueryable();
                                                }

                                                // Reached when GetReportData returns null.
                                                _Log.Info("The selected report data could not be found");
                                                return new List<ODataReport>().AsQueryable();
                                            }
                                            else
                                            {
                                                _Log.Info("The selected report data could not be found");
                                                return new List<ODataReport>().AsQueryable();
                                            }
                                        }
                                        else
                                        {
                                            _Log.Info("The selected report projects are not accessible");
                                            return new List<ODataReport>().AsQueryable();
                                        }
                                    }
                                    else
                                    {
                                        _Log.Info("The selected projects could not be found");
                                        return new List<ODataReport>().AsQueryable();
                                    }
                                }
                                else
                                {
                                    _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                                    return new List<ODataReport>().AsQueryable();
                                }
                            }
                            else
                            {
                                _Log.Info("A valid access accessKey was not provided");
                                return new List<ODataReport>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("An accessKey was not provided");
                            return new List<ODataReport>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("Authenticated user not located");
                        return new List<ODataReport>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("Authenticated user ID not located");
                    return new List<ODataReport>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("Authenticated attribute not located");
                return new List<ODataReport>().AsQueryable();
            }
        }

        /// <summary>
        /// Caches the folder for this controller instance; it stays null until the property is
        /// first read.
        /// </summary>
        private string _projectQueryLocation;
        public string ProjectQueryLocation
        {
            get
            {
                if (_projectQueryLocation == null)
                {
                    // The setting is read from the main database, trailing backslashes are trimmed
                    // and exactly one is appended, so "D:\Queries" and "D:\Queries\\" both become
                    // "D:\Queries\".
                    _projectQueryLocation = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Project Query Location").TrimEnd('\\') + "\\";
                }
                return _projectQueryLocation;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base controller's disposal; the service fields are not disposed
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
