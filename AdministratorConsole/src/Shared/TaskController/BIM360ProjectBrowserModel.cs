/*
 * Holds a project id, an OAuth user and task action parameters; hubs, target and OauthId can be
 * set only within the same assembly.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.Shared.TaskController
{
    public class BIM360ProjectBrowserModel
    {
        public BIM360ProjectBrowserModel()
        {
            // Starts empty so parameters can be added without a null check; Hubs stays null until
            // assigned.
            TaskActionParameters = new Dictionary<string, string>();
        }

        public string ProjectId { get; set; }

        public string OAuthUser { get; set; }

        public Dictionary<string, string> TaskActionParameters { get; set; }

        public Dictionary<string, IList<KeyValuePair<string, string>>> Hubs { get; internal set; }

        public string Target { get; internal set; }

        public int OauthId { get; internal set; }
    }
}
