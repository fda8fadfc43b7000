/*
 * Serves a project's space-programming requirement history over OData, reading it from that
 * project's own database, not from the shared one. The collection Get checks the access key,
 * requires the ProjectDatabase resource, resolves the key's project, builds that project's
 * connection string and returns every row of SpaceProgramRequirementHistory. The single-item Get
 * passes the key through its checks but always answers with an empty result, so only the
 * collection Get yields records. Most rejections give an empty result, but a project whose
 * SpaceProgramRequirement table is missing makes the collection Get throw.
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
    public class SpaceProgrammingRequirementHistoryController : ODataController
    {
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// A new controller exists per request, so both services are rebuilt each time from the
        /// static connection strings.
        /// </summary>
        public SpaceProgrammingRequirementHistoryController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Static logger named after this type, shared by all instances.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Retrieves an OData service containing all of the SpaceProgReqHistory for a given External AccessKey
        /// </summary>
        /// <param name="accessKey">ExternalAccessKey.AccessKey</param>
        /// <returns>OData Service (JSON) SpaceProgReqHistory records for a specific External AccessKey and its related project</returns>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgReqHistory> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgReqHistory");

            // Rejects only null and ""; anything else, including blanks, is looked up.
            if (!string.IsNullOrEmpty(accessKey))
            {
                var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    if (externalAccessKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var externalKey = new ExternalKey(externalAccessKey);

                        // The project comes from the stored key record through ExternalKey, never
                        // from a request parameter.
                        var project = externalKey.Project;
                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Retrieve requested information
                            var dbHelper = new SqlDataReaderHelper();
                            // No ProjectId filter: the query runs against the project's own
                            // database, so it returns every row in that database's history table.
                            string queryString = "SELECT * FROM SpaceProgramRequirementHistory";
                            // string.Replace swaps each "[DatabaseName]" token in the template for
                            // the project's database name; if the name is Proj42, every occurrence
                            // becomes Proj42, and a template without the token comes back
                            // unchanged.
                            var spaceProgProjectDbStr = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                            // The history query runs only after SpaceProgramRequirement is found
                            // in the project database.
                            if (!DatabaseHelper.CheckTableExists(spaceProgProjectDbStr, "SpaceProgramRequirement"))
                            {
                                // Thrown rather than answered with an empty list, so this case
                                // reaches the caller as a failed request instead of as zero rows.
                                throw new ApplicationException("The Space Programming Tables have not been initialized for project: " + project.Name);
                            }

                            // No parameters are passed because the query has none.
                            var records = DatabaseHelper.ExecuteGetQuery(spaceProgProjectDbStr, queryString, true, null, false);
                            // GetList loads the rows into memory, and the OData options enabled by
                            // EnableQuery then act on this list.
                            var obj = dbHelper.GetList<SpaceProgReqHistory>(records);

                            return obj.AsQueryable();
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return new List<SpaceProgReqHistory>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("The selected resource type is not valid: " + externalAccessKey.ResourceName);
                        return new List<SpaceProgReqHistory>().AsQueryable();
                    }
                }

                _Log.Info("A valid access accessKey was not provided for SpaceProgReqHistory oData");
                return new List<SpaceProgReqHistory>().AsQueryable();
            }

            // Logged at Error; the other rejections here log at Info.
            _Log.Error("An accessKey was not provided for SpaceProgReqHistory OData");
            return new List<SpaceProgReqHistory>().AsQueryable();
        }

        /// <summary>
        /// Retrieves an OData service containing a specific SpaceProgReqHistory for a given SpaceProgReqHistory Id and External AccessKey
        /// </summary>
        /// <param name="key">SpaceProgReqHistory Id</param>
        /// <param name="accessKey">ExternalAccessKey.AccessKey</param>
        /// <returns>OData Service (JSON) SpaceProgReqHistory records for a specific SpaceProgReqHistory Id and External AccessKey</returns>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgReqHistory> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgReqHistory");

            if (!string.IsNullOrEmpty(accessKey))
            {
                var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // This action accepts a resource name of ProjectTable, while the collection
                    // Get accepts ProjectDatabase, so a key that passes one of the two checks
                    // fails the other.
                    if (externalAccessKey.ResourceName.Equals("ProjectTable", StringComparison.OrdinalIgnoreCase))
                    {
                        var externalKey = new ExternalKey(externalAccessKey);

                        var project = externalKey.Project;
                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            if (project != null)
                            {
                                _Log.Debug("Project successfully retrieved");
                                // Even a fully accepted request ends here with no record, so this
                                // action never returns a history entry.
                                _Log.Info("Space Program Requirement History are not available as a single Get.");

                                return SingleResult.Create(new List<SpaceProgReqHistory>().AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table SpaceProgReqHistory not available");
                                return SingleResult.Create(new List<SpaceProgReqHistory>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return SingleResult.Create(new List<SpaceProgReqHistory>().AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                        return SingleResult.Create(new List<SpaceProgReqHistory>().AsQueryable());
                    }
                }

                _Log.Info("A valid access accessKey was not provided");
                return SingleResult.Create(new List<SpaceProgReqHistory>().AsQueryable());
            }

            _Log.Info("An accessKey was not provided");
            return SingleResult.Create(new List<SpaceProgReqHistory>().AsQueryable());
        }

        /// <summary>
        /// Just forwards to the base disposal; the class releases nothing of its own.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
