/*
 * Carries one model event for a report: model id, event type, notes, creation date, schedule hours
 * and minutes as strings, a time offset and an external project id.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class ReportModelEventModel
    {
        public int ModelId { get; set; }
        public string EventType { get; set; }
        public string Notes { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ScheduleHours { get; set; }
        public string ScheduleMinutes { get; set; }
        public string TimeOffset { get; set; }
        public string ExternalProjectId { get; set; }        
    }
}
