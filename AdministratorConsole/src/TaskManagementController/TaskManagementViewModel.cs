/*
 * Gives one flat row that joins a project, one of its tasks and a single task parameter with its
 * value.
 */
namespace AdministratorConsole.Models.TaskManagementController
{
    public class TaskManagementViewModel
    {
        public string ProjectName { get; set; }
        public string ProjectExternalId { get; set; }
        public int ProjectId { get; set; }
        public int TaskId { get; set; }
        public string TaskName { get; set; }
        public string TaskType { get; set; }
        public int TaskParameterId { get; set; }
        public string TaskParameter { get; set; }
        public string TaskValue { get; set; }
    }
}
