/*
 * Holds a project's server models for the model-events page and fills the hour and minute lists
 * used by the schedule pickers.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ProjectController
{
    public class ModelEventsModel
    {
        public ModelEventsModel()
        {
            ScheduleHours = new List<string>();
            // Hours run from "0" to "23" and minutes from "0" to "59", without zero padding, so
            // five is "5", not "05".
            for (int hour = 0; hour < 24; hour++)
            {
                ScheduleHours.Add(hour.ToString());
            }

            ScheduleMinutes = new List<string>();
            for (int minute = 0; minute < 60; minute++)
            {
                ScheduleMinutes.Add(minute.ToString());
            }
        }

        public Project CurrentProject { get; set; }
        public List<RevitServerModel> Models { get; set; }
        public IList<string> ScheduleHours { get; set; }
        public IList<string> ScheduleMinutes { get; set; }
    }
}
