/*
 * Holds a single trigger URL string for a view to render.
 */
namespace AdministratorConsole.Models.TaskController.Partials
{
    public class GeneralTriggerViewModel
    {
        public string TriggerUrl { get; set; }
    }
}
