/*
 * Pairs one project with the external model being edited.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController
{
    public class EditExternalModelViewModel
    {
        public Project Project { get; set; }
        public ExternalRevitModel ExternalModel { get; set; }
    }
}
