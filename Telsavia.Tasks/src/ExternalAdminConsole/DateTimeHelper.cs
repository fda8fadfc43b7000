/*
 * Parses date strings against a fixed list of numeric layouts plus every en-US pattern, converts
 * millisecond epoch values, reports the local zone name, maps day names to DayOfWeek and finds the
 * next given weekday. All members are static and share only the read-only culture and format list,
 * so they need no setup or call order.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Telsavia.Tasks.ExternalAdminConsole
{
    public static class DateTimeHelper
    {
        private static readonly CultureInfo _cultureInfo = new CultureInfo("en-US");
        /// <summary>
        /// The six dash and dot layouts come first and the en-US patterns follow, with duplicates
        /// dropped by Union. ParseExact tries the list in order and takes the first layout that
        /// fits, so "05-06-2020" reads as 6 May through M-d-yyyy. "13-05-2020" fails that layout
        /// and falls to dd-MM-yyyy as 13 May.
        /// </summary>
        private static readonly string[] _formats = new[] {
                                                "M-d-yyyy",
                                                "dd-MM-yyyy",
                                                "MM-dd-yyyy",
                                                "M.d.yyyy",
                                                "dd.MM.yyyy",
                                                "MM.dd.yyyy"
                                           }.Union(_cultureInfo.DateTimeFormat.GetAllDateTimePatterns()).ToArray();

        public static DateTime ParseDateTime(string dateTime)
        {
            // Input containing '#' takes a separate path: each '#' becomes '/' and only MM/dd/yyyy
            // is accepted, so "03#15#2021" gives 15 March 2021. A null argument throws here.
            if (!dateTime.Contains("#"))
            {
                // AssumeLocal makes a result without zone information count as local time.
                return DateTime.ParseExact(dateTime, _formats, _cultureInfo, DateTimeStyles.AssumeLocal);
            }

            return DateTime.ParseExact(dateTime.Replace('#', '/'), "MM/dd/yyyy", CultureInfo.InvariantCulture);
        }

        public static DateTime FromUnixTime(long unixTime)
        {
            // The value is added as milliseconds, not seconds, from 1970-01-01 UTC, so 86400000
            // gives 1970-01-02 00:00 UTC and the result stays UTC-kind.
            DateTime defaultStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return defaultStart.AddMilliseconds(unixTime);
        }

        public static string GetTimezoneName()
        {
            TimeZone _localTimeZone = TimeZone.CurrentTimeZone;
            if (_localTimeZone.IsDaylightSavingTime(DateTime.Now))
            {
                return _localTimeZone.DaylightName;
            }
            return _localTimeZone.StandardName;
        }

        public static DayOfWeek? GetDayOfWeek(string dayOfWeek)
        {
            // Matching ignores case and accepts only the forms listed, so "tues" gives Tuesday but
            // "Tue" and "Thu" give null, as does any other text; null input throws.
            if (dayOfWeek.Equals("Mon", StringComparison.OrdinalIgnoreCase) || dayOfWeek.Equals("Monday", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Monday;
            }
            if (dayOfWeek.Equals("Tues", StringComparison.OrdinalIgnoreCase) || dayOfWeek.Equals("Tuesday", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Tuesday;
            }
            if (dayOfWeek.Equals("Wed", StringComparison.OrdinalIgnoreCase) || dayOfWeek.Equals("Wednesday", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Wednesday;
            }
            if (dayOfWeek.Equals("Thurs", StringComparison.OrdinalIgnoreCase) || dayOfWeek.Equals("Thursday", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Thursday;
            }
            if (dayOfWeek.Equals("Fri", StringComparison.OrdinalIgnoreCase) || dayOfWeek.Equals("Friday", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Friday;
            }
            if (dayOfWeek.Equals("Sat", StringComparison.OrdinalIgnoreCase) || dayOfWeek.Equals("Saturday", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Saturday;
            }
            if (dayOfWeek.Equals("Sun", StringComparison.OrdinalIgnoreCase) || dayOfWeek.Equals("Sunday", StringComparison.OrdinalIgnoreCase))
            {
                return DayOfWeek.Sunday;
            }
            return null;
        }

        public static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
        {
            // The (... + 7) % 7 ensures we end up with a value in the range [0, 6]
            int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
            // A Wednesday start with a Monday target gives (1 - 3 + 7) % 7 = 5 days. A start
            // already on the target day adds 0 and returns start unchanged, time of day included.
            return start.AddDays(daysToAdd);
        }
    }
}
