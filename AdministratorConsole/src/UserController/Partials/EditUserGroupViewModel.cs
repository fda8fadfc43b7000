/*
 * Carries only the id and name of a user group being edited.
 */
using System.Web;

namespace AdministratorConsole.Models.UserController.Partials
{
  public  class EditUserGroupViewModel
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
    }
}
