/*
 * Removes double and single quote characters from a string; null input throws.
 */
using System;
namespace AdministratorConsole.Core.Helpers
{
    public class QueryStringHelper
    {
        public static string StripQueryString(string variable)
        {
            return variable.Replace("\"", string.Empty).Replace("'", string.Empty);
        }
    }
}
