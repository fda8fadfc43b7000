/*
 * Gives one id and optional name entry for a task type list box.
 */
namespace AdministratorConsole.Models.TaskManagementController
{
    public class TaskTypeListBoxViewModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
    }
}
