using System;

namespace AdministratorConsole.Models.Shared
{
    /// <summary>
    /// One item of a timeline, in the group whose id it names.
    /// </summary>
    public class TimelineItemViewModel
    {
        public int id { get; set; }
        public int group { get; set; }
        public string content { get; set; }
        public DateTime start { get; set; }
        public DateTime? end { get; set; }
        public string className { get; set; }
        public string title { get; set; }
    }
}
