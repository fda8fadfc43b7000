/*
 * Serves a project's space-programming scenarios, spaces and rooms as read-only OData entity sets,
 * each reached with an access key passed as the accessKey parameter. Every action follows one
 * path: an empty key is refused, the key is looked up through ExternalAccessKeyService, its
 * resource must be ProjectDatabase, its Project is resolved, and that project's database name is
 * put into ProjectConnectionString. The table is then read with DatabaseHelper.ExecuteGetQuery and
 * its rows are mapped by SqlDataReaderHelper.GetList. The Spaces and Rooms actions first confirm
 * the table exists, and a failed step is logged and answered with an empty result. The scenario
 * single-record action instead throws when its marker table is missing, and walls and wall types
 * come from the generic BaseController.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using Microsoft.AspNet.OData;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using static AdministratorConsole.Core.Globals.DatabaseConnectionStrings;

namespace DalrafenReporting.Controllers
{

    /// <summary>
    /// Publishes rows of a project's SpaceProgramScenario table. The collection action reads the
    /// table without an existence check, while the single-record action checks for a marker table
    /// first and throws if it is absent.
    /// </summary>
    public class SpaceProgrammingScenariosController : ODataController
    {
        /// <summary>
        /// Runs in a static initializer, where GetCurrentMethod is the type's static constructor,
        /// so DeclaringType gives this controller and log lines are named after it. Each controller
        /// below sets up its own logger the same way.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ProjectService _projectService;
        /// <summary>
        /// Resolves the incoming accessKey string into a stored key record. Every action depends on
        /// it before any project data is read.
        /// </summary>
        private ExternalAccessKeyService _externalAccessKeyService;

        public SpaceProgrammingScenariosController()
        {

            _projectService = new ProjectService(DatabaseConnectionString, ProjectConnectionString);
            // Built on the central DatabaseConnectionString, so access keys are looked up in the
            // shared database, while entity rows are later read from the per-project database.
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionString);

        }
        /// <summary>
        /// EnableQuery applies OData options such as $filter, $orderby, $top and $select to the
        /// IQueryable returned here, after the action has produced it.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgScenario> Get(string accessKey)
        {
            // Info entry on every call, logged before the key is checked.
            _Log.Info("Retrieving record from a Dalrafen SpaceProgramming Scenario");

            // A null or empty key is refused before any database call is made. This branch logs at
            // Error level, while the other refusals in this action log at Info.
            if (!string.IsNullOrEmpty(accessKey))
            {
                // A null result means no stored key matched the supplied string. That case is
                // answered with an empty set, not an error.
                var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // The comparison ignores case, so "projectdatabase" also passes. Any other
                    // resource name gets an empty set, and that name is logged.
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var extKey = new ExternalKey(accessKeyObj);
                        // The as-cast yields null when the key's Project is missing or is not a
                        // Project instance. Either way the request takes the not-found branch
                        // below.
                        Project p = extKey.Project as Project;

                        if (p != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            var _sqlService = new SqlDataReaderHelper();
                            // Fills the [DatabaseName] placeholder with the project's own
                            // database. For example, "Initial Catalog=[DatabaseName]" with
                            // ProjectDatabase "Proj42" becomes "Initial Catalog=Proj42".
                            var conString = ProjectConnectionString.Replace("[DatabaseName]", p.ProjectDatabase);
                            // Reads every scenario row with a fixed column list. Any field of
                            // SpaceProgScenario outside these six columns is not filled from this
                            // query.
                            var r = _sqlService.GetList<SpaceProgScenario>(DatabaseHelper.ExecuteGetQuery(conString, "SELECT [ExternalId],[Name],[IsActive],[CreatedBy],[CreatedDate],[Description] FROM [SpaceProgramScenario]"));
                            // The rows are already loaded into a list, so any $filter or $top from
                            // the client runs in memory over the whole table, not in SQL.
                            return r.AsQueryable();
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            // Answers a key whose project cannot be resolved with an empty set, so
                            // the response has no entities and no error status.
                            return new List<SpaceProgScenario>().AsQueryable();
                        }

                    }
                    else
                    {
                        _Log.Info("The selected resource type is not valid: " + accessKeyObj.ResourceName);
                        return new List<SpaceProgScenario>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided for SpaceProgScenario oData");
                    return new List<SpaceProgScenario>().AsQueryable();
                }
            }
            else
            {
                _Log.Error("An accessKey was not provided for SpaceProgScenario OData");
                return new List<SpaceProgScenario>().AsQueryable();

            }

        }

        /// <summary>
        /// Single-record action for a URL such as SpaceProgScenarios('abc'). FromODataUri binds the
        /// key segment to key, which is matched against ExternalId.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgScenario> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen SpaceProgScenario");

            if (!string.IsNullOrEmpty(accessKey))
            {
                var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // The single-record action, like the collection action, accepts only keys
                    // whose resource is "ProjectDatabase" (case-insensitive).
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var extKey = new ExternalKey(accessKeyObj);
                        Project p = extKey.Project as Project;
                        if (p != null)
                        {
                            _Log.Debug("Project successfully retrieved");

                            if (p != null)
                            {
                                _Log.Debug("Project successfully retrieved");
                                var _sqlService = new SqlDataReaderHelper();
                                // Builds the same per-project connection string as the collection
                                // action, by filling the [DatabaseName] placeholder.
                                var conString = ProjectConnectionString.Replace("[DatabaseName]", p.ProjectDatabase);

                                // Uses the SpaceProgramRequirement table as a sign that the
                                // space-programming tables were set up for this project. The
                                // scenario table itself is not checked.
                                if (!DatabaseHelper.CheckTableExists(conString, "SpaceProgramRequirement"))
                                {
                                    // This is the only failure in the file that raises an
                                    // exception rather than returning an empty result. The project
                                    // name goes into the message so the caller can tell which
                                    // project lacks the tables.
                                    throw new ApplicationException("The Space Programming Tables have not been initialized for project: " + p.Name);
                                }

                                // The key travels as a query parameter, not as text joined into
                                // the SQL. TOP 1 limits the result to a single row even if several
                                // rows share the same ExternalId.
                                var r = _sqlService.GetList<SpaceProgScenario>(DatabaseHelper.ExecuteGetQuery(conString, "SELECT TOP 1 [ExternalId],[Name],[IsActive],[CreatedBy],[CreatedDate],[Description] FROM [SpaceProgramScenario] WHERE ExternalId=@eid", true, new Dictionary<string, object>
                                {
                                    {"eid", key}
                                }));

                                // SingleResult wraps a queryable of zero or one rows. When no
                                // ExternalId matches, the queryable is empty and no entity is
                                // returned.
                                return SingleResult.Create(r.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table SpaceProgScenario not available");
                                return SingleResult.Create(new List<SpaceProgScenario>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return SingleResult.Create(new List<SpaceProgScenario>().AsQueryable());
                        }

                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return SingleResult.Create(new List<SpaceProgScenario>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create(new List<SpaceProgScenario>().AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create(new List<SpaceProgScenario>().AsQueryable());

            }

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
    /// <summary>
    /// Used to publish the Spaces Table
    /// </summary>
    public class SpacesController : ODataController
    {
        /// <summary>
        /// Same per-class logger set-up as the scenario controller, named here after
        /// SpacesController. This controller publishes the project's Spaces table.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        public SpacesController()
        {

            _projectService = new ProjectService(DatabaseConnectionString, ProjectConnectionString);
            // Key lookups use the central database; the Spaces rows themselves are read from the
            // project's database.
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionString);

        }

        // OData URL - Go to all
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<Space> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen Space");

            // Empty or null keys are refused before any lookup, here with an Info entry.
            if (!string.IsNullOrEmpty(accessKey))
            {
                var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // Keys for any resource other than ProjectDatabase are refused. The offending
                    // name is logged so a wrongly issued key can be traced.
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var extKey = new ExternalKey(accessKeyObj);
                        Project p = extKey.Project as Project;

                        if (p != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Substitutes the project's database name into the [DatabaseName]
                            // placeholder of the shared connection template.
                            var conString = ProjectConnectionString.Replace("[DatabaseName]", p.ProjectDatabase);
                            // Projects whose database has no Spaces table get an Error log and an
                            // empty set. This keeps the query below from running against a table
                            // that is not there.
                            if (DatabaseHelper.CheckTableExists(conString, "Spaces"))
                            {
                                _Log.Debug("Project table Spaces exists");
                                var _sqlService = new SqlDataReaderHelper();
                                // SELECT * passes whatever columns the Spaces table has to
                                // GetList<Space>. The shape of the result therefore follows the
                                // table, not a fixed column list.
                                var r = _sqlService.GetList<Space>(DatabaseHelper.ExecuteGetQuery(conString, "SELECT * FROM Spaces"));
                                // The full table is loaded first, and OData query options are then
                                // applied in memory by EnableQuery.
                                return r.AsQueryable();
                            }
                            else
                            {
                                _Log.Error("Project table Spaces not available");
                                return new List<Space>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return new List<Space>().AsQueryable();
                        }

                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return new List<Space>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return new List<Space>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return new List<Space>().AsQueryable();

            }

        }

        // OData URL - Go to one by
        // https://projectname.example/odata/Spaces(20)?accessKey=XXXXXXX-XXXXXXX-XXXXXXX-XXXXXXX
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<Space> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen Space");

            if (!string.IsNullOrEmpty(accessKey))
            {
                var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // As with scenarios, only "ProjectDatabase" keys reach the single-record
                    // query, as for the collection action.
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var extKey = new ExternalKey(accessKeyObj);
                        Project p = extKey.Project as Project;
                        if (p != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            var conString = ProjectConnectionString.Replace("[DatabaseName]", p.ProjectDatabase);
                            // The table check runs again per request because each key can point at
                            // a different project database.
                            if (DatabaseHelper.CheckTableExists(conString, "Spaces"))
                            {
                                _Log.Debug("Project table Spaces exists");
                                var _sqlService = new SqlDataReaderHelper();


                                // UniqueId is bound as the @UniqueId parameter with the string key
                                // from the URL. No TOP clause is used, so every row with that
                                // UniqueId ends up in the queryable.
                                var r = _sqlService.GetList<Space>(DatabaseHelper.ExecuteGetQuery(conString, "SELECT * FROM Spaces WHERE UniqueId = @UniqueId", true,
                                    new Dictionary<string, object>()
                                    {
                                      { "@UniqueId", key}
                                    }));
                                // An empty match gives an empty SingleResult rather than an error.
                                return SingleResult.Create(r.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table Spaces not available");
                                return SingleResult.Create(new List<Space>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return SingleResult.Create(new List<Space>().AsQueryable());
                        }

                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return SingleResult.Create(new List<Space>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create(new List<Space>().AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create(new List<Space>().AsQueryable());
            }

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Used to publish the Rooms
    /// </summary>
    public class RoomsController : ODataController
    {
        /// <summary>
        /// Per-class logger for RoomsController, which publishes the project's Rooms table through
        /// the same key and project checks as the other controllers.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        public RoomsController()
        {

            _projectService = new ProjectService(DatabaseConnectionString, ProjectConnectionString);
            // Access keys are checked against the central database, as in the other controllers.
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionString);

        }

        // OData URL - Go to all
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<Room> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen Room");

            if (!string.IsNullOrEmpty(accessKey))
            {
                var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // Only ProjectDatabase keys, compared without regard to case, reach the room
                    // query. Other resource names get an empty set.
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var extKey = new ExternalKey(accessKeyObj);
                        Project p = extKey.Project as Project;

                        if (p != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // The connection string points at the database named by the key's
                            // project, so rooms from different projects never share a connection.
                            var conString = ProjectConnectionString.Replace("[DatabaseName]", p.ProjectDatabase);
                            // A missing Rooms table yields an Error log and an empty set instead
                            // of a database failure.
                            if (DatabaseHelper.CheckTableExists(conString, "Rooms"))
                            {
                                _Log.Debug("Project table Rooms exists");
                                var _sqlService = new SqlDataReaderHelper();
                                // Returns all columns plus the Level column a second time under
                                // the alias LevelId. Each row therefore carries the level value
                                // under both names.
                                var r = _sqlService.GetList<Room>(DatabaseHelper.ExecuteGetQuery(conString, "SELECT *, Rooms.[Level] as LevelId  FROM Rooms"));
                                // OData options are applied in memory to the fully loaded room
                                // list.
                                return r.AsQueryable();
                            }
                            else
                            {
                                _Log.Error("Project table Rooms not available");
                                return new List<Room>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return new List<Room>().AsQueryable();
                        }

                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return new List<Room>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return new List<Room>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return new List<Room>().AsQueryable();

            }

        }

        // OData URL - Go to one by
        // https://projectname.example/odata/Rooms(20)?accessKey=XXXXXXX-XXXXXXX-XXXXXXX-XXXXXXX
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<Room> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen RevitModel");

            if (!string.IsNullOrEmpty(accessKey))
            {
                var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (accessKeyObj != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // Only "ProjectDatabase" keys are accepted for a single room, matching the
                    // other actions.
                    if (accessKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var extKey = new ExternalKey(accessKeyObj);
                        Project p = extKey.Project as Project;
                        if (p != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Builds the project connection string exactly as the collection
                            // action does.
                            var conString = ProjectConnectionString.Replace("[DatabaseName]", p.ProjectDatabase);
                            if (DatabaseHelper.CheckTableExists(conString, "Rooms"))
                            {
                                _Log.Debug("Project table Rooms exists");
                                var _sqlService = new SqlDataReaderHelper();


                                // Looks a room up by its UniqueId, bound from the URL key as the
                                // @UniqueId parameter.
                                var r = _sqlService.GetList<Room>(DatabaseHelper.ExecuteGetQuery(conString, "SELECT * FROM Rooms WHERE UniqueId = @UniqueId", true,
                                    new Dictionary<string, object>()
                                    {
                                      { "@UniqueId", key}
                                    }));
                                // Wraps whatever rows matched. No match gives an empty
                                // SingleResult.
                                return SingleResult.Create(r.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table Rooms not available");
                                return SingleResult.Create(new List<Room>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided access key");
                            return SingleResult.Create(new List<Room>().AsQueryable());
                        }

                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + accessKeyObj.ResourceName);
                        return SingleResult.Create(new List<Room>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create(new List<Room>().AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create(new List<Room>().AsQueryable());
            }

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Declares no members of its own, so all routing and data access for walls comes from
    /// BaseController&lt;Walls&gt;.
    /// </summary>
    public class WallsController : BaseController<Walls>
    {

    }
    /// <summary>
    /// Likewise empty; wall types are served entirely by BaseController&lt;WallTypes&gt;.
    /// </summary>
    public class WallTypesController : BaseController<WallTypes>
    {
    }
}
