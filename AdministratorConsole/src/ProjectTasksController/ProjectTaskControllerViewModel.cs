namespace AdministratorConsole.Models.ProjectTasksController
{
    /// <summary>
    /// Shared base for the task schedule pages of one project.
    /// </summary>
    public class ProjectTaskControllerViewModel : ProjectControllerViewModel
    {
    }
}
