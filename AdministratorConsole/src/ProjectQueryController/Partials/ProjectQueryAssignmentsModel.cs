/*
 * Defines the data for showing and posting project assignments under an index name. The display
 * model gives each project's name, id, active flag and custom fields, while the posted form
 * carries only the id and the flag.
 */
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.ProjectQueryController.Partials
{
    public class ProjectQueryAssignmentsModel
    {
        public string IndexName { get; set; }
        public List<ProjectQueryAssignment> Assignments { get; set; }
    }

    public class ProjectQueryAssignment
    {
        public string ProjectName { get; set; }
        public int ProjectId { get; set; }
        public bool IsActive { get; set; }
        public string CustomFields { get; set; }
    }

    public class ProjectQueryAssignmentPost
    {
        public int ProjectId { get; set; }
        public bool IsActive { get; set; }
    }
}
