/*
 * Serves the building-level rows of one project over OData, with the project chosen by an external
 * access key instead of by the URL. Each Get looks up the key, accepts it only when its resource
 * name is ProjectDatabase (compared without regard to case), resolves the project the key points
 * to, and reads SpaceProgramLevel from the main database filtered by that project's id. GetList
 * loads the rows into memory, and the query options enabled by EnableQuery then run over that
 * list. Every rejected request is logged and answered with an empty result, so a caller cannot
 * tell a bad key from a project that has no levels.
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
    public class SpaceProgrammingLevelsController : ODataController
    {
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// Web API makes a new controller for each request, so these services are rebuilt per
        /// request from the static connection strings.
        /// </summary>
        public SpaceProgrammingLevelsController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// One static logger, named after this controller type, shared by every instance.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Retrieves an OData service containing all of the SpaceProgLevel for a given External AccessKey
        /// </summary>
        /// <param name="accessKey">ExternalAccessKey.AccessKey</param>
        /// <returns>OData Service (JSON) SpaceProgLevel records for a specific External AccessKey and its related project</returns>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgLevel> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgramming Level");

            // Only null and "" fail here; any other string, blanks included, is passed to the
            // lookup.
            if (!string.IsNullOrEmpty(accessKey))
            {
                var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                // When the lookup gives null, control drops to the log and empty list after this
                // block.
                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // Listing and fetching by id need a key whose resource is "ProjectDatabase".
                    if (externalAccessKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        // ExternalKey, built from the stored key record, supplies the project, so
                        // the project never comes from the request itself.
                        var externalKey = new ExternalKey(externalAccessKey);

                        var project = externalKey.Project;
                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Retrieve requested information
                            var dbHelper = new SqlDataReaderHelper();
                            // Reads the shared database, so ProjectId is what keeps other
                            // projects' levels out; the id is sent as a parameter value. With a
                            // key for project 12, the result holds each level stored with
                            // ProjectId 12, carrying its name, ordinal, total area, net square
                            // feet and RevitLevel columns.
                            var records = DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, "SELECT [ExternalId],[Name],[Ordinal],[TotalArea],[NetSquareFeet],[RevitLevel] FROM [SpaceProgramLevel] WHERE ProjectId =@pid", true,
                                new Dictionary<string, object>()
                                {
                                    { "pid", project.Id }
                                }
                                , false);
                            // GetList fills SpaceProgLevel objects from the rows; paging, sorting
                            // and filtering from the query string then act on this list in memory.
                            var obj = dbHelper.GetList<SpaceProgLevel>(records);

                            return obj.AsQueryable();
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            // Empty rather than an error, matching what a project with no levels
                            // returns.
                            return new List<SpaceProgLevel>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("The selected resource type is not valid: " + externalAccessKey.ResourceName);
                        return new List<SpaceProgLevel>().AsQueryable();
                    }
                }

                _Log.Info("A valid access accessKey was not provided for SpaceProgLevel oData");
                return new List<SpaceProgLevel>().AsQueryable();
            }

            // This branch logs at Error; the other rejections in this action log at Info.
            _Log.Error("An accessKey was not provided for SpaceProgLevel OData");
            return new List<SpaceProgLevel>().AsQueryable();
        }

        /// <summary>
        /// Retrieves an OData service containing a specific SpaceProgLevel for a given SpaceProgLevel Id and External AccessKey
        /// </summary>
        /// <param name="key">SpaceProgLevel Id</param>
        /// <param name="accessKey">ExternalAccessKey.AccessKey</param>
        /// <returns>OData Service (JSON) SpaceProgLevel records for a specific SpaceProgLevel Id and External AccessKey</returns>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgLevel> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgLevel");

            if (!string.IsNullOrEmpty(accessKey))
            {
                // Same key checks as the collection Get, so a key that lists levels can also fetch
                // one by id.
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
                                // Retrieve requested information
                                var records = DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, "SELECT [ExternalId],[Name],[Ordinal],[TotalArea],[NetSquareFeet],[RevitLevel] FROM [SpaceProgramLevel] WHERE ProjectId =@pid AND ExternalId=@eid", true,
                                    new Dictionary<string, object>()
                                    {
                                        { "pid", project.Id },
                                        { "eid", key }
                                    }
                                    , false);
                                // The query has no TOP 1, so if an ExternalId appears more than
                                // once within the project, GetList returns every match and all of
                                // them go into the SingleResult. An id from another project
                                // matches nothing because ProjectId is also required.
                                var obj= dbHelper.GetList<SpaceProgLevel>(records);

                                // SingleResult wraps the list as the OData single-entity response.
                                return SingleResult.Create(obj.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table SpaceProgLevel not available");
                                return SingleResult.Create(new List<SpaceProgLevel>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return SingleResult.Create(new List<SpaceProgLevel>().AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                        return SingleResult.Create(new List<SpaceProgLevel>().AsQueryable());
                    }
                }

                _Log.Info("A valid access accessKey was not provided");
                return SingleResult.Create(new List<SpaceProgLevel>().AsQueryable());
            }

            _Log.Info("An accessKey was not provided");
            return SingleResult.Create(new List<SpaceProgLevel>().AsQueryable());
        }

        /// <summary>
        /// Only forwards to the base disposal; nothing else is released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
