/*
 * Defines one metadata mapping row, with its source, from and to fields, a condition and a static
 * value, plus a value and display name pair for source choices.
 */
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class ProjectMetadataMappingItemModel
    {
        public string Id { get; set; }
        public string Source { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Condition { get; set; }
        public string StaticValue { get; set; }
    }

    public class ProjectMetadataMappingSourceModel
    {
        public string DisplayName { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// The value comes first and the display name second.
        /// </summary>
        public ProjectMetadataMappingSourceModel(string value, string displayName)
        {
            this.DisplayName = displayName;
            this.Value = value;
        }
    }
}
