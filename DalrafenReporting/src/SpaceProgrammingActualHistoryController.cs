/*
 * Exposes a project's space programming actual-area history as an OData entity set. The collection
 * action validates the access key, requires resource ProjectDatabase, resolves the project and its
 * database, confirms space programming has been set up, then returns a fixed column list from the
 * history table. The single-entity action checks the key against a different resource name,
 * ProjectTable, and on every path returns an empty result without touching the database. Most
 * failures produce empty results; only the missing set-up throws.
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
    /// Per-instance services are built in the constructor; the static logger is shared across
    /// instances.
    /// </summary>
    public class SpaceProgrammingActualHistoryController : ODataController
    {
        /// <summary>
        /// Reflection supplies the declaring type, so log entries carry this controller's full
        /// name.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        public SpaceProgrammingActualHistoryController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgActualHistory");
            //check if accessKey is empty
            if (!String.IsNullOrEmpty(accessKey))
            {
                // Resolves the raw key to its stored record; null means no such key.
                ExternalAccessKey apiKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (apiKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // Case-insensitive match on ProjectDatabase for the collection action; other
                    // resources get an empty set.
                    if (apiKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        // Takes the project from a wrapper built around the key record; a null
                        // project yields an empty set.
                        ExternalKey externalKey = new ExternalKey(apiKey);
                        Project project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");

                            SqlDataReaderHelper SqlDataReaderHelper = new SqlDataReaderHelper();
                            // Names nine columns explicitly instead of SELECT *, so only these
                            // fields are read and mapped onto each history record.
                            string sqlQueryText = "SELECT Id,DateRecorded,CADIdentifier,ReqId,RoomType,Department,Level,FunctionalArea,ActualArea FROM SpaceProgramActualSpaceHistory";

                            // Replaces the [DatabaseName] marker with the project's database name,
                            // e.g. "Database=[DatabaseName]" and "P7" give "Database=P7".
                            var projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);

                            //Check if space programming has been initialized for the project
                            if (!DatabaseHelper.CheckTableExists(projectConnectionString, "SpaceProgramRequirement"))
                            {
                                // SpaceProgramRequirement stands in as the marker of an
                                // initialised space program; the history table read below is not
                                // checked on its own. Unlike every other failure here, this
                                // throws, so the request ends in an error naming the project
                                // instead of an empty set.
                                throw new ApplicationException("The Space Programming Tables have not been initialized for project: " + project.Name);
                            }

                            // Uses the three-argument overload with no parameters; every history
                            // row is loaded before OData options such as $filter apply in memory.
                            List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory> totalList = SqlDataReaderHelper.GetList<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>(DatabaseHelper.ExecuteGetQuery(projectConnectionString, sqlQueryText, true));

                            return totalList.AsQueryable();
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided accessKey");
                            return (new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>()).AsQueryable();
                        }

                    }
                    else
                    {
                        _Log.Info("The selected resource type is not valid: " + apiKey.ResourceName);
                        return (new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>()).AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided for SpaceProgActualHistory oData");
                    return (new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>()).AsQueryable();
                }
            }
            else
            {
                // A missing key is logged at Error in this action, while an unknown key above is
                // only logged at Info.
                _Log.Error("An accessKey was not provided for SpaceProgActualHistory OData");
                return (new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>()).AsQueryable();
            }
        }

        /// <summary>
        /// Single-entity route for a URL key; it validates the access key and project but never
        /// reads history rows.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgActualHistory");
            //check if accessKey is empty
            if (!String.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey apiKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (apiKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // This action accepts only keys whose resource is ProjectTable (ignoring
                    // case), so a ProjectDatabase key valid for the collection action lands in the
                    // invalid-type branch here.
                    if (apiKey.ResourceName.Equals("ProjectTable", StringComparison.OrdinalIgnoreCase))
                    {
                        ExternalKey externalKey = new ExternalKey(apiKey);
                        Project project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");

                            _Log.Debug("Project successfully retrieved");

                            // Even with a valid key and project no query runs; the empty
                            // SingleResult is the only answer this action gives.
                            _Log.Info("Space Program Actual History are not available as a single Get.");
                            return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>().AsQueryable());
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided accessKey");
                            return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>().AsQueryable());
                        }

                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + apiKey.ResourceName);
                        return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>().AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create(new List<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>().AsQueryable());
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
