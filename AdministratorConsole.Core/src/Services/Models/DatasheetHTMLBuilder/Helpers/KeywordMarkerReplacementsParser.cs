/*
 * Replaces the bracketed keywords [timestamp] and [datestamp] in a template with the current local
 * date and time or date alone. Any other bracketed text is left as it is. Keyword names are
 * trimmed and compared without case, and an error on one marker is logged before moving to the
 * next.
 */
using AdministratorConsole.Core.Globals;
using log4net;
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public static class KeywordMarkerReplacementsParser
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string GetParsedToken(IDataSheet datasheet, string templateContent)
        {
            _Log.Debug("Starting template keyword marker replacements");
            // The lazy match splits "[a][b]" into two markers, "[a]" and "[b]", rather than one
            // spanning both.
            Regex rx = new Regex(@"\[(.*?)\]");
            foreach (Match match in rx.Matches(templateContent))
            {
                try
                {
                    // All bracket characters are removed, so "[ TimeStamp ]" becomes " TimeStamp
                    // ", which still matches after Trim and ToLower.
                    string replaceValue = match.Value.Replace("[", "").Replace("]", "");
                    _Log.Debug("Attempting heyword marker replace for " + replaceValue);
                    switch (replaceValue.Trim().ToLower())
                    {
                        case "timestamp":
                            // hh is a 12-hour clock paired with tt for the AM/PM designator. Month
                            // and designator text follow the current culture.
                            templateContent = templateContent.Replace(match.Value, DateTime.Now.ToString("dd MMM yyyy hh:mm tt")); // "23 Sep 2021 01:40 PM"
                            break;
                        case "datestamp":
                            templateContent = templateContent.Replace(match.Value, DateTime.Now.ToString("dd MMM yyyy")); // "23 Sep 2021";
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _Log.Error($"KeywordMarkerReplacementsParser.GetParsedToken(): Error matching keyword variable replace markers", ex);
                }
            }
            return templateContent;
        }
    }
}
