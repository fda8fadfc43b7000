/*
 * Carries per-project validation results under an index name, with a name, status and message for
 * each project. The list starts empty, so results can be added at once.
 */
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.ProjectQueryController.Partials
{
    public class ProjectValidationListModel
    {
        public ProjectValidationListModel()
        {
            Projects = new List<ProjectValidationModel>();
        }

        public string IndexName { get; set; }
        public List<ProjectValidationModel> Projects { get; set; }
    }

    public class ProjectValidationModel
    {
        public string ProjectName { get; set; }

        public string Status { get; set; }

        public string Message { get; set; }
    }
}
