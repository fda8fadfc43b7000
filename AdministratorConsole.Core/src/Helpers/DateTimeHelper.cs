using System;
using System.Globalization;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>Dates as the console's pages show and send them: month/day/year ("#" may stand for "/" in a URL).</summary>
    public static class DateTimeHelper
    {
        private static readonly string[] _Formats = { "MM/dd/yyyy", "M/d/yyyy", "MM/dd/yyyy HH:mm", "M/d/yyyy h:mm tt", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss" };

        /// <summary>Reads a page's date; FormatException when it is none.</summary>
        public static DateTime ParseDateTime(string value)
        {
            var text = value.Trim().Replace('#', '/');
            if (DateTime.TryParseExact(text, _Formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var date))
            {
                return date;
            }
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        public static string ToString(DateTime value)
        {
            return value.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
        }
    }
}
