using System.Collections.Generic;

namespace AdministratorConsole.Models.Shared.CustomTaskConfig
{
    /// <summary>
    /// The input parameters of one task schedule, keyed by their cleaned names.
    /// </summary>
    public class TaskConfigParameterModel : Dictionary<string, TaskParameterModel>
    {
        public TaskConfigParameterModel(string taskName)
        {
            TaskName = taskName;
        }

        public string TaskName { get; }
    }
}
