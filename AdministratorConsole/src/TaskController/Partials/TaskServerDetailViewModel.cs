using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskController.Partials
{
    /// <summary>
    /// One task server's details, shown to the signed-in user.
    /// </summary>
    public class TaskServerDetailViewModel
    {
        public RevitUser CurrentUser { get; set; }
        public TaskProcessor TaskProcessor { get; set; }
    }
}
