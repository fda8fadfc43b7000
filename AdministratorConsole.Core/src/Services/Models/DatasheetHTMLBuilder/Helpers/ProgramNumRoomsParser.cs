/*
 * Replaces a marker with the number of rows the program datasheet returns for the selected record,
 * optionally narrowed by a status list.
 */
using System;
using System.Text.RegularExpressions;
using AdministratorConsole.Core.Globals;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public static class ProgramNumRoomsParser
    {
        public static string GetParsedToken(IDataSheet datasheet, Match match, string templateContent, string replace)
        {
            // Empty parts are dropped, so "x::S" still puts "S" at index 1.
            string[] replaceSplit = replace.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            string statuses = string.Empty;
            if (replaceSplit.Length > 1)
            {
                statuses = replaceSplit[1];
            }

            // If the selected id is not an integer, the marker is left in the template untouched.
            if (int.TryParse(datasheet.GetSelectedId(), out int mainTableId))
            {
                var dt = (datasheet as IProgramDataSheet).GetNumRoomsTable(statuses, mainTableId);
                string counted = "0";
                // A null table or one with zero rows yields "0".
                if (dt?.Rows?.Count > 0)
                {
                    counted = dt.Rows.Count.ToString();
                }
                templateContent = templateContent.ReplaceFirst(match.Value, counted);
            }

            return templateContent;
        }
    }
}
