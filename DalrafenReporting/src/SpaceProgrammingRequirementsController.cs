/*
 * Serves space-programming requirement records as an OData feed, gated by an access key passed
 * with the request. Both Get actions look the key up, accept it only when its resource is a
 * project database, resolve the project from it, and then query that project's own database. Each
 * requirement row becomes a SpaceProgRequirement. A second query over the requirement-parameter
 * table then adds name/value pairs to each requirement's DynamicProperties. A failed key or
 * project check returns an empty result rather than an error, while a missing requirement table in
 * the list action throws.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using Microsoft.AspNet.OData;
using System.Linq.Expressions;
using System.Data;
using System.Data.SqlClient;

namespace DalrafenReporting.Controllers
{
    public class SpaceProgrammingRequirementsController : ODataController
    {
        /// <summary>
        /// Both services are built in the constructor from static connection strings, so every
        /// controller instance carries its own pair.
        /// </summary>
        ProjectService _projectService;
        ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// The logger is named after the declaring type, found by reflection on the running method.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The services are created with the shared connection strings directly rather than
        /// injected, so their configuration comes only from DatabaseConnectionStrings.
        /// </summary>
        public SpaceProgrammingRequirementsController()
        {
            _projectService = new ProjectService(
                   DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// EnableQuery lets OData apply query options such as $filter, $orderby or $top to the
        /// returned IQueryable after this method returns; since the list is fully loaded first,
        /// that work happens in memory.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgRequirement> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgramming RoomType");

            // A null or empty key gets an empty set and an error log line, not an exception.
            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey key = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                // A null result means the key string matched no stored access key.
                if (key != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // The comparison ignores case, so "projectdatabase" is accepted as well.
                    if (key.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        // The project is reached through the ExternalKey wrapper; a null Project
                        // means the key names no project that could be loaded.
                        ExternalKey externalKey = new ExternalKey(key);
                        Project project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug($"Project successfully retrieved");
                            SqlDataReaderHelper readerHelper = new SqlDataReaderHelper();

                            // LEFT JOINs keep requirements whose lookup columns are null or point
                            // at no row, in which case those output ids come back null. Lookup ids
                            // are returned as the lookups' ExternalId values under the aliases
                            // RoomTypeId, LevelId and so on. Scenario is joined from the project
                            // database, while the other lookups are named in the fixed database.
                            string query = @"SELECT REQ.[ExternalId],[ReqId],RT.ExternalId as RoomTypeId,[NoRooms],LEV.ExternalId AS LevelId,REQ.[Area],FUNC.ExternalId AS FunctionalAreaId,DEPT.ExternalId as DepartmentId,SCEN.ExternalId AS ScenarioId,REQ.[CreatedBy],REQ.[CreatedDate],REQ.[ModifiedBy],REQ.[ModifiedDate] FROM [SpaceProgramRequirement] REQ LEFT JOIN [SelvaTia].[dbo].SpaceProgramRoomType RT ON REQ.RoomTypeId = RT.Id LEFT JOIN [SelvaTia].[dbo].SpaceProgramLevel LEV ON REQ.LevelId = LEV.Id LEFT JOIN[SelvaTia].[dbo].SpaceProgramFunctionalArea FUNC ON REQ.FunctionalAreaId = FUNC.Id LEFT JOIN[SelvaTia].[dbo].SpaceProgramDepartment DEPT ON REQ.DepartmentId = DEPT.Id LEFT JOIN SpaceProgramScenario SCEN ON REQ.ScenarioId = SCEN.Id";

                            // The project's database name is put in place of the "[DatabaseName]"
                            // token, so every query below runs against that project's own database
                            // while the joined lookup tables are named in [SelvaTia] explicitly.
                            string connStr = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);

                            // Checking for the table first turns an uninitialised project into a
                            // message naming that project instead of a SQL error. The exception is
                            // not caught here and leaves the action.
                            if(!DatabaseHelper.CheckTableExists(connStr, "SpaceProgramRequirement"))
                            {
                                throw new ApplicationException($"The Space Programming Tables have not been initialized for project: {project.Name}");
                            }

                            List<SpaceProgRequirement> requirements = readerHelper.GetList<SpaceProgRequirement>(DatabaseHelper.ExecuteGetQuery(connStr,query,true));

                            //Update to get all the dynamic properties
                            string propQuery = @"SELECT REQ.ExternalId, PARM.[Name],PARM.DataType,REQP.[Value] FROM [SpaceProgramRoomRequirementParameter] REQP INNER JOIN [SelvaTia].[dbo].[SpaceProgramParameter] PARM ON REQP.ParameterId = PARM.Id INNER JOIN SpaceProgramRequirement REQ ON REQP.RoomRequirementId = REQ.ID";

                            // One query fetches parameter values for every requirement at once,
                            // rather than one query per requirement. INNER JOINs drop values whose
                            // parameter or requirement row is missing.
                            DataTable propResults = DatabaseHelper.ExecuteGetQuery(connStr, propQuery, true);
                                                       
                            if(propResults != null && propResults.Rows.Count > 0)
                            {
                                // Indexing by ExternalId lets each parameter row find its
                                // requirement without scanning the list. If two requirements share
                                // an ExternalId, the later one replaces the earlier in the
                                // dictionary, and only that one receives properties.
                                Dictionary<string, SpaceProgRequirement> dict = new Dictionary<string, SpaceProgRequirement>();

                                foreach (SpaceProgRequirement req in requirements)
                                {
                                    dict[req.ExternalId] = req;
                                }

                                foreach (DataRow propRow in propResults.Rows)
                                {
                                    string reqExternalId = propRow["ExternalId"].ToString();

                                    // Parameter rows whose ExternalId matches no loaded
                                    // requirement are skipped.
                                    if(dict.ContainsKey(reqExternalId))
                                    {
                                        SpaceProgRequirement req = dict[reqExternalId];
                                        // The dictionary is created only when a requirement has at
                                        // least one parameter row, so requirements without
                                        // parameters keep a null DynamicProperties.
                                        if(req.DynamicProperties == null)
                                        {
                                            req.DynamicProperties = new Dictionary<string, Object>();
                                        }

                                        // Keys are the parameter names, so a second row with the
                                        // same name for one requirement overwrites the first. The
                                        // value is stored as the raw column object, which is
                                        // DBNull.Value when the column is NULL.
                                        req.DynamicProperties[propRow["Name"].ToString()] = propRow["Value"];
                                    }
                                }

                                // Writes two Info lines per requirement that has properties. For
                                // example, three parameters A, B and C give "REQ: x has 3DPs"
                                // followed by " => A,B,C".
                                foreach(var pair in dict)
                                {
                                    if(pair.Value.DynamicProperties != null)
                                    {
                                        _Log.Info($"REQ: {pair.Key} has {pair.Value.DynamicProperties.Count.ToString()}DPs");
                                        _Log.Info($" => {string.Join(",", pair.Value.DynamicProperties.Keys.ToList())}");
                                    }
                                }
                            }
                            else
                            {
                                _Log.Info("No custom parameters found for SpaceProgramReqs");
                            }
                            

                            //This can be avoided - provides the ability to use query methods like GroupBy etc
                            //Currently this disables the select and expand statements
                            return requirements.AsQueryable();
                        }

                        // From here to the end of the method, each failed check logs its reason
                        // and returns an empty queryable.
                        _Log.Info("The selected project could not be found for the provided access key");

                        return new List<SpaceProgRequirement>().AsQueryable();
                    }

                    _Log.Info($"The selected resource type is not valid: {key.ResourceName}");

                    return new List<SpaceProgRequirement>().AsQueryable();
                }

                _Log.Info("A valid access accessKey was not provided for SpaceProgRequirement oData");

                return new List<SpaceProgRequirement>().AsQueryable();
            }

            _Log.Error("An accessKey was not provided for SpaceProgRequirement OData");
            return new List<SpaceProgRequirement>().AsQueryable();
        }

        /// <summary>
        /// Looks up a single requirement by its ExternalId and wraps the zero-or-one matching rows
        /// in a SingleResult. The access-key checks are the same as in the list action.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgRequirement> Get([FromODataUri] String key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgRequirement");

            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");

                    // The single-item endpoint checks for "ProjectDatabase" like the list
                    // endpoint; any other resource gets an empty result.
                    if (externalAccessKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        ExternalKey externalKey = new ExternalKey(externalAccessKey);
                        Project project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug($"Project successfully retrieved");

                            if (project != null)
                            {
                                _Log.Debug($"Project successfully retrieved");
                                SqlDataReaderHelper readerHelper = new SqlDataReaderHelper();

                                // TOP 1 caps the result at one row even if ExternalId repeats.
                                // With no ORDER BY, the row chosen among duplicates is not fixed.
                                string query = @"SELECT TOP 1 REQ.[ExternalId],[ReqId],RT.ExternalId as RoomTypeId,[NoRooms],LEV.ExternalId AS LevelId,REQ.[Area],FUNC.ExternalId AS FunctionalAreaId,DEPT.ExternalId as DepartmentId,SCEN.ExternalId AS ScenarioId,REQ.[CreatedBy],REQ.[CreatedDate],REQ.[ModifiedBy],REQ.[ModifiedDate] FROM [SpaceProgramRequirement] REQ LEFT JOIN [SelvaTia].[dbo].SpaceProgramRoomType RT ON REQ.RoomTypeId = RT.Id LEFT JOIN [SelvaTia].[dbo].SpaceProgramLevel LEV ON REQ.LevelId = LEV.Id LEFT JOIN[SelvaTia].[dbo].SpaceProgramFunctionalArea FUNC ON REQ.FunctionalAreaId = FUNC.Id LEFT JOIN[SelvaTia].[dbo].SpaceProgramDepartment DEPT ON REQ.DepartmentId = DEPT.Id LEFT JOIN SpaceProgramScenario SCEN ON REQ.ScenarioId = SCEN.Id WHERE REQ.ExternalId=@eid";

                                // Unlike the list action, there is no table-existence check before
                                // this query.
                                string connStr = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);

                                // The requested key is bound as the @eid parameter rather than
                                // placed into the SQL text.
                                List<SpaceProgRequirement> requirements = readerHelper.GetList<SpaceProgRequirement>(DatabaseHelper.ExecuteGetQuery(connStr,query,true,new Dictionary<string, Object>{{"eid",key}}));

                                //Update to get all the dynamic properties
                                if(requirements.Count > 0)
                                {
                                    string propQuery = @"SELECT REQ.ExternalId, PARM.[Name],PARM.DataType,REQP.[Value] FROM [SpaceProgramRoomRequirementParameter] REQP INNER JOIN [SelvaTia].[dbo].[SpaceProgramParameter] PARM ON REQP.ParameterId = PARM.Id INNER JOIN SpaceProgramRequirement REQ ON REQP.RoomRequirementId = REQ.ID WHERE REQ.ExternalId=@eid";

                                    DataTable propResults = DatabaseHelper.ExecuteGetQuery(connStr, propQuery, true, new Dictionary<string, Object> { { "eid", key } });
                                    if (propResults != null && propResults.Rows.Count > 0)
                                    {
                                        // Here DynamicProperties is always a fresh dictionary
                                        // filled only from this requirement's rows, because
                                        // propQuery is already filtered by @eid.
                                        requirements[0].DynamicProperties = new Dictionary<string, Object>();
                                        foreach (DataRow propRow in propResults.Rows)
                                        {
                                            requirements[0].DynamicProperties[propRow["Name"].ToString()] = propRow["Value"];
                                        }
                                    }
                                }                                

                                // An empty list gives a SingleResult with no item.
                                return SingleResult.Create(requirements.AsQueryable());
                            }

                            _Log.Error($"Project table SpaceProgRequirement not available");

                            return SingleResult.Create(new List<SpaceProgRequirement>().AsQueryable());
                        }

                        _Log.Info("The selected project could not be found for the provided access key");

                        return SingleResult.Create(new List<SpaceProgRequirement>().AsQueryable());
                    }

                    // Reached when the key's resource is anything other than a project database.
                    _Log.Info($"The selected report type is not valid: {externalAccessKey.ResourceName }");

                    return SingleResult.Create(new List<SpaceProgRequirement>().AsQueryable());
                }

                _Log.Info("A valid access accessKey was not provided");

                return SingleResult.Create(new List<SpaceProgRequirement>().AsQueryable());
            }

            _Log.Info("An accessKey was not provided");

            return SingleResult.Create(new List<SpaceProgRequirement>().AsQueryable());
        }

        /// <summary>
        /// Only forwards to the base disposal; neither service field is disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
