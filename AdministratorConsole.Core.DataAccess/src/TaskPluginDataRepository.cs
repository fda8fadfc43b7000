/*
 * Reads and changes TaskPlugin rows through a data context that is either built from a connection
 * string or supplied by the caller. Lookups by name match TaskType after trimming and
 * lower-casing. They pick the newest row by sorting in memory with CompareVersions, which compares
 * dot-separated parts as numbers where it can. Writes queue inserts, updates or deletes on the
 * context and then call Save, which submits them and logs any failure rather than rethrowing it.
 * Read methods also log exceptions, returning null or an empty list, and Dispose releases the
 * context.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Data access methods for manipulating task plugin data in the database.
    /// </summary>
    public class TaskPluginDataRepository : ITaskPluginDataRepository, IDisposable
    {
        // Set up a data context for LINQ to SQL queries and logging.
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Every method uses this context, and the changes queued on it are written only when Save
        /// calls SubmitChanges.
        /// </summary>
        private IRevitDataContext _dbContext;

        /// <summary>
        /// Creates a new context for the given connection string.
        /// </summary>
        public TaskPluginDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Dispose still disposes this supplied context, so the caller should not use it after
        /// disposing the repository.
        /// </summary>
        public TaskPluginDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        /// <summary>
        /// Get Latest version of each named ScheduledTask Type
        /// </summary>
        /// <param name="taskPluginNames"></param>
        /// <returns></returns>
        public IList<TaskPlugin> GetAllTaskTypes(List<string> taskPluginNames)
        {
            // Created before the try so that, if an exception occurs part way through, the plugins
            // already found are still returned.
            List<TaskPlugin> taskPlugins = new List<TaskPlugin>();
            try
            {
                var matchingPlugins = _dbContext.TaskPlugins.Where(tskPlugin => taskPluginNames.Contains(tskPlugin.TaskType)).OrderBy(tsk=>tsk.Version).ToList();
                // The results follow the order of taskPluginNames. A name with no match adds
                // nothing, and a name listed twice adds its plugin twice.
                foreach (var taskPluginName in taskPluginNames)
                {
                    // Version is ordered part by part, numerically where both parts are numbers,
                    // so Last() picks the greatest version.
                    var latestCopyOfTaskPlugin = matchingPlugins.Where(tskPlugin => tskPlugin.TaskType.Trim().ToLower() == taskPluginName.Trim().ToLower()).ToList();
                    latestCopyOfTaskPlugin.Sort((a, b) => CompareVersions(a.Version, b.Version));
                    if (latestCopyOfTaskPlugin.Count() > 0)
                    {
                        taskPlugins.Add(latestCopyOfTaskPlugin.Last());
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetTaskPlugin(" + string.Join(",", taskPluginNames) + "): An exception occured retrieving a Task Plugin.", ex);
            }
            return taskPlugins;
        }

        /// <summary>
        /// Get ScheduledTask Types that have a task processor
        /// </summary>
        /// <returns></returns>
        public List<TaskPlugin> GetAllTaskTypes()
        {
            try
            {
                // Only plugins linked to a task processor are returned, sorted by TaskType; any
                // error gives an empty list.
                return _dbContext.TaskPlugins.Where(tp => tp.TaskProcessor != null).OrderBy(tskPlugin => tskPlugin.TaskType).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllTaskTypes(): An exception occured retrieving Task Schedules.", ex);
                return new List<TaskPlugin>();
            }
        }

        /// <summary>
        /// Gets the TaskPlugin 
        /// </summary>
        /// <param name="taskPluginName">The taskPluginName.</param>
        /// <returns>TaskPlugin</returns>
        public TaskPlugin GetTaskPlugin(string taskPluginName)
        {
            try
            {
                // The trim and lower-case comparison is translated into SQL; Last() then gives the
                // greatest Version in version order.
                var taskPlugins = _dbContext.TaskPlugins.Where(tskPlugin => tskPlugin.TaskType.Trim().ToLower() == taskPluginName.Trim().ToLower()).ToList();
                taskPlugins.Sort((a, b) => CompareVersions(a.Version, b.Version));
                // Returns null when no plugin has the name.
                if(taskPlugins.Count() > 0)
                {
                    return taskPlugins.Last();
                }
                return null;
            }
            catch (Exception ex)
            {
                _Log.Error("GetTaskPlugin(" + taskPluginName + "): An exception occured retrieving a Task Plugin.", ex);
                return null;
            }

        }

        /// <summary>
        /// Gets the TaskPlugin 
        /// </summary>
        /// <param name="taskPluginId">The taskPluginId.</param>
        /// <returns>TaskPlugin</returns>
        public TaskPlugin GetTaskPlugin(int taskPluginId)
        {
            try
            {
                // Returns null when no row has the id. More than one match makes SingleOrDefault
                // throw, which is logged and also gives null.
                return _dbContext.TaskPlugins.SingleOrDefault(ts => ts.Id == taskPluginId);
            }
            catch (Exception ex)
            {
                _Log.Error("GetTaskPlugin(" + taskPluginId.ToString() + "): An exception occured retrieving a Task Plugin.", ex);
                return null;
            }

        }

        public void UpdateConfiguration(string type, string version, string configuration, string scopes, string configHeader, string helpURL, bool supportsPostAction, string hasUserSpecificResources, string platforms)
        {
            var taskSchedules = _dbContext.TaskPlugins.Where(tskPlugin => tskPlugin.TaskType.Trim().ToLower() == type.Trim().ToLower());
            // Every row of the type gets the same values, including the same version, and empty
            // strings are stored as null. Save is called once per row, so each row's changes are
            // submitted before the next row is edited.
            foreach (var it in taskSchedules)
            {
                it.Version = version;
                it.Configuration = string.IsNullOrEmpty(configuration) ? null : configuration;
                it.Scopes = string.IsNullOrEmpty(scopes) ? null : scopes;
                it.ConfigHeader = string.IsNullOrEmpty(configHeader) ? null : configHeader;
                it.HelpURL = string.IsNullOrEmpty(helpURL) ? null : helpURL;
                it.SupportsPostAction = supportsPostAction;
                it.HasUserSpecificResources = string.IsNullOrEmpty(hasUserSpecificResources) ? null : hasUserSpecificResources;
                it.Platforms = string.IsNullOrEmpty(platforms) ? null : platforms;
                this.Save("UpdateConfiguration(" + type + ", " + version + ", " + configuration + ", " + scopes + ", " + configHeader + ", " + helpURL + ", " + supportsPostAction.ToString() + ", " + hasUserSpecificResources + ", " + platforms + ")");
            }
        }

        public void Insert(TaskPlugin plugin)
        {
            // Queued on the context, then written straight away by Save.
            _dbContext.TaskPlugins.InsertOnSubmit(plugin);
            this.Save("Insert(" + plugin.TaskType + "," + plugin.Version + "," + plugin.ProcessorId.ToString() + ")");
        }

        public void Delete(int taskProcessorId, string type){
            // Matches rows linked to the given processor whose type equals type, ignoring case and
            // surrounding spaces. Save is called even when nothing matched.
            var tskPlugins = _dbContext.TaskPlugins.Where(tskPlugin => (tskPlugin.TaskProcessor.Id == taskProcessorId) && (tskPlugin.TaskType.Trim().ToLower() == type.Trim().ToLower()));
            foreach (var taskPlugin in tskPlugins)
            {
                _dbContext.TaskPlugins.DeleteOnSubmit(taskPlugin);
            }
            this.Save("Delete(" + taskProcessorId.ToString() + ", " + type + ")");
        }

        /// <summary>
        /// Submits all pending changes on the shared context. A failure is logged together with
        /// callingMethod and is not rethrown, so callers cannot tell that the save failed.
        /// </summary>
        public void Save(string callingMethod)
        {
            // Save changes to the database
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                _Log.Error("Save(): An exception occured updating the database from " + callingMethod, ex);
            }
        }

        /// <summary>
        /// Returns a negative, zero or positive value, as a comparer does. For "1.10" against "1.9"
        /// the first parts are equal and 10 &gt; 9, so "1.10" is greater, unlike in plain string
        /// order. A missing part counts as "0", so "1.2" equals "1.2.0", and null is treated as an
        /// empty string.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            var x = (a ?? "").Split('.');
            var y = (b ?? "").Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                string p = i < x.Length ? x[i].Trim() : "0";
                string q = i < y.Length ? y[i].Trim() : "0";
                long m;
                long n;
                int c;
                if (long.TryParse(p, out m) && long.TryParse(q, out n))
                {
                    c = m.CompareTo(n);
                }
                else
                {
                    // If either part is not a whole number, the parts are compared as
                    // culture-sensitive strings; for example, "2a" against "10" compares "2" with
                    // "1" as text, so "2a" is greater.
                    c = string.Compare(p, q);
                }
                if (c != 0)
                {
                    return c;
                }
            }
            return 0;
        }

        public void Dispose()
        {
            // Disposes the context whichever constructor supplied it.
            _dbContext.Dispose();
        }
    }
}
