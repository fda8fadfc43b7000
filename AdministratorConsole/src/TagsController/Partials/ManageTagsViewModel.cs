/*
 * Feeds the tag management view. It counts and lists tags per category, builds a CSS selector list
 * covering every category container, and renders color option elements with the current color
 * preselected.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TagsController.Partials
{
    public class ManageTagsViewModel
    {
        public IList<TagCategory> TagCategories { get; set; }

        public IList<Tag> Tags { get; set; }

        public int GetCategoryTagCount(int tagCategoryId)
        {
            return Tags.Count(t => t.TagCategoryId == tagCategoryId);
        }

        public IList<Tag> GetCategoryTags(int tagCategoryId)
        {
            // Sorted by Value with the default string comparer.
            return Tags.Where(t => t.TagCategoryId == tagCategoryId).OrderBy(t => t.Value).ToList();
        }

        public string GetSortableList()
        {
            var categoryTagsContainers = new List<string>();
            foreach (var tagCategory in TagCategories)
            {
                // For categories with Ids 3 and 7 this gives "#category-tags-container_3,
                // #category-tags-container_7"; with no categories it gives an empty string.
                categoryTagsContainers.Add($"#category-tags-container_{tagCategory.Id}");
            }
            return string.Join(", ", categoryTagsContainers);
        }

        public string GetCategoryColorOption(string tagCategoryColor, string colorValue, string colorName)
        {
            // The match ignores case, so "#FF0000" against "#ff0000" adds selected="selected".
            if (tagCategoryColor.Equals(colorValue, System.StringComparison.OrdinalIgnoreCase))
            {
                return $"<option value=\"{colorValue}\" selected=\"selected\">{colorName}</option>";
            }

            return $"<option value=\"{colorValue}\">{colorName}</option>";
        }
    }
}
