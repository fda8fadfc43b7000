using System;
using System.Data.SqlTypes;

namespace Dalrafen.SkyScraperApiProxy
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// The "no date" value; the smallest date the database keeps.
        /// </summary>
        public static DateTime MinDateTime() => SqlDateTime.MinValue.Value;

        /// <summary>
        /// Initial scan date of a new project, so that every model counts as changed since it.
        /// </summary>
        public static DateTime MinInitalScan() => MinDateTime();

        /// <summary>
        /// e.g. "1.5 hours", "2.0 mins", "12.3 seconds".
        /// </summary>
        public static string ToNiceString(TimeSpan ts)
        {
            if (ts.TotalDays > 1.0)
                return ts.TotalDays.ToString("F1") + " days";
            if (ts.TotalHours > 1.0)
                return ts.TotalHours.ToString("F1") + " hours";
            if (ts.TotalMinutes > 1.0)
                return ts.TotalMinutes.ToString("F1") + " mins";
            return ts.TotalSeconds.ToString("F1") + " seconds";
        }
    }
}
