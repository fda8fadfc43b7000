/*
 * Holds a single source action string for a partial view about an invalid folder action.
 */
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class InvalidFolderActionViewModel
    {
        public InvalidFolderActionViewModel(string sourceAction) {
            SourceAction = sourceAction;
        }

        public string SourceAction {get;set;}
    }
}
