using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A task definition (a project's task schedule) with its parameters and post-task action.
    /// </summary>
    [Serializable]
    public class WebTaskDefinition
    {
        /// <summary>
        /// When the task runs; the stored schedule option is none, timed or immediate.
        /// </summary>
        public enum ScheduleOptionType
        {
            None,
            Timed,
            Immediate,
            Time = Timed
        }

        /// <summary>The days a weekly schedule may name in DaysOfWeek (comma separated).</summary>
        public static readonly string[] DAYSOFWEEK = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

        /// <summary>The schedule time options of a timed schedule.</summary>
        public static readonly string[] AVAILABLETIMES = { "Weekly", "2Weeks", "3Weeks", "Monthly" };

        public int Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public string Scope { get; set; }
        public string Target { get; set; }
        public string ProjectId { get; set; }
        public ScheduleOptionType ScheduleOption { get; set; }
        public string ScheduleTimeOption { get; set; }
        public string DaysOfWeek { get; set; }
        public string DaysOfMonth { get; set; }
        public bool OnlyOnChange { get; set; }
        public bool ManualLaunchable { get; set; }
        public bool EmailNotification { get; set; }
        public bool AdministratorRequired { get; set; }
        public bool ManualTarget { get; set; }
        public string Notes { get; set; }
        public string TypeName { get; set; }
        public List<WebTaskParameter> Parameters { get; set; }
        public WebTaskPostAction PostAction { get; set; }
    }
}
