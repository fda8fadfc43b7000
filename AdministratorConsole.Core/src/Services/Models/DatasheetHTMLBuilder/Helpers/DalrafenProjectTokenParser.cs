/*
 * Replaces a project marker in a template with a project data item. The text after the last colon
 * names the item, and an optional parenthesised part is cut out of it and passed as a second
 * argument.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using log4net;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public class DalrafenProjectTokenParser
    {
        public static string GetParsedToken(IDataSheet datasheet, Match match, string templateContent, string replaceValue)
        {
            // Only the segment after the last colon is kept, so "a:b:Name" yields "Name".
            string value = replaceValue.Split(':').Last();
            Regex rx = new Regex(@"\((.*?)\)");
            string dataItem;
            // For example, "Name(x)" calls GetProjectDataItem("Name", "x"), and a plain "Name"
            // passes an empty second argument.
            if (rx.Match(value).Success)
            {
                // This is a DATE(e)/DATE(en-US)/etc... it has a format parameter that we're hackishly sneaking into the project field value.
                dataItem = datasheet.GetProjectDataItem(value.Replace(rx.Match(value).Value, ""), rx.Match(value).Value.Replace("(", "").Replace(")", ""));
            }
            else
            {
                dataItem = datasheet.GetProjectDataItem(value, string.Empty);
            }
            // String.Replace swaps every occurrence of the marker text, not just this match.
            templateContent = templateContent.Replace(match.Value, dataItem);
            return templateContent;
        }
    }
}
