using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Core.Models.DB
{
    public partial class TaskSchedule
    {
        /// <summary>
        /// Name of the schedule's project, filled by the repository; it is not a column.
        /// </summary>
        public string ProjectName { get; set; }

        public string TaskTypeName
        {
            get
            {
                return TaskType;
            }
        }

        /// <summary>
        /// The parameters a user may change when launching the schedule: its customizable
        /// parameters, each offered with its stored value as the default.
        /// </summary>
        public IList<TaskScheduleInputParameter> TaskInputParameters
        {
            get
            {
                return TaskScheduleParameters
                    .Where(p => p.IsCustomizable)
                    .Select(p => new TaskScheduleInputParameter { Name = p.Name, DisplayName = p.Name, ParameterDefault = p.Value })
                    .ToList();
            }
        }

        public bool HasCustomizableParameter()
        {
            return TaskScheduleParameters.Any(p => p.IsCustomizable);
        }
    }
}
