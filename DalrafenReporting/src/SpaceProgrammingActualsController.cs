/*
 * Serves space-programming actual spaces over OData, read from each project's own database. A
 * request's access key is looked up through ExternalAccessKeyService. The key must be for the
 * ProjectDatabase resource and must resolve to a project. The project's database name is then put
 * into the project connection string template, and a SQL query is run and mapped to
 * SpaceProgActual objects. One action returns every space in that database, the other returns one
 * space picked by ExternalId. Failed key, resource or project checks give an empty result rather
 * than an error.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Models.Exceptions;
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
    public class SpaceProgrammingActualsController : ODataController
    {
        /// <summary>
        /// One logger is shared by all instances of this controller. It is named after the
        /// declaring type found by reflection, so its log lines carry this controller's name.
        /// </summary>
        private readonly static log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        /// <summary>
        /// Turns the access key a caller passes into its stored record; both Get actions start with
        /// this lookup.
        /// </summary>
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// Web API creates a controller for each request, so each request builds its own services
        /// over the connection strings held in DatabaseConnectionStrings.
        /// </summary>
        public SpaceProgrammingActualsController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// EnableQuery applies OData query options such as $filter or $top to the returned
        /// queryable after this method returns. Because the rows are already in a list by then,
        /// that filtering runs in memory over the full result.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgActual> Get(string accessKey)
        {
            _Log.Info($"Retrieving record from a Dalrafen SpaceProgramming RoomType");

            // A null or empty key skips the lookup and yields an empty collection, logged at error
            // level.
            if (!string.IsNullOrEmpty(accessKey))
            {
                // A null result means no stored key matched, which the outer else branch answers
                // with an empty collection.
                ExternalAccessKey dbAccesskey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (dbAccesskey != null)
                {
                    _Log.Debug($"Retrieved ExternalAccessKey");

                    // The collection and the single-record Get accept only keys whose resource
                    // name is "ProjectDatabase", compared without regard to case.
                    if (dbAccesskey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        //build an ExternalKey Model with the original access key and the external access key
                        ExternalKey externalKey = new ExternalKey(dbAccesskey);

                        //get teh project from the externalkey model
                        Project project = externalKey.Project;

                        // A null project means the key did not resolve to a project; the caller
                        // then gets an empty set, not an error.
                        if (project != null)
                        {
                            _Log.Debug($"Project successfully retrieved");

                            // Turns the rows of the query result into SpaceProgActual objects;
                            // aliases in the SQL such as ModelName and ModelRefId name the columns
                            // it receives.
                            var helper = new SqlDataReaderHelper();

                            // The tables are named without a database, so the query runs
                            // against the project database the connection string below names.
                            // The left joins keep spaces that have no model or requirement.
                            string query = $@"SELECT Actual.ExternalId,Actual.CADIdentifier,Actual.CADType,Actual.ActualArea, Actual.RequirementId, Actual.UniqueId, Actual.CreatedBy, Actual.CreatedDate, Actual.ModifiedBy, Actual.ModifiedDate, Actual.ModelRefId as ModelRefId, RM.Name as ModelName   FROM [SpaceProgramActualSpace] ACTUAL   LEFT JOIN RevitModels RM ON RM.Id = Actual.ModelRefId   LEFT JOIN SpaceProgramRequirement REQ ON REQ.ReqId = ACTUAL.RequirementId";
                            // For example, with ProjectDatabase set to Proj42, every
                            // "[DatabaseName]" token in the template becomes Proj42, so the
                            // connection opens that project's database.
                            string connstr = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);

                            // SpaceProgramRequirement is tested as a marker for the
                            // space-programming tables. Unlike every other failure path in this
                            // action, this one throws, so the caller sees an error instead of an
                            // empty set.
                            if (!DatabaseHelper.CheckTableExists(connstr, "SpaceProgramRequirement"))
                            {
                                throw new ApplicationException("The Space Programming Tables have not been initialized for project: " + project.Name);
                            }

                            // There is no WHERE clause, so every space in the project database is
                            // read into a list before any OData option is applied.
                            var dbResult = helper.GetList<SpaceProgActual>(DatabaseHelper.ExecuteGetQuery(connstr, query));
                            return dbResult.AsQueryable<SpaceProgActual>();
                        }
                        else
                        {
                            _Log.Info($"The selected project could not be found: " + accessKey);
                            return (new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>();
                        }
                    }
                    else
                    {
                        _Log.Info($"The selected resource type is not valid: " + dbAccesskey.ResourceName);
                        return (new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>();
                    }
                }
                else
                {
                    _Log.Info($"A valid access accessKey was not provided for SpaceProgActual oData");
                    return (new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>();
                }
            }
            else
            {
                _Log.Error("An accessKey was not provided for SpaceProgActual OData");
                return (new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>();
            }

        }

        /// <summary>
        /// The key is bound from the OData URI. accessKey, a simple string, binds from the query
        /// string, as in the collection action.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgActual> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info($"Retrieving record from a Dalrafen SpaceProgActual");
            // Runs the same key, resource and project checks as the collection action, but each
            // failure is wrapped in an empty SingleResult.
            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey dbAccesskey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (dbAccesskey != null)
                {
                    _Log.Debug($"Retrieved ExternalAccessKey");
                    if (dbAccesskey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        ExternalKey externalKey = new ExternalKey(dbAccesskey);
                        Project project = externalKey.Project;
                        if (project != null)
                        {
                            _Log.Debug($"Project successfully retrieved");
                            if (project != null)
                            {
                                _Log.Debug($"Project successfully retrieved");
                                var helper = new SqlDataReaderHelper();
                                // ExternalId goes in as the @eid parameter; the tables are those
                                // of the project database the connection string names.
                                string query = $@"SELECT Actual.ExternalId,Actual.CADIdentifier,Actual.CADType,Actual.ActualArea, Actual.RequirementId, Actual.UniqueId, Actual.CreatedBy, Actual.CreatedDate, Actual.ModifiedBy, Actual.ModifiedDate, Actual.ModelRefId as ModelRefId, RM.Name as ModelName   FROM [SpaceProgramActualSpace] ACTUAL   LEFT JOIN RevitModels RM ON RM.Id = Actual.ModelRefId   LEFT JOIN SpaceProgramRequirement REQ ON REQ.ReqId = ACTUAL.RequirementId WHERE ACTUAL.ExternalId=@eid";
                                // Uses the same "[DatabaseName]" substitution as the collection
                                // action, so the lookup runs in the project's own database.
                                string connstr = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                                // The key goes in as the value of the eid parameter, not into the
                                // SQL text, and the rows come back as a list.
                                var dbResult = helper.GetList<SpaceProgActual>(DatabaseHelper.ExecuteGetQuery(connstr, query, true, new Dictionary<string, object>() { { "eid", key } }));

                                // An empty list leaves the SingleResult empty, which the OData
                                // layer answers with Not Found.
                                return SingleResult.Create(dbResult.AsQueryable());


                            }
                            else
                            {
                                _Log.Error("Project table SpaceProgActual not available");
                                return SingleResult.Create((new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>());
                            }
                        }
                        else
                        {
                            _Log.Info($"The selected project could not be found: " + accessKey);
                            return SingleResult.Create((new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>());
                        }
                    }
                    else
                    {
                        _Log.Info($"The selected report type is not valid: " + dbAccesskey.ResourceName);
                        return SingleResult.Create((new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>());
                    }
                }
                else
                {
                    _Log.Info($"A valid access accessKey was not provided");
                    return SingleResult.Create((new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create((new List<SpaceProgActual>()).AsQueryable<SpaceProgActual>());
            }
        }


        /// <summary>
        /// Passes disposal straight to the ODataController base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
