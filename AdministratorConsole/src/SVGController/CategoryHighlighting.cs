/*
 * Describes one highlight group: a type, a category and a color applied to a list of instance ids,
 * which starts empty rather than null.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.SVGController
{
    public class CategoryHighlighting
    {
        public CategoryHighlighting()
        {
            InstanceIds = new List<string>();
        }

        public string Type { get; set; }

        public string Category { get; set; }

        public string Color { get; set; }

        public IList<string> InstanceIds { get; set; }
    }
}
