using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectUsersController.Partials
{
    /// <summary>
    /// The users and user groups assigned to a project.
    /// </summary>
    public class ProjectUsersViewModel
    {
        public Project CurrentProject { get; set; }
        public List<RevitUser> RevitUsers { get; set; }
        public List<UserGroup> UserGroups { get; set; }
    }
}
