/*
 * Serves Area rows from a per-project SQL database as an OData entity set, either every row or the
 * row matching a UniqueId. Both Get actions follow the same chain: look up the access key, require
 * its resource name to be ProjectDatabase, resolve the project, build that project's connection
 * string and confirm an Areas table exists before reading. Each failed check is logged and
 * answered with an empty result rather than an exception, so a caller sees the same empty set for
 * a rejected key as for a table with no rows. Rows are loaded fully into memory, and OData query
 * options then run over that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Http;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Diagnostics;

using Microsoft.AspNet.OData;

//Custom Libraries
using DalrafenReporting.Models;
using DalrafenReporting.Filters;


using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.DataAccess;

using log4net;
using AdministratorConsole.Core.Models.DB.Reporting;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Each controller instance builds its own service objects in the constructor, while the logger
    /// below is static and shared by all instances.
    /// </summary>
    public class AreasController : ODataController
    {
        /// <summary>
        /// The declaring type is found by reflection, so log output is tagged with this
        /// controller's full class name.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        public AreasController()
        {
            // The project service receives both the main connection string and the project
            // template; the access key service needs only the main database.
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// EnableQuery lets the OData layer apply options such as $filter, $orderby and $top to the
        /// returned IQueryable after this method returns; since the source is an in-memory list,
        /// they narrow rows already read rather than the SQL.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<AdministratorConsole.Core.Models.DB.Reporting.Area> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen Area");
            //check if accessKey is empty
            if (!String.IsNullOrEmpty(accessKey))
            {
                // Turns the raw key string into its stored record; a null result means no matching
                // key and ends in the empty set below.
                ExternalAccessKey apiKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (apiKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // The match ignores case, so a resource named "projectdatabase" is accepted; a
                    // key for any other resource gets an empty set.
                    if (apiKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        // The project comes from a wrapper built around the key record; a null
                        // project means the key resolves to no project and the request gets an
                        // empty set.
                        ExternalKey externalKey = new ExternalKey(apiKey);
                        Project project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");

                            // Fills the [DatabaseName] placeholder in the shared template with
                            // this project's database name, e.g. a template containing "Initial
                            // Catalog=[DatabaseName]" with ProjectDatabase "ProjA" becomes
                            // "Initial Catalog=ProjA", so each key reads only its own project's
                            // database.
                            var projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);

                            //Check if table exists
                            if (DatabaseHelper.CheckTableExists(projectConnectionString, "Areas"))
                            {
                                _Log.Debug("Project table Areas exists");

                                SqlDataReaderHelper SqlDataReaderHelper = new SqlDataReaderHelper();
                                // Reads every column of every row with no parameters and maps each
                                // row onto an Area through the reader helper; the whole table is
                                // held in the list before any OData filtering or paging.
                                List<AdministratorConsole.Core.Models.DB.Reporting.Area> totalList = SqlDataReaderHelper.GetList<AdministratorConsole.Core.Models.DB.Reporting.Area>(DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT * FROM Areas", true, null));

                                return totalList.AsQueryable();
                            }
                            else
                            {
                                // A missing table is the one failure logged at Error level, yet it
                                // still returns an empty set rather than throwing.
                                _Log.Error("Project table Areas not available");
                                return (new List<AdministratorConsole.Core.Models.DB.Reporting.Area>()).AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided accessKey");
                            return (new List<AdministratorConsole.Core.Models.DB.Reporting.Area>()).AsQueryable();
                        }

                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + apiKey.ResourceName);
                        return (new List<AdministratorConsole.Core.Models.DB.Reporting.Area>()).AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return (new List<AdministratorConsole.Core.Models.DB.Reporting.Area>()).AsQueryable();
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return (new List<AdministratorConsole.Core.Models.DB.Reporting.Area>()).AsQueryable();
            }
        }

        /// <summary>
        /// Single-entity action for a key taken from the URL, e.g. Areas('A1'); it repeats the
        /// collection action's key, resource and project checks before querying.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<AdministratorConsole.Core.Models.DB.Reporting.Area> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen Area");
            //check if accessKey is empty
            if (!String.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey apiKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (apiKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    if (apiKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        ExternalKey externalKey = new ExternalKey(apiKey);
                        Project project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");

                            var projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);

                            //Check if table exists
                            if (DatabaseHelper.CheckTableExists(projectConnectionString, "Areas"))
                            {
                                _Log.Debug("Project table Areas exists");
                                SqlDataReaderHelper SqlDataReaderHelper = new SqlDataReaderHelper();

                                // The key is bound as the @UniqueId parameter instead of being
                                // joined into the SQL text, so quotes or other characters in it
                                // stay part of the value.
                                Dictionary<string, object> parameters = new Dictionary<string, object>()
                                    {
                                        {"@UniqueId", key}
                                    };

                                List<AdministratorConsole.Core.Models.DB.Reporting.Area> totalList = SqlDataReaderHelper.GetList<AdministratorConsole.Core.Models.DB.Reporting.Area>(DatabaseHelper.ExecuteGetQuery(projectConnectionString, "SELECT * FROM Areas WHERE UniqueId = @UniqueId", true, parameters));

                                // Wraps the matched rows, normally one, so the OData layer answers
                                // with a single entity; every failure branch below wraps an empty
                                // list instead.
                                return SingleResult.Create(totalList.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table Areas not available");
                                return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.Area>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided accessKey");
                            return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.Area>().AsQueryable());
                        }

                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + apiKey.ResourceName);
                        return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.Area>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.Area>().AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.Area>().AsQueryable());
            }
        }

        /// <summary>
        /// Only forwards to the base controller; neither service object is disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
