using System;
using System.Globalization;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// Dates as the pages show and take them (en-US).
    /// </summary>
    public static class DateTimeHelper
    {
        private static readonly CultureInfo _cultureInfo = new CultureInfo("en-US");

        /// <summary>
        /// A date typed in a page: '#' may stand for '/', as in "12#25#2024".
        /// </summary>
        public static DateTime ParseDateTime(string dateTime)
        {
            return DateTime.Parse(dateTime.Replace('#', '/'), _cultureInfo, DateTimeStyles.AssumeLocal);
        }

        public static string ToString(DateTime dateTime)
        {
            return dateTime.ToString("MMM dd, yyyy hh:mm tt", _cultureInfo);
        }
    }
}
