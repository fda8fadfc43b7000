using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models
{
    /// <summary>
    /// A tag as the tag filter lists it: ordered by its category, then by value.
    /// </summary>
    public class TagLayout
    {
        public TagLayout(Tag tag)
        {
            Id = tag.Id;
            Value = tag.Value;
            SequenceNo = tag.TagCategoryId;
        }

        public int Id { get; }
        public string Value { get; }
        public int SequenceNo { get; }

        public override string ToString()
        {
            return Value;
        }
    }
}
