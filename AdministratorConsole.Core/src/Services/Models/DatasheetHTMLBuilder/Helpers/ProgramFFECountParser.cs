/*
 * Replaces a marker with the program FFE count for the comma-separated statuses after the last
 * colon. A negative count writes an empty string instead of a number.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public static class ProgramFFECountParser
    {
        public static string GetParsedToken(IDataSheet datasheet, Match match, string templateContent, string replaceValue)
        {
            // The datasheet must implement IProgramDataSheet; otherwise the cast gives null and
            // the next call throws.
            var programDatasheet = datasheet as IProgramDataSheet;
            // For example, "x:A,B" yields the statuses ["A", "B"].
            string statusList = replaceValue.Split(':').Last();
            var count = programDatasheet.GetProgramFFECount(statusList.Split(','));

            if (count < 0)
            {
                templateContent = templateContent.Replace(match.Value, string.Empty);
            }
            else
            {
                templateContent = templateContent.Replace(match.Value, count.ToString());
            }
            return templateContent;
        }
    }
}
