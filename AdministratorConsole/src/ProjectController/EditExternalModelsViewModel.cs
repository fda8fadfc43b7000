/*
 * Holds the external models listed for editing on a project.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ProjectController
{
    public class EditExternalModelsViewModel : ProjectControllerViewModel
    {
        public IList<ExternalRevitModel> ExternalRevitModels { get; set; }
    }
}
