/*
 * Serves firm metric guidance summaries over OData, scoped to the project tied to a caller's
 * access key. Both Get overloads look up the key string through ExternalAccessKeyService and wrap
 * the record in ExternalKey to reach its project. They then confirm that the
 * FirmMetricGuidanceSummary table exists in the central database and run a parameterised query
 * filtered by that project's Id. Each failed check logs and returns an empty result rather than an
 * error. EnableQuery then applies any OData query options to the in-memory list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Web.Http;
using System.Linq.Expressions;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using log4net;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using FirmMetricGuidanceSummary = AdministratorConsole.Core.Models.DB.Reporting.FirmMetricGuidanceSummary;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
// ReSharper disable PossibleNullReferenceException
// ReSharper disable UnusedVariable

namespace DalrafenReporting.Controllers
{
    public class FirmMetricGuidanceSummariesController : ODataController
    {
        /// <summary>
        /// Static logger shared by all instances, named after this controller class because
        /// GetCurrentMethod runs inside its type initializer.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// Each controller instance builds its own services from the shared connection strings in
        /// DatabaseConnectionStrings.
        /// </summary>
        public FirmMetricGuidanceSummariesController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Returns every summary row for the key's project. OData options such as $filter or $top
        /// are applied by EnableQuery to the list after all of the project's rows are loaded; they
        /// are not pushed into the SQL.
        /// </summary>
        [DalrafenReporting.Filters.HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        [EnableQuery]
        public IQueryable<FirmMetricGuidanceSummary> Get(string accessKey)
        {
            _Log.Info("Retrieving records from a FirmMetricGuidanceSummary");
            try
            {
                // Null and empty keys both take the else branch, so neither reaches the key
                // lookup.
                if (!String.IsNullOrEmpty(accessKey))
                {
                    var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                    // Any resource name on the stored key is accepted in this overload; only
                    // whether the key leads to a project matters.
                    if (externalAccessKey != null)
                    {
                        var key = new ExternalKey(externalAccessKey);
                        var project = key.Project;
                        if (project != null)
                        {
                            // Summaries live in the central database rather than a per-project
                            // one, so rows are kept apart only by the ProjectId filter below.
                            if (DatabaseHelper.CheckTableExists(DatabaseConnectionStrings.DatabaseConnectionString, "FirmMetricGuidanceSummary"))
                            {
                                _Log.Info("Centralized table FirmMetricGuidanceSummary exists");

                                var helper = new SqlDataReaderHelper();
                                // Metric is selected from the joined guidance row ahead of the
                                // full column list, so each summary carries its metric value.
                                // Summaries with no matching FirmMetricGuidance row drop out of
                                // the inner join. project.Id is passed as a parameter rather than
                                // spliced into the SQL text.
                                var furnitureTypes = helper.GetList<FirmMetricGuidanceSummary>(DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, "SELECT FirmMetricGuidance.Metric,* FROM FirmMetricGuidanceSummary INNER JOIN FirmMetricGuidance ON FirmMetricGuidance.Id = FirmMetricGuidanceSummary.FirmMetricGuidanceId WHERE ProjectId = @ProjectId", true, new Dictionary<string, object> { { "@ProjectId", project.Id } }));

                                return furnitureTypes.AsQueryable();
                            }
                            else
                            {
                                _Log.Error("Project table AdministratorConsole.Core.Models.DB.Reporting.FirmMetricGuidanceSummary not available");
                                return new List<FirmMetricGuidanceSummary>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided accessKey");
                            return new List<FirmMetricGuidanceSummary>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("A valid access accessKey was not provided");
                        return new List<FirmMetricGuidanceSummary>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("An accessKey was not provided");
                    return new List<FirmMetricGuidanceSummary>().AsQueryable();
                }
            }
            catch (Exception ex)
            {
                // Logs with the exception attached, then rethrows with a bare throw so the
                // original stack trace reaches Web API unchanged.
                _Log.Error("An error was encountered wile trying to access FirmMetricGuidanceSummaries", ex);
                throw;
            }
        }

        /// <summary>
        /// Looks up one summary by its Id within the key's project. Unlike the collection Get, the
        /// key must also name the ProjectDatabase resource, compared ignoring case. There is no
        /// try/catch here, so exceptions propagate without being logged by this method.
        /// </summary>
        [DalrafenReporting.Filters.HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        [EnableQuery]
        public SingleResult<FirmMetricGuidanceSummary> Get([FromODataUriAttribute] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen RevitModel");

            if (!String.IsNullOrEmpty(accessKey))
            {
                var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    if (externalAccessKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var externalKey = new ExternalKey(externalAccessKey);
                        var project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            if (DatabaseHelper.CheckTableExists(DatabaseConnectionStrings.DatabaseConnectionString, "FirmMetricGuidanceSummary"))
                            {
                                _Log.Debug("Project table Phases exists");

                                var helper = new SqlDataReaderHelper();
                                // Both conditions must hold, so an Id that belongs to another
                                // project matches nothing and gives the same empty result as an
                                // unknown Id. The key is bound from the URI segment and passed as
                                // the @Id parameter.
                                var furnitureTypes = helper.GetList<FirmMetricGuidanceSummary>(DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, "SELECT * FROM FirmMetricGuidanceSummary WHERE ProjectId = @ProjectId AND Id = @Id", true, new Dictionary<string, object> { { "@ProjectId", project.Id }, { "@Id", key } }));

                                // SingleResult over an empty sequence lets OData answer with not
                                // found.
                                return SingleResult.Create(furnitureTypes.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table Phases not available");
                                return SingleResult.Create(new List<FirmMetricGuidanceSummary>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found: " + key);
                            return SingleResult.Create(new List<FirmMetricGuidanceSummary>().AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                        return SingleResult.Create(new List<FirmMetricGuidanceSummary>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create(new List<FirmMetricGuidanceSummary>().AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create(new List<FirmMetricGuidanceSummary>().AsQueryable());
            }
        }

        /// <summary>
        /// Adds no cleanup of its own; only the base controller is disposed, and the service fields
        /// are left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
