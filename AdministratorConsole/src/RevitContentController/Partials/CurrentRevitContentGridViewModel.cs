using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.RevitContentController.Partials
{
    /// <summary>
    /// Builds the Revit content grid rows. It pairs each content item with its project when one
    /// matches, and wraps it alone otherwise.
    /// </summary>
    public class CurrentRevitContentGridViewModel
    {
        /// <summary>
        /// Filled once in the constructor and handed out as is by RevitContentWrappers, so callers
        /// can change the same list.
        /// </summary>
        private readonly List<RevitContentWrapper> _revitContentWrappers = new List<RevitContentWrapper>();

        public CurrentRevitContentGridViewModel(IList<Project> projects, IList<RevitContent> revitContents)
        {
            foreach (RevitContent revitContent in revitContents)
            {
                Project project = null;
                
                // Items with a null or empty ProjectId skip the lookup, so the projects list is
                // only read when needed.
                if (!string.IsNullOrEmpty(revitContent.ProjectId))
                {
                    // Matches on ExternalId; with duplicates the first project in list order wins,
                    // and a null projects list throws here.
                    project = projects.FirstOrDefault(p => p.ExternalId == revitContent.ProjectId);
                }

                // No match falls back to the project-less wrapper, so every content item gets
                // exactly one row, in input order.
                if (project != null)
                {
                    _revitContentWrappers.Add(new RevitContentWrapper(project, revitContent));
                }
                else
                {
                    _revitContentWrappers.Add(new RevitContentWrapper(revitContent));
                }
            }
        }

        public IList<RevitContentWrapper> RevitContentWrappers
        {
            get
            {
                return _revitContentWrappers;
            }
        }
    }
}
