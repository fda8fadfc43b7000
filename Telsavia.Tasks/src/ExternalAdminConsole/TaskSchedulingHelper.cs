/*
 * Computes the earliest future run time of a scheduled task from a comma-separated list of days.
 * Each entry yields zero or more candidate times: monthly entries are day numbers, and other
 * schedule types treat entries as weekday names. Weekly, 2weeks and 3weeks schedules anchor on the
 * starting date. Every candidate takes the given hour and minute. The smallest candidate is
 * returned, or null when none was produced. The current time is passed in as nowDate rather than
 * read from the clock, so results are reproducible for a given input.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks.ExternalAdminConsole
{
    public class TaskSchedulingHelper
    {
        /// <summary>
        /// Calculates the next run time of a scheduled task.
        /// </summary>
        /// <param name="scheduleType">Scheudle Type can be Weekly(1), 2Weeks(2), 3Weeks(3) (dow) or Monthly</param>
        /// <param name="daysOfWeek">daysOfWeek provided as a string</param>
        /// <param name="starting">Starting should only apply to weekly(1), 2Weeks(2), 3Weeks(3)</param>
        /// <param name="hour">Hour in day</param>
        /// <param name="min">Min in hour</param>
        /// <param name="nowDate">Current date and time</param>
        public static DateTime? GetNextRunTime(string scheduleType, string daysOfWeek, string starting, int hour, int min, DateTime nowDate)
        {
            var retval = new List<DateTime>();
            // A null or empty day list produces no candidates, so the method returns null.
            if (!string.IsNullOrEmpty(daysOfWeek))
            {
                foreach (var dow in daysOfWeek.Split(',').Select(dow => dow.Trim()))
                {
                    if (scheduleType.Equals("monthly", StringComparison.OrdinalIgnoreCase))
                    {
                        var nowDay = nowDate.Day;
                        var nowMonth = nowDate.Month;
                        var nowYear = nowDate.Year;

                        int valueSelected;
                        try
                        {
                            // An entry that is not an integer is logged and skipped. The other
                            // entries are still evaluated.
                            valueSelected = int.Parse(dow);
                        }
                        catch (Exception)
                        {
                            _log.Info("Unable to parse day in month for task estimations: " + dow);
                            continue;
                        }

                        DateTime dateSuggested;
                        var daysInMonth = DateTime.DaysInMonth(nowYear, nowMonth);

                        // A day past the month's end is clamped to the last day, so 31 in a 30-day
                        // month runs on day 30. A value equal to the month length takes the else
                        // branch, which gives the same day.
                        if (daysInMonth > valueSelected)
                        {
                            dateSuggested = (new DateTime(nowYear, nowMonth, valueSelected)).Date + new TimeSpan(hour, min, 0);
                        }
                        else
                        {
                            dateSuggested = (new DateTime(nowYear, nowMonth, daysInMonth)).Date + new TimeSpan(hour, min, 0);
                        }

                        if (dateSuggested > nowDate)
                        {
                            retval.Add(dateSuggested);
                        }
                        else
                        {
                            // When this month's run time is already past, the same clamped day is
                            // taken in the next month. Starting from day 1 before AddMonths keeps
                            // the month step from being shortened by the current day.
                            var followingMonth = new DateTime(nowYear, nowMonth, 1).AddMonths(1);
                            var daysForFollowingMonth = DateTime.DaysInMonth(followingMonth.Year, followingMonth.Month);
                            if (daysForFollowingMonth > valueSelected)
                            {
                                retval.Add((new DateTime(followingMonth.Year, followingMonth.Month, valueSelected)).Date + new TimeSpan(hour, min, 0));
                            }
                            else
                            {
                                retval.Add((new DateTime(followingMonth.Year, followingMonth.Month, daysForFollowingMonth)).Date + new TimeSpan(hour, min, 0));
                            }
                        }
                    }
                    else
                    {
                        // Entries that the helper cannot turn into a weekday are skipped without
                        // logging.
                        var curDayOfWeek = DateTimeHelper.GetDayOfWeek(dow);
                        if (curDayOfWeek.HasValue)
                        {
                            // The starting string is parsed on every weekday entry. Its time of
                            // day is dropped and replaced by the given hour and minute.
                            var dateSuggested = DateTime.Parse(starting).Date + new TimeSpan(hour, min, 0);

                            if (scheduleType.Equals("weekly", StringComparison.OrdinalIgnoreCase))
                            {
                                // Once the start has passed, weekly runs ignore the anchor. If
                                // today is the chosen weekday and the run time is still ahead, the
                                // run is today. Otherwise the search begins tomorrow, so a time
                                // already passed today moves to the next matching weekday.
                                if (dateSuggested < nowDate)
                                {
                                    if (curDayOfWeek == nowDate.DayOfWeek)
                                    {
                                        if (nowDate.Date + new TimeSpan(hour, min, 0) > nowDate)
                                        {
                                            retval.Add(nowDate.Date + new TimeSpan(hour, min, 0));
                                        }
                                        else
                                        {
                                            retval.Add(DateTimeHelper.GetNextWeekday(nowDate.AddDays(1), curDayOfWeek.Value).Date + new TimeSpan(hour, min, 0));
                                        }
                                    }
                                    else
                                    {
                                        retval.Add(DateTimeHelper.GetNextWeekday(nowDate.AddDays(1), curDayOfWeek.Value).Date + new TimeSpan(hour, min, 0));
                                    }
                                }
                                else
                                {
                                    // A start still in the future anchors the search, so no run is
                                    // produced before that start.
                                    retval.Add(DateTimeHelper.GetNextWeekday(dateSuggested, curDayOfWeek.Value).Date + new TimeSpan(hour, min, 0));
                                }
                            }
                            else
                            {
                                // This is the anchor for every non-weekly, non-monthly type.
                                // Schedule types other than 2weeks and 3weeks only ever get this
                                // anchor, and only when it is not in the past.
                                var updateDateSuggested = DateTimeHelper.GetNextWeekday(dateSuggested, curDayOfWeek.Value).Date + new TimeSpan(hour, min, 0);
                                // A start still ahead is itself the first run, even beyond the
                                // three weeks checked below.
                                if (updateDateSuggested >= nowDate) { retval.Add(updateDateSuggested); }
                                // Three consecutive weeks from now are probed. A 14- or 21-day
                                // cycle whose anchor is in the past has a matching occurrence
                                // within that window.
                                for (var i = 0; i < 3; i++)
                                {
                                    //starting with nowdate add week upto 3 weeks to see if the matching dayofweek falls into the possible scenarios
                                    var loopDate = DateTimeHelper.GetNextWeekday(nowDate.AddDays(i * 7), curDayOfWeek.Value).Date + new TimeSpan(hour, min, 0);
                                    if (loopDate < nowDate)
                                    {
                                        loopDate = DateTimeHelper.GetNextWeekday(nowDate.AddDays((i * 7) + 1), curDayOfWeek.Value).Date + new TimeSpan(hour, min, 0); //next working date is 1 day ahead as current date is passed current time
                                    }

                                    if (scheduleType.Equals("2weeks", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // A probe date counts only if it is on or after the anchor
                                        // and a whole number of cycles away. With an anchor on a
                                        // Monday, Mondays 0, 14 or 28 days later match for 2weeks,
                                        // but 7 or 21 days later do not.
                                        if (loopDate.Date >= updateDateSuggested.Date && ((loopDate.Date - updateDateSuggested.Date).TotalDays % 14) == 0) { retval.Add(loopDate); }
                                    }
                                    else if (scheduleType.Equals("3weeks", StringComparison.OrdinalIgnoreCase))
                                    {
                                        if (loopDate.Date >= updateDateSuggested.Date && ((loopDate.Date - updateDateSuggested.Date).TotalDays % 21) == 0) { retval.Add(loopDate); }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Candidates from all entries are pooled, so the nearest run across every listed day
            // wins.
            if (retval.Count > 0)
            {
                return retval.Min();
            }

            return null;
        }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
