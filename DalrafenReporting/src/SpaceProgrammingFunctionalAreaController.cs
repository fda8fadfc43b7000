/*
 * Serves the functional-area rows of one project over OData, taking the project from an external
 * access key rather than from the request URL. Both Get actions follow the same path: look up the
 * key, require its resource name to be ProjectDatabase, resolve the key's project, then read
 * SpaceProgramFunctionalArea from the main database filtered by that project's id. Rows are loaded
 * into an in-memory list by SqlDataReaderHelper.GetList, so the OData query options that
 * EnableQuery applies run over that list and not in SQL. Each rejected request ends in a log entry
 * and an empty result rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.Http;
using System.Linq;
using Microsoft.AspNet.OData;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using AdministratorConsole.Core.Services;

namespace DalrafenReporting.Controllers
{
    public class SpaceProgrammingFunctionalAreaController : ODataController
    {
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// Web API creates a controller for each request, so every request builds fresh service
        /// objects from the static connection strings.
        /// </summary>
        public SpaceProgrammingFunctionalAreaController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Static, so one logger named after this controller type is shared by all instances.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Retrieves an OData service containing all of the SpaceProgFunctionalArea for a given External AccessKey
        /// </summary>
        /// <param name="accessKey">ExternalAccessKey.AccessKey</param>
        /// <returns>OData Service (JSON) SpaceProgFunctionalArea records for a specific External AccessKey and its related project</returns>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgFunctionalArea> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgramming FuncArea");

            // Only null and "" are turned away here; a key made of spaces still goes to the
            // lookup.
            if (!string.IsNullOrEmpty(accessKey))
            {
                var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                // A null lookup result skips to the "valid access key" log below and an empty
                // list.
                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // The collection Get and the single-item Get below only accept keys scoped
                    // to "ProjectDatabase", so one key serves both actions.
                    if (externalAccessKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        // The project comes from the stored key record through ExternalKey, not
                        // from any request parameter.
                        var externalKey = new ExternalKey(externalAccessKey);

                        var project = externalKey.Project;
                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Retrieve requested information
                            var dbHelper = new SqlDataReaderHelper();
                            // This reads the shared database, not a per-project one, so the
                            // ProjectId filter is what limits rows to the key's project. The id
                            // goes in as a parameter value rather than being spliced into the SQL
                            // text; for a key whose project has id 7, only rows with ProjectId 7
                            // come back.
                            var records = DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, "SELECT [ExternalId],[Name],[IsActive] FROM [SpaceProgramFunctionalArea] WHERE ProjectId =@pid", true,
                                new Dictionary<string, object>()
                                {
                                    { "pid", project.Id }
                                }
                                , false);
                            // GetList turns the fetched rows into objects in memory; $filter,
                            // $orderby or $top from the request are then applied to this list.
                            var obj = dbHelper.GetList<SpaceProgFunctionalArea>(records);

                            return obj.AsQueryable();
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            // An empty list rather than an error, so the caller gets the same
                            // response as for a project with no functional areas.
                            return new List<SpaceProgFunctionalArea>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("The selected resource type is not valid: " + externalAccessKey.ResourceName);
                        return new List<SpaceProgFunctionalArea>().AsQueryable();
                    }
                }

                _Log.Info("A valid access accessKey was not provided for SpaceProgFunctionalArea oData");
                return new List<SpaceProgFunctionalArea>().AsQueryable();
            }

            // Logged at Error, while the other rejections in this action log at Info.
            _Log.Error("An accessKey was not provided for SpaceProgFunctionalArea OData");
            return new List<SpaceProgFunctionalArea>().AsQueryable();
        }

        /// <summary>
        /// Retrieves an OData service containing a specific SpaceProgFunctionalArea for a given SpaceProgFunctionalArea Id and External AccessKey
        /// </summary>
        /// <param name="key">SpaceProgFunctionalArea Id</param>
        /// <param name="accessKey">ExternalAccessKey.AccessKey</param>
        /// <returns>OData Service (JSON) SpaceProgFunctionalArea records for a specific SpaceProgFunctionalArea Id and External AccessKey</returns>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgFunctionalArea> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgFunctionalArea");

            if (!string.IsNullOrEmpty(accessKey))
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
                            if (project != null)
                            {
                                _Log.Debug("Project successfully retrieved");
                                var dbHelper = new SqlDataReaderHelper();
                                // TOP 1 plus the ProjectId filter means the key is matched only
                                // inside the access key's project: asking for ExternalId "A1" with
                                // a key for project 7 finds nothing if "A1" belongs to project 8,
                                // and yields at most one row even if "A1" repeats within project
                                // 7.
                                var records = DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, "SELECT TOP 1 [ExternalId],[Name],[IsActive] FROM [SpaceProgramFunctionalArea] WHERE ProjectId =@pid AND ExternalId=@eid", true,
                                    new Dictionary<string, object>()
                                    {
                                        { "pid", project.Id },
                                        { "eid", key }
                                    }
                                    , false);
                                var obj= dbHelper.GetList<SpaceProgFunctionalArea>(records);

                                // SingleResult wraps the zero- or one-item list for the OData
                                // single-entity response.
                                return SingleResult.Create(obj.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table SpaceProgFunctionalArea not available");
                                return SingleResult.Create(new List<SpaceProgFunctionalArea>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return SingleResult.Create(new List<SpaceProgFunctionalArea>().AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                        return SingleResult.Create(new List<SpaceProgFunctionalArea>().AsQueryable());
                    }
                }

                _Log.Info("A valid access accessKey was not provided");
                return SingleResult.Create(new List<SpaceProgFunctionalArea>().AsQueryable());
            }

            _Log.Info("An accessKey was not provided");
            return SingleResult.Create(new List<SpaceProgFunctionalArea>().AsQueryable());
        }

        /// <summary>
        /// Passes straight to the base controller's disposal; the class adds no cleanup of its own.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
