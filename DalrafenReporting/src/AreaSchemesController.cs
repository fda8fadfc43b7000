/*
 * Serves AreaScheme rows from a project's own database over OData, through a list endpoint and a
 * single-item endpoint looked up by UniqueId. Each request first passes the HttpBasicAuthorize
 * filter. The action then looks the access key up again, resolves the project it belongs to,
 * points the project connection string at that project's database and reads the AreaSchemes table.
 * Every failed step is logged and answered with an empty result instead of an error, so the
 * response alone does not tell a bad key apart from an empty table. Unlike BaseController, the
 * table name and key column are written out here, and the key's resource type is checked before
 * any data is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web.Http;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using log4net;
using Microsoft.AspNet.OData;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Read-only reporting API for accessing AreaSchemes inside a Revit model
    /// </summary>
    public class AreaSchemesController : ODataController
    {
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;
        /// <summary>
        /// Logger named after the declaring class and shared by all instances of it.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Web API builds a new controller for each request, so both services are created per
        /// request against the central database; the project service also receives the project
        /// connection string template.
        /// </summary>
        public AreaSchemesController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// EnableQuery applies OData query options such as $filter or $top to the returned
        /// IQueryable; because the rows are already loaded into a List, that filtering happens in
        /// memory after the whole table has been read.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<AreaScheme> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen AreaScheme");

            // A null or empty key skips every lookup and yields an empty set.
            if (!string.IsNullOrEmpty(accessKey))
            {
                var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                // A key string that matches no stored access key comes back null and ends in the
                // empty set logged below.
                if (accessKeyObj != null)
                {
                    // Only keys whose ResourceName equals "ProjectDatabase" ignoring case are
                    // served here, so "projectdatabase" passes; a "ProjectTable" key gets an empty
                    // list here even though the single-item endpoint below accepts it.
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // Determine which report the access key is for
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        // Project may be null here, and that case is answered with an empty set
                        // below.
                        ExternalKey externalAccessKey = new ExternalKey(accessKeyObj);
                        Project project = externalAccessKey.Project;
                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // The project connection string carries a [DatabaseName] placeholder;
                            // for example a template containing "Database=[DatabaseName]" and a
                            // project database "P1" becomes "Database=P1", so each project is read
                            // from its own database.
                            var connectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                            // Checking for the table first lets a project database without an
                            // AreaSchemes table return an empty set instead of failing in the
                            // SELECT.
                            if (DatabaseHelper.CheckTableExists(connectionString, "AreaSchemes"))
                            {
                                _Log.Debug("Project table AreaSchemes exists");
                                SqlDataReaderHelper sqlHelper = new SqlDataReaderHelper();
                                // Every column of every row is read and turned into AreaScheme
                                // objects by SqlDataReaderHelper; any paging or filtering the
                                // client asks for is applied only afterwards by EnableQuery.
                                List<AreaScheme> areaSchemesList = sqlHelper.GetList<AreaScheme>(DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM AreaSchemes", true));
                                return areaSchemesList.AsQueryable();
                            }
                            else
                            {
                                // A missing table is logged at Error level, unlike the other
                                // empty-result cases, which log at Info.
                                _Log.Error("Project table AreaSchemes not available");
                                return new List<AreaScheme>().AsQueryable();
                            }
                        }
                        else
                        {
                            // The raw access key string is written to the log here.
                            _Log.Info("The selected project could not be found: " + accessKey);
                            return new List<AreaScheme>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return new List<AreaScheme>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return new List<AreaScheme>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return new List<AreaScheme>().AsQueryable();
            }
        }

        /// <summary>
        /// The single-item endpoint accepts keys whose ResourceName is "ProjectDatabase" or "ProjectTable",
        /// compared without regard to case.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<AreaScheme> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen AreaScheme");

            if (!string.IsNullOrEmpty(accessKey))
            {
                var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // Determine which report the access key is for
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase) || accessKeyObj.ResourceName.Equals("ProjectTable", StringComparison.OrdinalIgnoreCase))
                    {
                        ExternalKey externalAccessKey = new ExternalKey(accessKeyObj);
                        Project project = externalAccessKey.Project;
                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Same placeholder substitution as in the list endpoint, so the
                            // project is chosen the same way for both routes.
                            var connectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                            if (DatabaseHelper.CheckTableExists(connectionString, "AreaSchemes"))
                            {
                                _Log.Debug("Project table AreaSchemes exists");
                                SqlDataReaderHelper sqlHelper = new SqlDataReaderHelper();
                                // The key travels as the @UniqueId parameter instead of being
                                // spliced into the SQL; if no row matches, the list is empty and
                                // the SingleResult holds nothing.
                                List<AreaScheme> areaSchemesList = sqlHelper.GetList<AreaScheme>(DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM AreaSchemes WHERE UniqueId = @UniqueId",  true, new Dictionary<string, object> { { "@UniqueId", key } }));
                                return SingleResult.Create(areaSchemesList.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table AreaSchemes not available");
                                return SingleResult.Create(new List<AreaScheme>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found: " + accessKey);
                            return SingleResult.Create(new List<AreaScheme>().AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return SingleResult.Create(new List<AreaScheme>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create(new List<AreaScheme>().AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create(new List<AreaScheme>().AsQueryable());
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
