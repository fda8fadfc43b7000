/*
 * Serves the Sheets OData entity set, loading rows from the Sheets table of a project's own
 * database that an external access key points to. Both Get actions follow the same chain: a
 * non-empty access key is looked up, its resource must be "ProjectDatabase", the key resolves to a
 * Project, and that project's database name is substituted into the project connection string
 * template. The table is checked for existence before it is queried. Any broken link in the chain
 * is logged and answered with an empty result instead of an error.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using Microsoft.AspNet.OData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// OData controller whose two Get overloads answer the collection request and the request for
    /// one Sheet by key.
    /// </summary>
    public class SheetsController : ODataController
    {
        #region Class Variables
        /// <summary>
        /// A single static logger is created per controller type and shared by every instance.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;
        #endregion

        #region Class Methods
        /// <summary>
        /// Web API creates a controller for each request, so both services are rebuilt from the
        /// static connection strings every time and hold no state between requests.
        /// </summary>
        public SheetsController() {
            this._projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, 
                DatabaseConnectionStrings.ProjectConnectionString);
            this._externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// EnableQuery applies the client's OData options such as $filter and $top after the method
        /// returns, so they run in memory over every row already loaded.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<Sheet> Get(string accessKey)
        {
            _Log.Info($"Retrieving record from a Dalrafen Sheet");
            // A missing key, unknown key, wrong resource, missing project and missing table all
            // produce an empty set, so a caller can only tell them apart through the log.
            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey externalKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (externalKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // The list and single-record actions accept only "ProjectDatabase" keys,
                    // compared case-insensitively.
                    if(externalKey.ResourceName.Equals("ProjectDatabase", System.StringComparison.OrdinalIgnoreCase))
                        {
                        // Wrapping the stored key resolves the project it belongs to, and a null
                        // Project means that project could not be found.
                        ExternalKey reportKey = new ExternalKey(externalKey);
                        Project proj = reportKey.Project;
                        if (proj != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // The project connection string is a template, so a template
                            // containing "Database=[DatabaseName]" and a ProjectDatabase of "P42"
                            // give "Database=P42".
                            string connectString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", proj.ProjectDatabase);
                            //Check to make sure that the table exists
                            if (DatabaseHelper.CheckTableExists(connectString, "Sheets"))
                            {
                                _Log.Info($"Project table Sheets exists");
                                SqlDataReaderHelper sqlReader = new SqlDataReaderHelper();
                                // The helper maps each row of the unfiltered SELECT onto a Sheet,
                                // and the whole table is read before any OData filtering happens.
                                List<Sheet> output = sqlReader.GetList<Sheet>(DatabaseHelper.ExecuteGetQuery(connectString,
                                   $@"SELECT * FROM Sheets"));

                                return output.AsQueryable();
                            }
                            else
                            {
                                _Log.Error("Project table Sheets not available");
                                return new List<Sheet>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info($"The selected project could not be found");
                            return new List<Sheet>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info($"The selected report type is not valid: {externalKey.ResourceName}");
                        return new List<Sheet>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info($"A valid access accessKey was not provided");
                    return new List<Sheet>().AsQueryable();
                }
            }
            else
            {
                _Log.Info($"An accessKey was not provided");
                return new List<Sheet>().AsQueryable();
            }
        }

        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<Sheet> Get([FromODataUri] string key, string accessKey)
        {
            // Mirrors the collection action step for step, except that the query is narrowed to
            // one UniqueId and the result is wrapped as a SingleResult.
            _Log.Info($"Retrieving record from a Dalrafen Sheet");
            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey externalKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (externalKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    if (externalKey.ResourceName.Equals("ProjectDatabase", System.StringComparison.OrdinalIgnoreCase))
                        {
                        ExternalKey reportKey = new ExternalKey(externalKey);
                        Project proj = reportKey.Project;
                        if (proj != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            string connectString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", proj.ProjectDatabase);
                            //Check to make sure that the table exists
                            if (DatabaseHelper.CheckTableExists(connectString, "Sheets"))
                            {
                                _Log.Debug($"Project table Sheets exists");
                                SqlDataReaderHelper sqlReader = new SqlDataReaderHelper();
                                // The route key is bound as the @UniqueId parameter rather than
                                // spliced into the SQL text.
                                List<Sheet> output = sqlReader.GetList<Sheet>(DatabaseHelper.ExecuteGetQuery(connectString,
                                   $@"SELECT * FROM Sheets WHERE UniqueId = @UniqueId", true, new Dictionary<string, object>() { {"@UniqueId", key } })) ;

                                // SingleResult lets EnableQuery treat the matched rows as one
                                // entity, so options such as $select apply to it.
                                return SingleResult.Create(output.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table Sheets not available");
                                return SingleResult.Create(new List<Sheet>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info($"The selected project could not be found");
                            return SingleResult.Create(new List<Sheet>().AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info($"The selected report type is not valid: {externalKey.ResourceName}");
                        return SingleResult.Create(new List<Sheet>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info($"A valid access accessKey was not provided");
                    return SingleResult.Create(new List<Sheet>().AsQueryable());
                }
            }
            else
            {
                _Log.Info($"An accessKey was not provided");
                return SingleResult.Create(new List<Sheet>().AsQueryable());
            }
        }

        /// <summary>
        /// Disposal only defers to the base controller, and neither service is disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }
}
