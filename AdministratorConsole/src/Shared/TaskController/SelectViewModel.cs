namespace AdministratorConsole.Models.Shared.TaskController
{
    /// <summary>
    /// Base of the pages that ask the user to pick an item (a project, a task) before going on.
    /// </summary>
    public class SelectViewModel
    {
        public string Message { get; set; }
    }
}
