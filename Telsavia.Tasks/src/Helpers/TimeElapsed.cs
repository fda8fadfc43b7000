/*
 * Formats durations as rounded text: minutes to two places and only above one minute, hours to two
 * places, days to whole numbers.
 */
using System;
using System.Web;

using log4net;
using System.Security.Cryptography;


namespace Telsavia.Tasks.Helpers
{
    class TimeElapsed
    {
        internal static string DurationInMinutes(double totalMinutes)
        {
            if (totalMinutes > 1)
            {
                return "Duration: " + Math.Round(totalMinutes, 2) + " minutes";
            }
            else
            {
                return "";
            }
        }

        internal static string InHours(double totalHours)
        {
            return Math.Round(totalHours, 2) + " hours";
        }

        internal static object InDays(double totalDays)
        {
            // Math.Round uses banker's rounding here, so 2.5 days gives "2 days".
            return Math.Round(totalDays, 0) + " days";

        }
    }
}
