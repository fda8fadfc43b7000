/*
 * Supplies status flags for each row of a task processor list. Each method takes an index into
 * TaskProcessors so a view can test row i while it loops, and an index out of range throws from
 * the list indexer. The time checks compare the last check-in against local DateTime.Now.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class AllTaskServersViewModel
    {
        public List<TaskProcessor> TaskProcessors { get; set; }

        /// <summary>
        /// A processor that doesn't need a token is never flagged. Otherwise the result is true if
        /// the user doesn't exist, the user or login is empty, or the login contains the
        /// case-sensitive text "Expired".
        /// </summary>
        public bool IsBIM360MissingOrExpired(int i)
        {
            if (!TaskProcessors[i].NeedsBIM360Token)
            {
                return false;
            }
            return
                !TaskProcessors[i].BIM360UserExists ||
                string.IsNullOrEmpty(TaskProcessors[i].BIM360User) ||
                string.IsNullOrEmpty(TaskProcessors[i].BIM360Login) ||
                TaskProcessors[i].BIM360Login.Contains("Expired");
        }

        /// <summary>
        /// A processor with no check-in counts as overdue. Elapsed time is floored to whole days,
        /// so 23.9 hours gives 0 (false) and 25 hours gives 1 (true).
        /// </summary>
        public bool HasTaskServerNotCheckedInADay(int i)
        {
            if (!TaskProcessors[i].DateLastCheckedIn.HasValue)
            {
                return true;
            }

            if (TaskProcessors[i].DateLastCheckedIn.HasValue)
            {
                return Math.Floor((DateTime.Now - TaskProcessors[i].DateLastCheckedIn.Value).TotalDays) >= 1;
            }

            return false;
        }

        /// <summary>
        /// Unlike the daily check, a missing check-in returns false here. Elapsed time is floored
        /// to whole hours, so 59 minutes gives false and 61 minutes gives true.
        /// </summary>
        public bool HasTaskServerNotCheckedInAnHour(int i)
        {
            if (!TaskProcessors[i].DateLastCheckedIn.HasValue)
            {
                return false;
            }

            return Math.Floor((DateTime.Now - TaskProcessors[i].DateLastCheckedIn.Value).TotalHours) >= 1;
        }
    }
}
