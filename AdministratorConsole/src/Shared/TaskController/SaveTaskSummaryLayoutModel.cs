/*
 * Model holding a single settable project id.
 */
namespace AdministratorConsole.Models.Shared.TaskController
{
    public class SaveTaskSummaryLayoutModel
    {
        public string ProjectId { get; set; }
    }
}
