using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskTemplateController
{
    /// <summary>
    /// Shared base for the task template pages. The user starts null and must be filled before use.
    /// </summary>
    public class TaskTemplateControllerViewModel
    {
        public RevitUser CurrentUser { get; set; }
        public LicenseType LicenseType { get; set; }
    }
}
