/*
 * Reads project and model lists for a data viewer from the database, building SQL text in which
 * each list of IDs becomes a set of numbered parameters. For project lists, the user's roles
 * decide how far results are narrowed: administrators get active projects, project coordinators
 * only non-secure ones, and other users only projects linked to them. Long ID lists are split into
 * pages of 100, each page runs its own query, and page results are appended in order. Hand-built
 * queries run through DatabaseHelper.ExecuteGetQuery and rows are mapped to Project or
 * DataViewerModel objects. Failures inside the try blocks are logged and give partial or empty
 * lists instead of exceptions.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    ///  Service for data viewer
    /// </summary>
    public class DataViewerService
    {
        /// <summary>
        /// Connection string used for every hand-built query in this class; the project repository
        /// also receives it, together with the separate project connection string.
        /// </summary>
        private readonly string _databaseConnectionString;
        private readonly ILog _logger;
        private readonly IProjectDataRepository _projectDataRepository;
        private readonly IRevitUserDataRepository _revitUserDataRepository;
        /// <summary>
        /// Base select for Projects(). It ends with a space so joins can be appended directly, and
        /// it has no WHERE, so the caller always adds one. DISTINCT keeps one row per project when
        /// an appended join matches several rows.
        /// </summary>
        private const string PROJECTS_SQL = @"SELECT DISTINCT
        p.[Id]
        , p.[ExternalId]
        , p.[Name] 
        FROM [dbo].[Project] p WITH(NOLOCK) ";

        private const string PROJECTS_BY_TAG_IDS_FOR_ADMINISTRATORS_SQL = @"SELECT DISTINCT
p.[Id]
, p.[ExternalId]
, p.[Name] 
FROM [dbo].[Project] p WITH(NOLOCK)
JOIN [dbo].[ProjectTag] pt WITH(NOLOCK) ON p.[Id] = pt.[ProjectId] 
WHERE p.[Active] = 1 AND pt.[TagId] IN ({0})
ORDER BY p.[Name]";
        private const string PROJECTS_FOR_ADMINISTRATORS_SQL = @"SELECT DISTINCT
p.[Id]
, p.[ExternalId]
, p.[Name] 
FROM [dbo].[Project] p WITH(NOLOCK)
WHERE p.[Active] = 1 
ORDER BY p.[Name]";

        /// <summary>
        /// Same as the administrator tag query, but secure projects are also left out.
        /// </summary>
        private const string PROJECTS_BY_TAG_IDS_FOR_PRJ_COORDINATORS_SQL = @"SELECT DISTINCT
p.[Id]
, p.[ExternalId]
, p.[Name] 
FROM [dbo].[Project] p WITH(NOLOCK)
JOIN [dbo].[ProjectTag] pt WITH(NOLOCK) ON p.[Id] = pt.[ProjectId] 
WHERE p.[Active] = 1 AND
p.[IsSecure] = 0 AND
pt.[TagId] IN ({0})
ORDER BY p.[Name]";

        private const string PROJECTS_FOR_PRJ_COORDINATORS_SQL = @"SELECT DISTINCT
p.[Id]
, p.[ExternalId]
, p.[Name] 
FROM [dbo].[Project] p WITH(NOLOCK)
WHERE p.[Active] = 1 AND p.[IsSecure] = 0
ORDER BY p.[Name]";

        private const string PROJECTS_BY_TAG_IDS_FOR_USERS = @"SELECT DISTINCT
p.[Id]
, p.[ExternalId]
, p.[Name] 
FROM [dbo].[Project] p WITH(NOLOCK)
JOIN [dbo].[ProjectRevitUser] pru WITH(NOLOCK) ON p.Id = pru.ProjectId
JOIN [dbo].[ProjectTag] pt WITH(NOLOCK) ON p.[Id] = pt.[ProjectId] 
WHERE p.[Active] = 1 
AND pru.RevitUserId = @userId
AND pt.[TagId] IN ({0})
ORDER BY p.[Name]";

        /// <summary>
        /// ModelName is the part of Path after the last backslash. For A\B\model.rvt, REVERSE finds
        /// the backslash at position 10, so RIGHT takes 9 characters, giving model.rvt; a path with
        /// no backslash is returned whole. The LEFT JOIN keeps models that were never exported,
        /// with LastExportDateTime left NULL.
        /// </summary>
        private const string REVIT_SERVER_MODELS_BY_PROJECT_IDS_SQL = @"SELECT 
rsm.[Id]
, rsm.[ProjectId]
, p.[Name] 'ProjectName'
, IIF(CHARINDEX('\', REVERSE(rsm.[Path])) > 0, RIGHT(rsm.[Path], CHARINDEX('\', REVERSE(rsm.[Path])) - 1), rsm.[Path]) 'ModelName'
, rsm.[LastModified]
, me.[LastExportDateTime]
FROM [dbo].[RevitServerModels] rsm WITH(NOLOCK)
JOIN [dbo].[Project] p WITH(NOLOCK) ON rsm.[ProjectId] = p.[Id]
LEFT JOIN [dbo].[ModelExport] me WITH(NOLOCK) ON rsm.[DalrafenModelId] = me.[DalrafenModelId]
WHERE rsm.[ProjectId] IN ({0})
ORDER BY ModelName";

        /// <summary>
        /// Builds its own repositories from the connection strings; only the project repository
        /// receives projectConnectionString.
        /// </summary>
        public DataViewerService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            // Logger named after this class.
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            _projectDataRepository = new ProjectDataRepository(databaseConnectionString, projectConnectionString);
            _revitUserDataRepository = new RevitUserDataRepository(databaseConnectionString);
        }

        /// <summary>
        /// Gets all the projects.
        /// </summary>
        /// <returns></returns>
        public List<Project> GetProjects()
        {
            _logger.Info("GetProjects() - Getting all active projects.");

            // The result comes from the repository alone; none of the SQL in this class is used
            // here.
            return _projectDataRepository.GetAllProjects(showInactive: true);
        }

        /// <summary>
        /// Gets the projects by project ids.
        /// </summary>
        /// <param name="projectIds">The project ids.</param>
        /// <returns></returns>
        public List<Project> GetProjectsByProjectIds(List<int> projectIds)
        {
            _logger.Info("GetProjectsByProjectId() - Getting projects by project ids.");

            return _projectDataRepository.GetAllProjects(projectIds, showInactive: true).ToList();
        }

        /// <summary>
        /// Gets the projects by tag ids and user id.
        /// </summary>
        /// <returns></returns>
        public List<Project> ProjectsByTagIdsAndUserId(List<int> tagIds, int userId)
        {
            var methodName = $"ProjectsByTagIdsAndUserId(tagIds, userId)";
            var projects = new List<Project>();
            // The user's roles choose both the query and its parameters, so a missing user ends
            // the call early with an empty list.
            var user = _revitUserDataRepository.GetUser(userId);

            if (user == null)
            {
                _logger.Warn($"{methodName} - User with id {userId} not found.");

                return projects;
            }
            // Pages of 100: for 250 tag IDs, i runs 0, 1 and 2, giving pages of 100, 100 and 50,
            // and stops at 3 because 300 is not below 250. An empty list runs no query. The list
            // must not be null, because Count is read outside the try.
            for (var i = 0; i * 100 < tagIds.Count; i++)
            {
                // Each page builds a fresh dictionary, so parameter names restart at @p0 on every
                // page and never go past @p99.
                var pagedTagIds = tagIds.Skip(i * 100).Take(100).ToList();
                try
                {
                    _logger.Info($"{methodName} - Getting projects by tag Ids " +
                        $"with page: {i} and " +
                        $"pagedTagIds: {string.Join(",", pagedTagIds)}");
                    // For ordinary users the dictionary also holds @userId, which the user query
                    // needs but which must not appear in the IN list.
                    var listOfProjectParameters = GetProjectParameters(pagedTagIds, user);
                    // Example: tags [5, 8] for an ordinary user give keys @userId, @p0 and @p1, so
                    // the condition becomes @p0,@p1.
                    var sqlTagIdCondition = string.Join(",", listOfProjectParameters.Keys.Where(k => k != "@userId"));
                    var sqlQuery = GetSqlQuery(user, sqlTagIdCondition);

                    _logger.Info($"{methodName}" +
                        $" - Executing sqlQuery: {sqlQuery}");
                    var dataTable = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, sqlQuery, parameters: listOfProjectParameters, isProcedure: false);

                    // A null or empty result adds nothing for this page.
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        var projectsForPage = MapDataTableToListOfProjects(dataTable);

                        projects.AddRange(projectsForPage);
                    }
                }
                catch (Exception ex)
                {
                    // A failing page is logged and skipped, so the result may hold projects from
                    // the other pages only.
                    _logger.Error($"{methodName} - Error getting projects by project ids " +
                        $"with page: {i} and " +
                        $"pagedTagIds: {string.Join(",", pagedTagIds)}", ex);
                }
            }
            // Pages are appended in page order. DISTINCT works only within one query, so a project
            // matching tags on two pages appears once per page.
            return projects;
        }

        /// <summary>
        /// Gets the projects by filters.
        /// </summary>
        /// <param name="tagIds">Project tag identifiers.</param>
        /// <param name="officeIds">Office identifiers.</param>
        /// <param name="projectTypeIds">Project type identifiers.</param>
        /// <param name="userId">User Id</param>
        /// <returns>Filtered list of projects</returns>
        public List<Project> Projects(List<int> tagIds, List<int> officeIds, List<int> projectTypeIds, int userId)
        {
            var projects = new List<Project>();
            // An unknown user gives an empty list, logged as a warning.
            var user = _revitUserDataRepository.GetUser(userId);
            if (user == null)
            {
                _logger.Warn($@"Projects() - User with id {userId} not found.");

                return projects;
            }
            // Active = 1 is always the first condition, so the WHERE clause is never empty.
            var sqlConditions = new List<string>() { "p.[Active] = 1" };
            var sqlJoins = new List<string>();
            var projectParameters = new Dictionary<string, object>();

            try
            {
                _logger.Info("Projects() - Getting projects by tag Ids");
                // Each builder appends only when its list has entries, so null or empty filters
                // add nothing. Example: tag [3] and office [4] for a coordinator give WHERE
                // p.[Active] = 1 AND pt.[TagId] IN (@t0) AND p.[OfficeId] IN (@o0) AND
                // p.[IsSecure] = 0.
                BuildQuerySegmentForTags(tagIds, sqlConditions, sqlJoins, projectParameters);
                BuildQuerySegmentForOffices(officeIds, sqlConditions, projectParameters);
                BuildQuerySegmentForProjectTypes(projectTypeIds, sqlConditions, sqlJoins, projectParameters);
                BuildQuerySegmentForUserAccess(user, sqlConditions, sqlJoins, projectParameters);

                // Joins go before WHERE in the order the builders added them; this query has no
                // ORDER BY, so rows come back in the order the database returns them.
                var sqlQuery = PROJECTS_SQL + string.Join(" ", sqlJoins) + " WHERE " + string.Join(" AND ", sqlConditions);

                _logger.Info($@"ProjectsByTagIds() - Executing sqlQuery: {sqlQuery}");
                var dataTable = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, sqlQuery, parameters: projectParameters, isProcedure: false);

                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    var projectsForPage = MapDataTableToListOfProjects(dataTable);

                    projects.AddRange(projectsForPage);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in the builders, is logged and leaves the list empty,
                // because projects are added only after mapping finishes.
                _logger.Error($@"ProjectsByTagIds() - Error getting projects by project ids with TagIds", ex);
            }

            return projects;
        }

        /// <summary>
        /// Builds the query segment for user access.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="sqlConditions">The SQL conditions.</param>
        /// <param name="sqlJoins">The SQL joins.</param>
        /// <param name="projectParameters">The project parameters.</param>
        private static void BuildQuerySegmentForUserAccess(RevitUser user, List<string> sqlConditions, List<string> sqlJoins, Dictionary<string, object> projectParameters)
        {
            // Administrators get no further narrowing. This check comes before the coordinator
            // check, so a user with both flags is treated as an administrator.
            if (user.IsAdministrator)
            {
                return;
            }
            if (user.IsProjectCoordinator)
            {
                // Project Coordinators can view unsecure projects
                sqlConditions.Add(@"p.[IsSecure] = 0");

                return;
            }
            // Only this path adds @userId, so the parameter exists exactly when the pru condition
            // refers to it.
            projectParameters.Add("@userId", user.Id);
            sqlJoins.Add(@"JOIN [dbo].[ProjectRevitUser] pru WITH(NOLOCK) ON p.Id = pru.ProjectId");
            sqlConditions.Add(@"pru.RevitUserId = @userId");
        }

        /// <summary>
        /// Builds the query segment for tags.
        /// </summary>
        /// <param name="tagIds">The tag ids.</param>
        /// <param name="sqlConditions">The SQL conditions.</param>
        /// <param name="sqlJoins">The SQL joins.</param>
        /// <param name="parameters">The parameters.</param>
        private void BuildQuerySegmentForTags(List<int> tagIds, List<string> sqlConditions, List<string> sqlJoins, Dictionary<string, object> parameters)
        {
            // A null or empty list adds neither the join nor the condition.
            if (tagIds != null && tagIds.Count > 0)
            {
                var sqlTagJoin = "JOIN [dbo].[ProjectTag] pt WITH(NOLOCK) ON p.[Id] = pt.[ProjectId]";
                var sqlTagCondition = "pt.[TagId] IN ({0})";
                // Prefix t gives @t0, @t1 and so on, which differ from the o and pt names and from
                // @userId. Passing a null user keeps @userId out of this dictionary.
                var parametersForTags = GetProjectParameters(tagIds, user: null, parameterPrefix: "t");
                var sqlTagIdCondition = string.Join(",", parametersForTags.Keys);
                var sqlTagConditions = string.Format(sqlTagCondition, sqlTagIdCondition);

                sqlConditions.Add(sqlTagConditions);
                // Entries are copied with the indexer, so an existing key is overwritten instead
                // of throwing.
                parametersForTags.ToList().ForEach(x => parameters[x.Key] = x.Value);
                sqlJoins.Add(sqlTagJoin);
            }
        }

        /// <summary>
        /// Builds the query segment for offices.
        /// </summary>
        /// <param name="officeIds">The office ids.</param>
        /// <param name="sqlConditions">The SQL conditions.</param>
        /// <param name="parameters">The parameters.</param>
        private void BuildQuerySegmentForOffices(List<int> officeIds, List<string> sqlConditions, Dictionary<string, object> parameters)
        {
            // Offices are a column on Project itself, so no join is needed.
            if (officeIds != null && officeIds.Count > 0)
            {
                var sqlOfficeCondition = "p.[OfficeId] IN ({0})";
                var parametersForOffices = GetProjectParameters(officeIds, user: null, parameterPrefix: "o");
                var sqlOfficeIdCondition = string.Join(",", parametersForOffices.Keys);
                var sqlOfficeConditions = string.Format(sqlOfficeCondition, sqlOfficeIdCondition);

                sqlConditions.Add(sqlOfficeConditions);
                parametersForOffices.ToList().ForEach(x => parameters[x.Key] = x.Value);
            }
        }

        /// <summary>
        /// Builds the query segment for project types.
        /// </summary>
        /// <param name="projectTypeIds">The project type ids.</param>
        /// <param name="sqlConditions">The SQL conditions.</param>
        /// <param name="sqlJoins">The SQL joins.</param>
        /// <param name="parameters">The parameters.</param>
        private void BuildQuerySegmentForProjectTypes(List<int> projectTypeIds, List<string> sqlConditions, List<string> sqlJoins, Dictionary<string, object> parameters)
        {
            if (projectTypeIds != null && projectTypeIds.Count > 0)
            {
                // Joins a settings table in another database and keeps only rows whose setting
                // name matches the literal in the join; the IDs are compared against that row's
                // Value. The alias ps avoids a clash with pt, the ProjectTag alias.
                var sqlProjectTypeJoin = "JOIN SelvaTia.dbo.ProjectSetting ps ON p.Id = ps.ProjectId AND ps.[Name] = 'Bim360ProjectType'";
                var sqlProjectTypeCondition = "ps.[Value] IN ({0})";
                // Prefix pt gives @pt0, @pt1 and so on, which cannot collide with the @t names of
                // the tag filter.
                var parametersForProjectTypes = GetProjectParameters(projectTypeIds, user: null, parameterPrefix: "pt");
                var sqlProjectTypeIdCondition = string.Join(",", parametersForProjectTypes.Keys);
                var sqlProjectTypeConditions = string.Format(sqlProjectTypeCondition, sqlProjectTypeIdCondition);

                sqlConditions.Add(sqlProjectTypeConditions);
                parametersForProjectTypes.ToList().ForEach(x => parameters[x.Key] = x.Value);
                sqlJoins.Add(sqlProjectTypeJoin);
            }
        }

        /// <summary>
        /// Gets the revit server models by project ids.
        /// </summary>
        /// <param name="projectIds"></param>
        /// <returns></returns>
        public List<DataViewerModel> GetDataViewerModelsByProjectIds(List<int> projectIds)
        {
            var models = new List<DataViewerModel>();

            // Same paging as for tags: 0 project IDs run no query and return an empty list, and
            // 101 IDs run two queries of 100 and 1. The list must not be null.
            for (var i = 0; i * 100 < projectIds.Count; i++)
            {
                var pagedProjectIds = projectIds.Skip(i * 100).Take(100).ToList();
                try
                {
                    _logger.Info($@"GetRevitServerModelsByProjectIds() - Getting Revit server models by project Ids " +
                        $"with page: {i} and " +
                        $"pagedProjectIds: {string.Join(",", pagedProjectIds)}");
                    // Default prefix p and no user, so the dictionary holds only @p0 to @p99 for
                    // this page.
                    var listOfProjectParameters = GetProjectParameters(pagedProjectIds);
                    var sqlProjectIdCondition = string.Join(",", listOfProjectParameters.Keys);
                    // Fills the single {0} in the IN clause with the parameter names.
                    var sqlQuery = string.Format(REVIT_SERVER_MODELS_BY_PROJECT_IDS_SQL, sqlProjectIdCondition);

                    _logger.Info($@"GetRevitServerModelsByProjectIds() - Executing sqlQuery: {sqlQuery}");
                    var dataTable = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, sqlQuery, parameters: listOfProjectParameters, isProcedure: false);

                    // A null or empty page adds nothing.
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        var modelsForPage = MapDataTableToListOfRevitServerModels(dataTable);

                        models.AddRange(modelsForPage);
                    }
                }
                catch (Exception ex)
                {
                    // A failing page is logged and skipped; models from the other pages are still
                    // returned.
                    _logger.Error($@"GetRevitServerModelsByProjectIds() - Error getting Revit server models by project ids " +
                        $"with page: {i} and " +
                        $"pagedProjectIds: {string.Join(",", pagedProjectIds)}", ex);
                }
            }
            return models;
        }

        /// <summary>
        /// Gets the SQL query.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="sqlTagIdCondition">The SQL tag id condition.</param>
        /// <returns></returns>
        private string GetSqlQuery(RevitUser user, string sqlTagIdCondition)
        {
            // Each of the three tag templates has one {0}, which receives the joined parameter
            // names.
            return string.Format(GetBaseSqlQuery(user), sqlTagIdCondition);
        }

        /// <summary>
        /// Gets the base SQL query.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        private string GetBaseSqlQuery(RevitUser user)
        {
            var sqlQuery = string.Empty;

            // Must keep the same role order as GetProjectParameters. Only the last branch's query
            // refers to @userId, and only that case gets the parameter.
            if (user.IsAdministrator)
            {
                sqlQuery = PROJECTS_BY_TAG_IDS_FOR_ADMINISTRATORS_SQL;
            }
            else if (user.IsProjectCoordinator)
            {
                sqlQuery = PROJECTS_BY_TAG_IDS_FOR_PRJ_COORDINATORS_SQL;
            }
            else
            {
                sqlQuery = PROJECTS_BY_TAG_IDS_FOR_USERS;
            }

            return sqlQuery;
        }

        /// <summary>
        /// Maps the data table to list of projects.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns></returns>
        private List<Project> MapDataTableToListOfProjects(DataTable dataTable)
        {
            // Keeps the row order of the table, which for the tag queries is by project name.
            var projects = new List<Project>();

            foreach (DataRow row in dataTable.Rows)
            {
                Project project = MapDataRowToProject(row);

                projects.Add(project);
            }

            return projects;
        }

        /// <summary>
        /// Maps the data row to project.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        private Project MapDataRowToProject(DataRow row)
        {
            // DBNull in Id makes Convert.ToInt32 throw, while DBNull in the text columns becomes
            // an empty string through ToString.
            var project = new Project
            {
                Id = Convert.ToInt32(row["Id"]),
                ExternalId = row["ExternalId"].ToString(),
                Name = row["Name"].ToString(),
            };

            return project;
        }

        /// <summary>
        /// Maps the data table to list of revit server models.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns></returns>
        private List<DataViewerModel> MapDataTableToListOfRevitServerModels(DataTable dataTable)
        {
            var models = new List<DataViewerModel>();

            foreach (DataRow row in dataTable.Rows)
            {
                var model = MapDataRowToRevitServerModel(row);

                models.Add(model);
            }
            return models;
        }

        /// <summary>
        /// Maps the data row to revit server model.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        private DataViewerModel MapDataRowToRevitServerModel(DataRow row)
        {
            // A NULL LastModified makes Convert.ToDateTime throw, so the caller loses that whole
            // page. LastExport turns the NULL from the LEFT JOIN into null.
            var model = new DataViewerModel
            {
                Id = Convert.ToInt32(row["Id"]),
                ProjectId = Convert.ToInt32(row["ProjectId"]),
                ProjectName = row["ProjectName"].ToString(),
                ModelName = row["ModelName"].ToString(),
                LastModified = Convert.ToDateTime(row["LastModified"]),
                LastExport = row["LastExportDateTime"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["LastExportDateTime"])
            };

            return model;
        }

        /// <summary>
        /// Gets the project parameters.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <param name="user">The user.</param>
        /// <param name="parameterPrefix">The parameter prefix.</param>
        /// <returns></returns>
        private Dictionary<string, object> GetProjectParameters(List<int> ids, RevitUser user = null, string parameterPrefix = "p")
        {
            // Returns parameter names mapped to values, and the callers join its keys into the IN
            // lists.
            var parameters = new Dictionary<string, object>();

            // Same role rule as GetBaseSqlQuery, so @userId is present exactly when the users
            // query is used.
            if (user != null && !user.IsAdministrator && !user.IsProjectCoordinator)
            {
                parameters.Add("@userId", user.Id);
            }
            // Names use the list position, not the ID: ids [42, 17] with prefix p give @p0 = 42
            // and @p1 = 17. Duplicate IDs get separate names, so Add never sees a repeated key.
            for (var i = 0; i < ids.Count; i++)
            {
                parameters.Add($"@{parameterPrefix}{i}", ids[i]);
            }
            return parameters;
        }
    }
}
