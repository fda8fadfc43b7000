using AdministratorConsole.Models.ProjectController;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model
{
    /// <summary>
    /// The SpacePlanningViewModel inherits from MainViewModel and encapsulates the data
    /// that you want to expose to the View
    /// </summary>
    public class SpacePlanningViewModel : MainViewModel
    {
    }
}
