/*
 * Carries tag-filter view state and turns the tag list into an ordered, comma-separated string.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.Shared.MenuNavigation
{
    public class TagFilterModel
    {
        public bool ShowManageTags { get; set; }
        public string SelectedTag { get; set; } = string.Empty;
        public bool ShowSearch { get; set; }
        public List<Tag> Tags { get; set; } = new List<Tag>();
        /// <summary>
        /// Builds a new list of layouts from Tags on every read.
        /// </summary>
        public List<TagLayout> TagLayaouts => Tags.Select(t => new TagLayout(t)).ToList();
        /// <summary>
        /// Sorts by SequenceNo, then Value, and joins the layouts' ToString results; with no tags
        /// it gives an empty string.
        /// </summary>
        public string ProjectTags =>
            string.Join(",", TagLayaouts.OrderBy(t => t.SequenceNo)
                .ThenBy(t => t.Value).Select(t => t.ToString()));
    }
}
