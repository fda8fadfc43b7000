/*
 * Holds the post-task actions for a page, the entries that disable them and the menu data. It
 * answers, for each action name, whether that action is enabled for secure and for non-secure
 * projects.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.SecurityController
{
    public class PostTaskActionsViewModel
    {
        public PostTaskActionsViewModel()
        {
            DisabledPostTaskActions = new List<DisabledPostTaskAction>();
        }

        public Dictionary<string, string> PostActions { get; set; }

        public IList<string> PostActionsNonSecure { get; set; }

        public IList<DisabledPostTaskAction> DisabledPostTaskActions { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }

        public bool GetIsEnabledSecure(string postActionName)
        {
            // An action is on for secure projects unless a disabled entry matches its name,
            // ignoring case, with IsSecureProject set. An entry flagged only as non-secure leaves
            // it on here.
            return !DisabledPostTaskActions.Any(dpta => dpta.Name.Equals(postActionName, System.StringComparison.OrdinalIgnoreCase) && dpta.IsSecureProject);
        }

        public bool GetIsEnabledNonSecure(string postActionName)
        {
            return !DisabledPostTaskActions.Any(dpta =>
                    dpta.Name.Equals(postActionName, System.StringComparison.OrdinalIgnoreCase) && dpta.IsNonSecureProject);
        }
    }
}
