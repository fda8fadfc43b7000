using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;

namespace TaskActionAPI
{
    /// <summary>
    /// Loads the post-task actions from the plug-in folder once per process (static), and reads a
    /// task definition's action parameters.
    /// </summary>
    public class TaskActionService
    {
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Dictionary<string, ITaskActionProcessor> _actions = new Dictionary<string, ITaskActionProcessor>(StringComparer.OrdinalIgnoreCase);

        private readonly string _connectionString;

        public TaskActionService(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>The folder the plug-ins were loaded from, as given.</summary>
        public static string PluginFolder { get; private set; }

        /// <summary>
        /// Loads every public ITaskActionProcessor of the folder's assemblies, keyed by GetName().
        /// </summary>
        public static void LoadActionPlugins(string folder)
        {
            PluginFolder = folder;
            // The setting is written with Windows separators and a trailing backslash.
            string directory = folder.TrimEnd('\\', '/');

            lock (_actions)
            {
                foreach (string file in Directory.GetFiles(directory, "*.dll"))
                {
                    Type[] types;
                    try
                    {
                        types = Assembly.LoadFrom(file).GetExportedTypes();
                    }
                    catch (Exception ex)
                    {
                        _Log.Debug("Skipping " + file + ": " + ex.Message);
                        continue;
                    }

                    foreach (Type type in types.Where(t => t.IsClass && !t.IsAbstract && typeof(ITaskActionProcessor).IsAssignableFrom(t)))
                    {
                        try
                        {
                            var action = (ITaskActionProcessor)Activator.CreateInstance(type);
                            _actions[action.GetName()] = action;
                            _Log.Info("Loaded post task action: " + action.GetName() + " (" + type.FullName + ")");
                        }
                        catch (Exception ex)
                        {
                            _Log.Error("Unable to load post task action " + type.FullName, ex);
                        }
                    }
                }
            }
        }

        public static int GetActionCount()
        {
            return _actions.Count;
        }

        /// <summary>The loaded action of that name (ignoring case), or null.</summary>
        public static ITaskActionProcessor GetActionByName(string name)
        {
            ITaskActionProcessor action;
            return name != null && _actions.TryGetValue(name, out action) ? action : null;
        }

        /// <summary>The action parameters of a task definition (schedule), by parameter name.</summary>
        public Dictionary<string, string> GetTaskActionParameterDictionary(int taskScheduleId)
        {
            var parameters = new Dictionary<string, string>();

            using (var connection = new SqlConnection(_connectionString))
            using (var command = new SqlCommand("SELECT ParameterName, ParameterValue FROM dbo.TaskActionParameter WHERE TaskScheduleId = @TaskScheduleId", connection))
            {
                command.Parameters.AddWithValue("@TaskScheduleId", taskScheduleId);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        parameters[reader.GetString(0)] = reader.IsDBNull(1) ? null : reader.GetString(1);
                    }
                }
            }

            return parameters;
        }
    }
}
