/*
 * Supplies an upload view with the current user and lists of roles, projects and companies. The
 * constructor starts each list empty, so reading them yields null only if a setter assigns null.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.UserController
{
    public class UploadViewModel
    {
        public UploadViewModel()
        {
            UserRoles = new List<UserRole>();
            Projects = new List<Project>();
            Companies = new List<Company>();
        }

        public RevitUser CurrentRevitUser { get; set; }

        public List<UserRole> UserRoles { get; set; }

        public List<Project> Projects  { get; set; }

        public List<Company> Companies { get; set; }
    }
}
