/*
 * Builds the configuration view of one task schedule. The constructor rejects a null schedule,
 * keeps the schedule and its schedule parameters, and wraps each input parameter in a
 * TaskParameterModel keyed by its cleaned name. It then asks the project plugin service for all
 * plugins to set the Aconex license flag.
 */
using System;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Core.Services;
using System.Data.Linq;
using System.Linq;

namespace AdministratorConsole.Models.Shared.CustomTaskConfig
{
    public class TaskConfigurationModel
    {

        /// <summary>
        /// The task schedule
        /// </summary>
        public TaskSchedule TaskSchedule { get; set; }

        public string ProjectId { get; set; }
        /// <summary>
        /// The task parameters
        /// </summary>
        public TaskConfigParameterModel Parameters { get; set; }

        public EntitySet<TaskScheduleParameter> ScheduleParameters { get; set; }

        public bool HasAconexLicense { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="TaskConfigurationModel"/> class.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public TaskConfigurationModel(TaskSchedule schedule)
        {
            if (schedule == null)
            {
                throw new ArgumentNullException("schedule");
            }

            //set the task schedule
            TaskSchedule = schedule;
            // Holds the schedule's own EntitySet, not a copy.
            ScheduleParameters = schedule.TaskScheduleParameters;

            Parameters = new TaskConfigParameterModel(schedule.Name);

            //set the parameters
            foreach (var param in schedule.TaskInputParameters)
            {                
                // Entries are keyed by CleanedName, so lookups into Parameters must use cleaned
                // names.
                Parameters.Add(param.CleanedName, new TaskParameterModel(param, schedule));
            }

            var projectId = DatabaseConnectionStrings.DatabaseConnectionString;
            var pluginservice = new ProjectPluginService(projectId);
            
            // If no plugin list is returned, HasAconexLicense is false; otherwise it is true only
            // when some plugin's Name exactly equals "Aconex", compared case-sensitively.
            var plugins = pluginservice?.GetAllProjectPlugins();

            //check for Aconex License
            HasAconexLicense = plugins != null && plugins.Any(p => p.Name == "Aconex");
        }

    }
}
