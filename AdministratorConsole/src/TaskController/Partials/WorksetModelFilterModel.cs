/*
 * Holds the workset names for one model in a project; Sets starts empty, so callers can add names
 * at once.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class WorksetModelFilterModel
    {
        public WorksetModelFilterModel()
        {
            Sets = new List<string>();
        }

        public string projectId { get; set; }
        public int modelId { get; set; }

        public List<string> Sets { get; set; }
    }
}
