/*
 * Supplies a project's worksets to an editor view. It treats "all" and "none" as special entries
 * in AllWorksets, matched without regard to case. The constructor sets up the three lists so the
 * derived properties work on a new instance. Models is not set there and stays null until code in
 * the same assembly assigns it.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class WorksetsEditorViewModel
    {
        public WorksetsEditorViewModel()
        {
            SelectedWorksets = new List<string>();
            AllWorksets = new List<string>();
            ModelWorksets = new List<WorksetModelFilterModel>();
        }

        public Project Project { get; set; }
        public string Worksets { get; set; }
        public IList<string> SelectedWorksets { get; set; }
        public IList<string> AllWorksets { get; set; }

        /// <summary>
        /// Both flags scan AllWorksets on each read, matching the reserved word ignoring case, so
        /// "ALL" and "None" also count.
        /// </summary>
        public bool ContainsAll { get { return AllWorksets.Any(w => w.Equals("all", System.StringComparison.OrdinalIgnoreCase)); } }
        public bool ContainsNone { get { return AllWorksets.Any(w => w.Equals("none", System.StringComparison.OrdinalIgnoreCase)); } }

        public IList<string> NamedWorksets
        {
            get
            {
                // Builds a new list on each read. It drops the reserved entries and sorts by the
                // lowercase name. For example, {"Shared", "ALL", "arch"} gives ["arch", "Shared"].
                return AllWorksets.Where(w => !w.Equals("all", System.StringComparison.OrdinalIgnoreCase) && !w.Equals("none", System.StringComparison.OrdinalIgnoreCase))
                    .OrderBy(w => w.ToLower())
                    .ToList();
            }
        }

        public IList<KeyValuePair<int, string>> Models { get; internal set; }
        public List<WorksetModelFilterModel> ModelWorksets { get; internal set; }
    }
}
