/*
 * Carries an office's id and name for an edit form.
 */
using AdministratorConsole.Core.Models.DB;
using System.Web;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class EditOfficeViewModel
    {
        public int OfficeId { get; set; }

        public string OfficeName { get; set; }
    }
}
