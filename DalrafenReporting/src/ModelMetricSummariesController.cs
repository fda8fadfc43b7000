/*
 * Serves OData GET requests for ModelMetricSummary rows held in the central database, limited to
 * the project that an external access key resolves to. Both actions pass through the same gates in
 * order: a non-empty key, a key record found by ExternalAccessKeyService, a resource name of
 * "ProjectDatabase", a project resolved through ExternalKey, and an existing table. Only then does
 * a parameterized query run, and SqlDataReaderHelper maps its rows to a list. When any gate fails,
 * the action logs the cause and returns an empty result rather than an error, so the response
 * alone does not say which gate failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Models.DB.Reporting;
using ModelMetricSummary = AdministratorConsole.Core.Models.DB.Reporting.ModelMetricSummary;
using Microsoft.AspNet.OData;
using DalrafenReporting.Filters;
using AdministratorConsole.Core.Models.DB;
using DalrafenReporting.Models;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.DataAccess;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Each instance builds its own services from the static connection strings, so no service
    /// state is shared between requests.
    /// </summary>
    public class ModelMetricSummariesController : ODataController
    {
        /// <summary>
        /// The logger is named from the declaring type, found by reflection, so its entries can be
        /// filtered per controller.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// Only the access key service is used by the actions below; both services take the central
        /// connection string.
        /// </summary>
        public ModelMetricSummariesController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Returns every summary row for the key's project; EnableQuery then applies the OData
        /// query options to that list.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<ModelMetricSummary> Get(string accessKey)
        {
            _Log.Info("Retrieving records from ModelMetricSummary");

            try
            {
                // A null or empty key skips the lookup and returns an empty set.
                if (!String.IsNullOrEmpty(accessKey))
                {
                    ExternalAccessKey accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                    if (accessKeyObj != null)
                    {
                        _Log.Debug("Retrieved ExternalAccessKey");

                        // The comparison ignores case, so "projectdatabase" also passes; any other
                        // resource name gets an empty set.
                        if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                        {
                            var externalKey = new ExternalKey(accessKeyObj);
                            var project = externalKey.Project;

                            if (project != null)
                            {
                                // The table is looked up in the central database, not in a
                                // per-project database.
                                if (DatabaseHelper.CheckTableExists(DatabaseConnectionStrings.DatabaseConnectionString, "ModelMetricSummary"))
                                {
                                    _Log.Info("Centralized table ModelMetricSummary exists");
                                    SqlDataReaderHelper sqlHelper = new SqlDataReaderHelper();
                                    
                                    // The Id column joins ProjectId, cast to text, and ModelPath
                                    // with an underscore: project 42 with ModelPath "A/B.rvt"
                                    // gives "42_A/B.rvt", with all table columns after it.
                                    var reader = DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, "SELECT CAST(ProjectId as nvarchar)+'_'+ModelPath AS [Id],* FROM ModelMetricSummary WHERE ProjectId = @ProjectId", true, new Dictionary<string, object>() { { "@ProjectId", project.Id } });
                                    List<ModelMetricSummary> projects = sqlHelper.GetList<ModelMetricSummary>(reader);
                                    // The rows are already in memory, so OData filtering and
                                    // paging run over the whole project's list, not in SQL.
                                    return projects.AsQueryable();
                                }
                                else
                                {
                                    _Log.Error("Project table ModelMetricSummary not available");
                                    return (new List<ModelMetricSummary>()).AsQueryable();
                                }
                            }
                            else
                            {
                                _Log.Info("The selected project could not be found for the provided access key");
                                return (new List<ModelMetricSummary>()).AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                            return (new List<ModelMetricSummary>()).AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("A valid access accessKey was not provided");
                        return (new List<ModelMetricSummary>()).AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("An accessKey was not provided");
                    return (new List<ModelMetricSummary>()).AsQueryable();
                }
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown with its stack intact; only this action
                // wraps its work in a try block.
                _Log.Error("An error occurred retrieving ModelMetricSummary information", e);
                throw;
            }
        }

        /// <summary>
        /// Finds one summary by matching the OData key against ModelPath within the key's project,
        /// not against the composite Id built in the select.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<ModelMetricSummary> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen ModelMetricSummary");

            if (!String.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var externalKey = new ExternalKey(accessKeyObj);
                        var project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");

                            if (DatabaseHelper.CheckTableExists(DatabaseConnectionStrings.DatabaseConnectionString, "ModelMetricSummary"))
                            {
                                _Log.Debug("Project table Phases exists");
                                SqlDataReaderHelper sqlHelper = new SqlDataReaderHelper();
                               
                                // The project comes from the access key, not from the URL, so a
                                // key cannot reach another project's rows.
                                var reader = DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, "SELECT CAST(ProjectId as nvarchar)+'_'+ModelPath AS [Id],* FROM ModelMetricSummary WHERE ProjectId = @ProjectId AND ModelPath = @ModelPath", true, new Dictionary<string, object>() { { "@ProjectId", project.Id }, { "@ModelPath", key } });
                                List<ModelMetricSummary> summaries = sqlHelper.GetList<ModelMetricSummary>(reader);
                                // SingleResult wraps the list; with EnableQuery, an empty list is
                                // answered as not found.
                                return SingleResult.Create(summaries.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table ModelMetricSummaries not available");
                                return SingleResult.Create((new List<ModelMetricSummary>()).AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found: " + key);
                            return SingleResult.Create((new List<ModelMetricSummary>()).AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return SingleResult.Create((new List<ModelMetricSummary>()).AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create((new List<ModelMetricSummary>()).AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create((new List<ModelMetricSummary>()).AsQueryable());
            }
        }

        /// <summary>
        /// Only forwards to the base class; the controller holds nothing of its own to release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
