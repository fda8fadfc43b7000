/*
 * Serves OData GET requests for Phases rows, which live in each project's own database rather than
 * in the central one. Both actions check, in order, for a non-empty access key, a stored key
 * record, a resource name of "ProjectDatabase" and a resolvable project, and each failure logs its
 * cause and yields an empty result. Once past those checks, the project's connection string is
 * built by putting the project's database name into a template, and the table is checked and
 * queried there. Neither action catches exceptions, so database errors reach the Web API pipeline
 * directly.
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
    public class PhasesController : ODataController
    {
        /// <summary>
        /// The logger is named from the declaring type, found by reflection.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// The access key service reads the central database, where the key records are stored.
        /// </summary>
        public PhasesController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Returns every phase in the key's project; EnableQuery applies the OData options to the
        /// list in memory.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<Phase> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen Room");

            // A null or empty key returns an empty set without touching the database.
            if (!String.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // Matched without regard to case; keys for other resources get an empty set.
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var externalKey = new ExternalKey(accessKeyObj);
                        var project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");

                            // Every "[DatabaseName]" in the template is replaced: for a
                            // ProjectDatabase of "ProjA" the result is the same string with
                            // "ProjA" in that place. If the template has no placeholder, it comes
                            // back unchanged.
                            var projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                            // The check runs against the project database, since one project's
                            // database may lack the table while another's has it.
                            if (DatabaseHelper.CheckTableExists(projectConnectionString, "Phases"))
                            {
                                _Log.Debug("Project table Phases exists");
                                SqlDataReaderHelper sqlHelper = new SqlDataReaderHelper();
                                // No parameters are needed here because the connection itself
                                // limits rows to one project.
                                var reader = DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT * FROM Phases", true, null);
                                List<Phase> summaries = sqlHelper.GetList<Phase>(reader);
                                // OData filtering and paging work on this complete list after it
                                // has been loaded.
                                return summaries.AsQueryable();
                            }
                            else
                            {
                                _Log.Error("Project table Phases not available");
                                return (new List<Phase>()).AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return (new List<Phase>()).AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return (new List<Phase>()).AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return (new List<Phase>()).AsQueryable();
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return (new List<Phase>()).AsQueryable();
            }
        }

        /// <summary>
        /// Finds one phase by matching the OData key against the UniqueId column in the key's
        /// project database.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<Phase> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen RevitModel");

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

                            var projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                            // The same per-project check as the collection action; a missing table
                            // gives an empty result.
                            if (DatabaseHelper.CheckTableExists(projectConnectionString, "Phases"))
                            {
                                _Log.Debug("Project table Phases exists");
                                SqlDataReaderHelper sqlHelper = new SqlDataReaderHelper();
                                // The key is bound as a parameter, so it goes into the query as a
                                // value and is never spliced into the SQL text.
                                var reader = DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT * FROM Phases WHERE UniqueId = @UniqueId", true, new Dictionary<string, object>() { { "@UniqueId", key } });
                                List<Phase> phases = sqlHelper.GetList<Phase>(reader);
                                // With EnableQuery, an empty list is answered as not found; a
                                // match is returned as a single entity.
                                return SingleResult.Create(phases.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table Phases not available");
                                return SingleResult.Create((new List<Phase>()).AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return SingleResult.Create((new List<Phase>()).AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return SingleResult.Create((new List<Phase>()).AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create((new List<Phase>()).AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create((new List<Phase>()).AsQueryable());
            }
        }

        /// <summary>
        /// Only forwards to the base class; nothing owned here needs releasing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
