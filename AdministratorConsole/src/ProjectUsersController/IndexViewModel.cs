/*
 * Holds the users and user groups assigned to the current project and passes them to the project
 * users partial model. The same list references go to that model, so a change made through either
 * model shows in both.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.ProjectUsersController.Partials;

namespace AdministratorConsole.Models.ProjectUsersController
{
    public class IndexViewModel : ProjectControllerViewModel
    {
        /// <summary>
        /// Both lists start empty rather than null, so they can be read and added to right away.
        /// </summary>
        public IndexViewModel()
        {
            AssignedUsers = new List<RevitUser>();
            AssignedUserGroups = new List<UserGroup>();
        }
        public List<RevitUser> AssignedUsers { get; set; }
        public List<UserGroup> AssignedUserGroups { get; set; }

        public ProjectUsersViewModel GetProjectUsersViewModel()
        {
            return new ProjectUsersViewModel() { CurrentProject = CurrentProject, RevitUsers = AssignedUsers, UserGroups = AssignedUserGroups };
        }
    }
}
