/*
 * Replaces a room-table marker with an HTML table of the rooms for the selected record, fetched
 * with the same GetNumRoomsTable call as the room count. Colon parts after the marker name give
 * optional statuses and headers. When no headers are given, they are read from the table, and a
 * null table removes the marker. The marker stays untouched when the selected id is not an integer
 * or when the headers part has no '='.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public static class ProgramNumRoomsTableParser
    {
        public static string GetParsedToken(IDataSheet datasheet, Match match, string templateContent, string replace)
        {
            string statuses = string.Empty;
            string headersString = string.Empty;
            IList<ReportHeader> headers = null;

            // Empty parts are dropped first. "x:H=a" gives headers "H=a"; "x:S:H=a" gives statuses
            // "S" and headers "H=a"; any other count leaves both empty.
            var replaceSplit = replace.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            switch (replaceSplit.Length)
            {
                case 2:
                    headersString = replaceSplit[1];
                    break;
                case 3:
                    statuses = replaceSplit[1];
                    headersString = replaceSplit[2];
                    break;
            }
            if (!string.IsNullOrWhiteSpace(headersString))
            {
                // Returning here leaves the marker in the template unchanged.
                if (!headersString.Contains("="))
                {
                    return templateContent;
                }
                headers = ReportHeader.Parse(headersString);

            }

            if (int.TryParse(datasheet.GetSelectedId(), out int mainTableId))
            {

                DataTable dt = (datasheet as IProgramDataSheet).GetNumRoomsTable(statuses, mainTableId);
                if (dt == null)
                {
                    templateContent = templateContent.Replace(match.Value, string.Empty);
                }
                else
                {
                    // Headers parsed from the marker win; otherwise the table's columns supply
                    // them.
                    headers = headers ?? ReportHeader.ReadFromTable(dt);
                    // The table is rendered under the same "ProgramFFETable" name that the FFE
                    // table parser uses.
                    string dataItem = DatasheetHelper.RenderDataTableToHTML(dt, headers, "ProgramFFETable", datasheet.GetProjectId());
                    templateContent = templateContent.Replace(match.Value, dataItem);
                }
            }
            return templateContent;
        }
    }
}
