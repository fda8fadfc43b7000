/*
 * Describes a posted update setting which projects, by id, are active for a named table, and the
 * assignment list stays null until it is bound.
 */
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.ProjectQueryController.Partials
{
    public class UpdateProjectAssignmentsModel
    {
        public string TableName { get; set; }

        public List<UpdateProjectAssignmentModel> Assignments { get; set; }
    }

    public class UpdateProjectAssignmentModel
    {
        public int ProjectId { get; set; }

        public bool IsActive { get; set; }
    }
}
