/*
 * Backs a date choice with an optional project tag filter, and turns the selected tag ids into a
 * comma-separated string and display text. The constructor that is used decides whether the tag
 * selector shows. Only the second constructor fills the tag lists, so call the text and index
 * methods only after it, because the first leaves both lists null.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace AdministratorConsole.Models.Shared
{
    public class TaskTimelineOverviewSelectViewModel
    {

        public TaskTimelineOverviewSelectViewModel(DateTime selectedDate)
        {
            SelectedDate = selectedDate;
            ProjectSelectVisible = false;
        }

        public TaskTimelineOverviewSelectViewModel(DateTime selectedDate, IList<Tag> projectTags, IList<int> selectedProjectTags)
        {
            SelectedDate = selectedDate;
            ProjectTags = projectTags;
            SelectedProjectTags = selectedProjectTags;
            ProjectSelectVisible = true;
        }

        public DateTime SelectedDate { get; set; }
        public bool ProjectSelectVisible { get; set; }
        public IList<Tag> ProjectTags { get; set; }
        public IList<int> SelectedProjectTags { get; set; }

        public string SelectedProjectTagsString()
        {
            return string.Join(",", SelectedProjectTags.Select(p => p.ToString()));
        }
        public string GetProjectSelectText()
        {
            // An empty selection or an empty tag list means no filter, which is shown as every
            // tag.
            if (SelectedProjectTags.Count == 0 || ProjectTags.Count == 0)
            {
                return "All Project Tags";
            }

            // Tags keep their ProjectTags order, e.g. selecting ids 3 and 7 yields their values
            // joined by a comma. Selected ids with no matching tag are skipped.
            return string.Join(",", ProjectTags.Where(pt => SelectedProjectTags.Contains(pt.Id)).Select(pt => pt.Value));
        }

        /// <summary>
        /// Tells whether the option with this id is selected. Id -1 is the all-tags entry, which
        /// counts as selected when there is no filter, and otherwise only if -1 itself is in the
        /// selection.
        /// </summary>
        public bool GetSelectedServerIndex(int projectTagId)
        {
            if (projectTagId == -1)
            {
                if (SelectedProjectTags.Count == 0 || ProjectTags.Count == 0)
                {
                    return true;
                }
            }

            return SelectedProjectTags.Contains(projectTagId);
        }
    }
}
