/*
 * Reads, filters, writes and deletes Revit performance metric rows, mostly through LINQ queries on
 * one shared data context. GetAllProjects(userId) and InsertMultiple instead send raw SQL through
 * DatabaseHelper with the stored connection string. Most methods identify a model by project id
 * plus a model path compared after trimming and lowercasing. Read methods catch exceptions, log
 * them and return an empty list, null or zero. Insert, Update and the delete methods queue changes
 * on the context and commit them through Save, returning false if the commit throws.
 */
namespace AdministratorConsole.Core.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Globalization;
    using System.Data;
    using AdministratorConsole.Core.Globals;
    using AdministratorConsole.Core.Models.DB;

    public class RevitPerformanceDataRepository : IRevitPerformanceDataRepository
    {
        /// <summary>
        /// Class-wide logger; every failure path below writes here before returning its fallback
        /// value.
        /// </summary>
        private static readonly log4net.ILog _Log =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared by every query and by Save, so changes queued by one method are committed by
        /// whichever Save call comes next.
        /// </summary>
        private IRevitDataContext _dbContext;
        /// <summary>
        /// Used only by the raw SQL in GetAllProjects(userId) and InsertMultiple; LINQ queries go
        /// through _dbContext instead.
        /// </summary>
        private string _databaseConnectionString;

        public RevitPerformanceDataRepository(string connectionString)
        {
            // Both the context and the raw SQL use the same connection string here, so both kinds
            // of query reach the same database.
            _dbContext = new RevitDataContext(connectionString);
            _databaseConnectionString = connectionString;
        }
        public RevitPerformanceDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
            // The raw SQL of GetAllProjects(userId) and InsertMultiple runs on the central
            // database, whose connection string the application sets at start.
            _databaseConnectionString = DatabaseConnectionStrings.DatabaseConnectionString;
        }

        /// <summary>
        /// Lists models across all projects, one entry per distinct trimmed, case-insensitive path.
        /// When several ModelIds share a path, the first row the query returns decides the Id and
        /// ProjectId kept.
        /// </summary>
        public IList<ServerModel> GetAllServerModels()
        {
            var modelList = new List<ServerModel>();
            //Get every available model and project from the metrics that contain a ModelId
            var models = _dbContext.RevitPerformances
                .Where(rp => (rp.ModelId != null))
                .Select(rp => new
                {
                    ProjectId = rp.ProjectId,
                    ModelId = rp.ModelId,
                    ModelPath = rp.ModelPath
                }
                ).Distinct();
            // The duplicate check scans the growing list for each row, so cost grows with the
            // square of the model count.
            foreach (var revitPerformance in models)
            {
                //Ensure the ModelPath is not empty, and that the model is not already in the list, otherwise add it.
                if (!string.IsNullOrEmpty(revitPerformance.ModelPath) && !modelList.Any(sm => sm.Name.Trim().ToLower() == revitPerformance.ModelPath.Trim().ToLower()))
                {

                    var model = new ServerModel();

                    // Value is safe here because the query kept only rows whose ModelId is not
                    // null.
                    model.Id = revitPerformance.ModelId.Value;
                    // A path of only spaces passes the emptiness test above but becomes "" here;
                    // the final filter below removes such entries.
                    model.Name = revitPerformance.ModelPath.Trim();
                    // ProjectId is nullable here, so a row without a project gives an empty
                    // string.
                    model.ProjectId = revitPerformance.ProjectId.ToString();
                    modelList.Add(model);

                }
            }
            //Ensure every entry has a model name
            modelList = modelList.Where(sm => !string.IsNullOrEmpty(sm.Name)).ToList();
            return modelList;
        }

        /// <summary>
        /// Same deduplication as the overload without arguments, restricted to rows whose ProjectId
        /// equals projectId.
        /// </summary>
        public IList<ServerModel> GetAllServerModels(int projectId)
        {
            var modelList = new List<ServerModel>();
            //Get every available model and project from the metrics that contain a ModelId
            var models = _dbContext.RevitPerformances
                .Where(rp => (rp.ProjectId.HasValue && rp.ProjectId.Value == projectId) && rp.ModelId != null)
                .Select(rp => new
                {
                    ProjectId = rp.ProjectId,
                    ModelId = rp.ModelId,
                    ModelPath = rp.ModelPath
                }
                ).Distinct();
            foreach (var revitPerformance in models)
            {
                //Ensure the ModelPath is not empty, and that the model is not already in the list, otherwise add it.
                if (!string.IsNullOrEmpty(revitPerformance.ModelPath) && !modelList.Any(sm => sm.Name.Trim().ToLower() == revitPerformance.ModelPath.Trim().ToLower()))
                {

                    var model = new ServerModel();

                    model.Id = revitPerformance.ModelId.Value;
                    model.Name = revitPerformance.ModelPath.Trim();
                    model.ProjectId = revitPerformance.ProjectId.ToString();
                    modelList.Add(model);

                }
            }
            //Ensure every entry has a model name
            modelList = modelList.Where(sm => !string.IsNullOrEmpty(sm.Name)).ToList();
            return modelList;
        }

        /// <summary>
        /// Same as the single-project overload, but keeps rows whose ProjectId appears in
        /// projectIds. Enumerable.Contains is written out so the LINQ provider can turn it into an
        /// IN list.
        /// </summary>
        public IList<ServerModel> GetAllServerModels(IList<int> projectIds)
        {
            var modelList = new List<ServerModel>();
            //Get every available model of the given projects from the metrics that contain a ModelId
            var models = _dbContext.RevitPerformances
                .Where(rp => (rp.ProjectId.HasValue && Enumerable.Contains(projectIds, rp.ProjectId.Value)) && rp.ModelId != null)
                .Select(rp => new
                {
                    ProjectId = rp.ProjectId,
                    ModelId = rp.ModelId,
                    ModelPath = rp.ModelPath
                }
                ).Distinct();
            foreach (var revitPerformance in models)
            {
                //Ensure the ModelPath is not empty, and that the model is not already in the list, otherwise add it.
                if (!string.IsNullOrEmpty(revitPerformance.ModelPath) && !modelList.Any(sm => sm.Name.Trim().ToLower() == revitPerformance.ModelPath.Trim().ToLower()))
                {

                    var model = new ServerModel();

                    model.Id = revitPerformance.ModelId.Value;
                    model.Name = revitPerformance.ModelPath.Trim();
                    model.ProjectId = revitPerformance.ProjectId.ToString();
                    modelList.Add(model);

                }
            }
            //Ensure every entry has a model name
            modelList = modelList.Where(sm => !string.IsNullOrEmpty(sm.Name)).ToList();
            return modelList;
        }

        /// <summary>
        /// Returns each distinct non-null ProjectId found in the metrics, whether or not that
        /// project is active or secure.
        /// </summary>
        public IList<int> GetAllProjects()
        {
            //Find every project that has metrics attached
            return _dbContext.RevitPerformances.Where(rp => rp.ProjectId.HasValue == true)
                .Select(rp => rp.ProjectId.Value)
                .Distinct().ToList();
        }

        /// <summary>
        /// Returns the active projects that have metrics and that this user may see. First throws
        /// if no user has userId; that exception is not caught here.
        /// </summary>
        public IList<int> GetAllProjects(int userId)
        {
            var user = _dbContext.RevitUsers
                .First(u => u.Id == userId);
            // Deferred sequence; it is enumerated again on each Contains call in the filter below.
            var userGroupIds = user.UserGroupRevitUsers
                .Select(ugp => ugp.UserGroupId);

            //Find every project that has metrics attached
            var projectIds = new List<int>();
            // The WHERE clause on p.Active drops rows whose ProjectId has no matching Project
            // despite the LEFT JOIN, so only existing, active projects remain. Each id is read
            // from the first column and parsed as an int.
            var prodIds = DatabaseHelper.ExecuteGetQuery(_databaseConnectionString, "SELECT Distinct(ProjectId) FROM RevitPerformance LEFT JOIN Project p on ProjectId = p.Id  WHERE ProjectId IS NOT NULL AND p.Active = 1", true, null, false).AsEnumerable().Select(x => int.Parse(x[0].ToString())).ToList();
            projectIds = prodIds;

            //Ensure the project meets security requirements
            if (!user.IsAdministrator)
            {

                // Administrators skip this filter and see every id. For others, each project is
                // loaded with one query per id.
                projectIds = projectIds.Where(rp =>
                {
                    var project = _dbContext.Projects.First(p => p.Id == rp);
                    if (project.IsSecure)
                    {
                        // A secure project is kept when the user is assigned to it directly, or
                        // when any of the user's groups is linked to it.
                        if (project.ProjectRevitUsers.Any(u => u.RevitUserId == user.Id) || project.UserGroupProjects.Any(ugp => userGroupIds.Contains(ugp.UserGroupId)))
                        {
                            return true;
                        }
                        else return false;
                    }
                    else
                        return true;
                }).ToList();
            }
            return projectIds;
        }

        /// <summary>
        /// Paths come back trimmed and lowercased, so they may not match the stored text exactly.
        /// Callers that feed them back into the path-matching methods here still match, because
        /// those methods lowercase and trim too.
        /// </summary>
        public IList<string> GetAllServerModelPaths(int projectId)
        {
            //Find every Model Path attached to a project
            return _dbContext.RevitPerformances
                .Where(rp => rp.ProjectId.HasValue && rp.ProjectId.Value == projectId
                    && rp.ModelId != null && rp.ModelPath != null)
                .Select(rp => rp.ModelPath.Trim().ToLower())
                .Distinct().OrderBy(rp => rp.ToLower()).ToList();
        }

        /// <summary>
        /// A null or empty sourceApplication means no filter: distinct operations across all
        /// applications. Otherwise the source application must match exactly.
        /// </summary>
        public IList<string> GetAllOperations(string sourceApplication)
        {
            try
            {
                if (!string.IsNullOrEmpty(sourceApplication))
                    return _dbContext.RevitPerformances
                    .Where(rp => rp.SourceApplication == sourceApplication)
                    .Select(rp => rp.Operation)
                    .Distinct().ToList();
                else
                    return _dbContext.RevitPerformances
                    .Select(rp => rp.Operation)
                    .Distinct().ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllOperations: Error retrieving Revit Performance operations", ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Operation must equal selectedMetric exactly, and rows without a project are left out. On
        /// error the result is an empty list.
        /// </summary>
        public IList<RevitPerformance> GetAll(string selectedMetric)
        {
            try
            {
                return _dbContext.RevitPerformances
                    .Where(rp => rp.ProjectId != null && rp.Operation == selectedMetric)
                    .ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll: Error retrieving Revit Performance metrics", ex);
                return new List<RevitPerformance>();
            }
        }

        /// <summary>
        /// For each server model, finds its newest metric row for the given operation. "file size",
        /// in any case, is read from open and sync rows. For example, metric "Sync" searches
        /// ["sync"], and "File Size" searches ["open", "sync"]. Models without a matching row add
        /// nothing, so the result can be shorter than revitServerModels.
        /// </summary>
        public IList<RevitPerformance> GetModelLastestPerformancesMetrics(IList<RevitServerModel> revitServerModels, MetricDuration metricDuration, string metric)
        {

            var lastestMetrics = new List<RevitPerformance>();
            var operations = new List<string>();
            if (metric.ToLower() != "file size")
            {
                operations.Add(metric.ToLower());
            }
            else
            {
                operations.Add("open");
                operations.Add("sync");
            }

            IList<RevitPerformance> revitPerformances = new List<RevitPerformance>();
            try
            {
                // MetricDuration.None loads every row for the chosen operations, with no date
                // limit.
                if (metricDuration == MetricDuration.None)
                {
                    revitPerformances = _dbContext.RevitPerformances
                        .Where(rp => operations.Contains(rp.Operation.ToLower())).ToList();
                }
                else
                {
                    DateTime? beforeDate = null;

                    if (metricDuration == MetricDuration.TheLastWeek)
                    {
                        beforeDate = DateTime.Now.AddDays(-7);
                    }

                    else if (metricDuration == MetricDuration.TheLastMonth)
                    {
                        beforeDate = DateTime.Now.AddDays(-30);
                    }

                    if (beforeDate != null)
                    {
                        revitPerformances = _dbContext.RevitPerformances
                            .Where(rp => rp.Created.Date <= beforeDate.Value.Date && operations.Contains(rp.Operation.ToLower())).ToList();
                    }
                    else
                    {
                        // Any duration other than None, TheLastWeek or TheLastMonth gets here and
                        // yields an empty list.
                        _Log.Info("Unsupport metric duration: " + metricDuration);
                        return new List<RevitPerformance>();
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetModelLastestPerformancesMetrics: Error retrieving Revit Performance metrics", ex);
                return new List<RevitPerformance>();
            }

            // Matching here runs in memory with exact string equality on the path, unlike the
            // trimmed, lowercased comparison other methods use.
            foreach (var revitServerModel in revitServerModels)
            {
                var modelMetrics = revitPerformances
                        .Where(rp => rp.ProjectId == revitServerModel.ProjectId && rp.ModelPath == revitServerModel.Path).OrderBy(rp => rp.Created).ToList();

                if (modelMetrics.Count > 0)
                {
                    // Rows are sorted oldest first, so Last is the most recent one.
                    lastestMetrics.Add(modelMetrics.Last());
                }
            }

            return lastestMetrics;
        }

        /// <summary>
        /// Loads every row for the operation, with Operation trimmed and lowercased on both sides,
        /// then filters by projectIds in memory after the first ToList. For example, selectedMetric
        /// " Open " matches stored "open".
        /// </summary>
        public IList<RevitPerformance> GetAllByProjectId(IList<int> projectIds, string selectedMetric)
        {
            try
            {
                return _dbContext.RevitPerformances
                    .Where(rp => rp.ProjectId.HasValue && rp.Operation.Trim().ToLower() == selectedMetric.Trim().ToLower())
                    .ToList()
                    .Where(rp => projectIds.Contains(rp.ProjectId.Value))
                    .ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll: Error retrieving Revit Performance metrics", ex);
                return new List<RevitPerformance>();
            }
        }

        /// <summary>
        /// Returns a model's rows for the requested operation and, optionally, open and sync,
        /// oldest first. For example, metric "duration" with includeOpenAndSync true searches
        /// ["duration", "open", "sync"], and metric null searches ["open", "sync"]. "file size"
        /// always maps to ["open", "sync"], whatever includeOpenAndSync says. modelPath must not be
        /// null, since ToLower is called on it inside the try.
        /// </summary>
        public IList<RevitPerformance> GetAllByModelPath(int projectId, string modelPath, string metric = null, bool includeOpenAndSync = true)
        {
            try
            {
                var operations = new List<string>();
                if (metric != null && metric.ToLower() != "file size")
                {
                    operations.Add(metric.ToLower());
                }
                // When metric is "sync" or "open" and includeOpenAndSync is true, the operation is
                // listed twice. That is harmless, because the list is only used with Contains.
                if ((metric == null || metric.ToLower() == "file size") || includeOpenAndSync)
                {
                    operations.Add("open");
                    operations.Add("sync");
                }
                var cleanedModelPath = modelPath.ToLower().Trim();
                return _dbContext.RevitPerformances
                        .Where(rp => rp.ProjectId == projectId && rp.ModelPath.ToLower().Trim() == cleanedModelPath && operations.Contains(rp.Operation.ToLower()))
                        .OrderBy(rp => rp.Created)
                        .ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllByModelPath: Error retrieving Revit Performance metrics", ex);
                return new List<RevitPerformance>();
            }
        }

        /// <summary>
        /// Every row for the model is fetched, and the date range is checked in memory. Both ends
        /// are inclusive, and only calendar dates are compared, so a row created late on endDate's
        /// day still counts.
        /// </summary>
        public IList<RevitPerformance> GetAll(int modelId, DateTime startDate, DateTime endDate)
        {
            try
            {
                var revitPerformances = new List<RevitPerformance>();
                var models = _dbContext.RevitPerformances.Where(rp => rp.ModelId == modelId);
                foreach (var model in models)
                {
                    if (model.Created.Date >= startDate.Date && model.Created.Date <= endDate.Date)
                        revitPerformances.Add(model);
                }
                return revitPerformances;
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll: Error retrieving Revit Performance metrics", ex);
                return new List<RevitPerformance>();
            }
        }

        /// <summary>
        /// Same inclusive, date-only range as above, limited to open and sync rows of the model
        /// given by project and path.
        /// </summary>
        public IList<RevitPerformance> GetAllPerformance(int projectId, string modelPath, DateTime startDate, DateTime endDate)
        {
            try
            {
                var cleanedModelPath = modelPath.ToLower().Trim();
                var revitPerformances = new List<RevitPerformance>();
                var models = _dbContext.RevitPerformances
                    .Where(rp => rp.ProjectId == projectId && rp.ModelPath.ToLower().Trim() == cleanedModelPath && (rp.Operation.ToLower() == "open" || rp.Operation.ToLower() == "sync"));
                foreach (var model in models)
                {
                    if (model.Created.Date >= startDate.Date && model.Created.Date <= endDate.Date)
                        revitPerformances.Add(model);
                }
                return revitPerformances;
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll: Error retrieving Revit Performance metrics", ex);
                return new List<RevitPerformance>();
            }
        }

        /// <summary>
        /// Like the overload above, but selects rows by ModelId instead of by project and path.
        /// </summary>
        public IList<RevitPerformance> GetAllPerformance(int modelId, DateTime startDate, DateTime endDate)
        {
            try
            {
                var revitPerformances = new List<RevitPerformance>();
                var models = _dbContext.RevitPerformances.Where(rp => rp.ModelId == modelId && (rp.Operation.ToLower() == "open" || rp.Operation.ToLower() == "sync"));
                foreach (var model in models)
                {
                    if (model.Created.Date >= startDate.Date && model.Created.Date <= endDate.Date)
                        revitPerformances.Add(model);
                }
                return revitPerformances;
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll: Error retrieving Revit Performance metrics", ex);
                return new List<RevitPerformance>();
            }
        }

        /// <summary>
        /// Returns null both when the model has no rows and when the query fails. The log is the
        /// only way to tell the two apart.
        /// </summary>
        public DateTime? GetLastModelMetricDate(int projectId, string modelPath)
        {
            try
            {
                var cleanedModelPath = modelPath.ToLower().Trim();
                var revitPerformance = _dbContext.RevitPerformances
                    .Where(rp => rp.ProjectId == projectId && rp.ModelPath.ToLower().Trim() == cleanedModelPath)
                    .OrderByDescending(rp => rp.Created)
                    .FirstOrDefault();
                return revitPerformance != null ? revitPerformance.Created : (DateTime?)null;
            }
            catch (Exception ex)
            {
                _Log.Error("GetLastModelMetricDate(" + projectId + ", " + modelPath + "): Error retrieving Revit Performance metrics", ex);
                return (DateTime?)null;
            }
        }

        /// <summary>
        /// Counts every operation type for the model, and returns 0 on failure as well as when
        /// there are none.
        /// </summary>
        public int GetModelMetricCount(int projectId, string modelPath)
        {
            try
            {
                var cleanedModelPath = modelPath.ToLower().Trim();
                return _dbContext.RevitPerformances
                    .Where(rp => rp.ProjectId == projectId && rp.ModelPath.ToLower().Trim() == cleanedModelPath)
                    .Count();
            }
            catch (Exception ex)
            {
                _Log.Error("GetModelMetricCount(" + projectId + ", " + modelPath + "): Error retrieving Revit Performance metrics", ex);
                return 0;
            }
        }

        /// <summary>
        /// InsertOnSubmit sits outside the try, so only exceptions from Save become a false result.
        /// </summary>
        public bool Insert(RevitPerformance revitPerformance)
        {
            _dbContext.RevitPerformances.InsertOnSubmit(revitPerformance);
            try
            {
                Save();
            }
            catch (Exception ex)
            {
                _Log.Error("Insert: Error inserting RevitPerformance", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the rows as multi-row INSERT statements of up to 999 rows each. For example, 2000
        /// rows run as 0–999, 999–1998 and 1998–2000, and the third batch clears hasMore because
        /// its end would pass the count. A failed batch is logged and skipped while later batches
        /// still run. The method returns false only when every batch failed, so a partial failure
        /// still returns true.
        /// </summary>
        public bool InsertMultiple(IList<RevitPerformance> perfs)
        {
            var batchSize = 999;//The max number of row-values per SQL statement is 999
            var batch = 0;
            var errorCounter = 0;
            var hasMore = true;
            _Log.Debug("InsertMultiple: Starting batch performance metric insert");
            while (hasMore)
            {
                _Log.Debug("InsertMultiple: Performance metric insert batch " + batch);

                var sql = "INSERT INTO RevitPerformance (SourceApplication, RevitUsername, SourceIP, ModelId, ModelSize, Duration, RevitVersion, Operation, FromMachine, Accelerator, Created, ModelPath, ProjectId, Metric) VALUES ";
                // start is inclusive and end exclusive, as the for loop below uses them.
                var start = batch * batchSize;
                var end = start + batchSize;
                if (end > perfs.Count)
                {
                    end = perfs.Count;
                    hasMore = false;
                }
                _Log.Debug("InsertMultiple: Performance metric range " + start + " to " + end);
                var values = new List<string>();
                for (int i = start; i < end; i++)
                {
                    // Text values go between single quotes with quotes doubled. A null string
                    // joins as nothing, giving '' rather than SQL NULL. ModelId, ProjectId and
                    // Metric become the literal NULL when null. Duration and Metric use four
                    // decimals with a dot, so 1.23456 becomes 1.2346. Created uses a fixed
                    // invariant-culture timestamp format.
                    values.Add("('" + EscapeSqlString(perfs[i].SourceApplication) + "', '" + EscapeSqlString(perfs[i].RevitUsername) + "', '" + EscapeSqlString(perfs[i].SourceIP) + "', " + (perfs[i].ModelId == null ? "NULL" : perfs[i].ModelId.ToString()) + ", " + perfs[i].ModelSize + ", "
                     + perfs[i].Duration.ToString("F4", CultureInfo.InvariantCulture) + ", '" + EscapeSqlString(perfs[i].RevitVersion) + "', '" + EscapeSqlString(perfs[i].Operation) + "', '" + EscapeSqlString(perfs[i].FromMachine) + "', '" + EscapeSqlString(perfs[i].Accelerator) + "', '"
                     + perfs[i].Created.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "', '" + EscapeSqlString(perfs[i].ModelPath) + "', " + (perfs[i].ProjectId == null ? "NULL" : perfs[i].ProjectId.ToString()) + ", "
                     + (perfs[i].Metric == null ? "NULL" : perfs[i].Metric.GetValueOrDefault().ToString("F4", CultureInfo.InvariantCulture)) + ")");
                }
                _Log.Debug("InsertMultiple: Built " + values.Count + " SQL values");
                sql += string.Join(", ", values);
                _Log.Debug("InsertMultiple: Built SQL string");

                try
                {
                    DatabaseHelper.ExecuteWriteQuery(_databaseConnectionString, sql, null, false);
                }
                catch (Exception ex)
                {
                    _Log.Error("InsertMultiple(): An exception occured inserting multiple Revit Performance values", ex);
                    errorCounter++;
                }
                batch++;
            }

            // batch now equals the number of statements sent, so equality means none succeeded.
            if (errorCounter == batch)
            {//All Inserts failed
                return false;
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// O'Brien becomes O''Brien. null stays null.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Renames a model's path on every matching row. Matching is trimmed and case-insensitive,
        /// but targetModelPath is stored exactly as given. Returns true even when no rows matched,
        /// since Save then has nothing to commit.
        /// </summary>
        public bool Update(int sourceProjectId, string sourceModelPath, string targetModelPath)
        {
            var cleanedModelPath = sourceModelPath.ToLower().Trim();
            var modelPaths = _dbContext.RevitPerformances
                .Where(rp => rp.ProjectId == sourceProjectId && rp.ModelPath.ToLower().Trim() == cleanedModelPath);
            // Changing the loaded entities only marks them as changed; nothing is written until
            // Save runs.
            foreach (var rp in modelPaths)
            {
                rp.ModelPath = targetModelPath;
            }
            try
            {
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Update(" + sourceProjectId + ", " + sourceModelPath + ", , " + targetModelPath + "): Error updating RevitPerformances", ex);
                return false;
            }
        }

        /// <summary>
        /// Queues a delete for every metric row of the project, then commits them together. A
        /// project with no rows still returns true.
        /// </summary>
        public bool DeleteAllProject(int projectId)
        {
            var revitPerformances = _dbContext.RevitPerformances
                .Where(rp => rp.ProjectId == projectId);
            foreach (var revitPerformance in revitPerformances)
            {
                _dbContext.RevitPerformances.DeleteOnSubmit(revitPerformance);
            }
            try
            {
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("DeleteAllProject: Error deleting RevitPerformances", ex);
                return false;
            }
        }

        /// <summary>
        /// Like DeleteAllProject, but limited to rows whose path matches after trimming and
        /// lowercasing.
        /// </summary>
        public bool DeleteAllModel(int projectId, string modelPath)
        {
            var cleanedModelPath = modelPath.ToLower().Trim();
            var revitPerformances = _dbContext.RevitPerformances
                .Where(rp => rp.ProjectId == projectId && rp.ModelPath.ToLower().Trim() == cleanedModelPath);
            foreach (var revitPerformance in revitPerformances)
            {
                _dbContext.RevitPerformances.DeleteOnSubmit(revitPerformance);
            }
            try
            {
                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("DeleteAllModel(" + projectId + ", " + modelPath + "): Error deleting RevitPerformances", ex);
                return false;
            }
        }
        /// <summary>
        /// Commits every pending insert, update and delete on the shared context. Exceptions are
        /// not caught here; Insert, Update and the delete methods catch them and return false.
        /// </summary>
        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
