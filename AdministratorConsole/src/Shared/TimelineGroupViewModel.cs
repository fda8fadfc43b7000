/*
 * Describes one timeline group, with lower-case property names kept exactly as written.
 */
using System.Web.UI.WebControls;

namespace AdministratorConsole.Models.Shared
{
    public class TimelineGroupViewModel
    {
        public int id { get; set; }
        public string content { get; set; }
        public bool onlyOnChange { get; set; }
        public bool otherProject { get; set; }
        public int order { get; set; }
    }
}
