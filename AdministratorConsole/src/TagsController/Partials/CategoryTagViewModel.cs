/*
 * Pairs one tag category with one tag for a partial view; the constructor stores both exactly as
 * given.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TagsController.Partials
{
    public class CategoryTagViewModel
    {
        public CategoryTagViewModel(TagCategory tagCategory, Tag tag)
        {
            TagCategory = tagCategory;
            Tag = tag;
        }

        public TagCategory TagCategory { get; set; }

        public Tag Tag { get; set; }
    }
}
