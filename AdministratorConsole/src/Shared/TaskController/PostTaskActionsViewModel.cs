/*
 * Wraps a list of post-task action names; the constructor keeps the caller's list reference as
 * given.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.Shared.TaskController
{
    public class PostTaskActionsViewModel
    {
        public PostTaskActionsViewModel(IList<string> postTaskActions)
        {
            PostTaskActions = postTaskActions;
        }

        public IList<string> PostTaskActions { get; set; }
    }
}
