/*
 * Replaces a marker with the program FFE data rendered as an HTML table. Colon-separated parts
 * after the marker name choose an optional table and a header list. When no header list is given,
 * headers are read from the returned table, and when no data comes back the marker is removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public static class ProgramFFETableParser
    {
        public static string GetParsedToken(IDataSheet datasheet, Match match, string templateContent, string replaceValue)
        {
            var syntax = replaceValue.Split(':');
            string table = null; // Table option, default null (main)
            string headersOption = null;
            IList<ReportHeader> headers = null;

            // "x:Cols" sets headers only, while "x:T:Cols" sets table "T" and headers "Cols". Four
            // or more parts set neither, so the main table and its own headers are used.
            if (syntax.Length == 2) // No table option, but headers provided
            {
                headersOption = syntax[1];
            }

            if (syntax.Length == 3) // Includes table and headers option
            {
                table = syntax[1];
                headersOption = syntax[2];
            }

            // An empty headers part, as in "x:", also falls back to headers read from the table.
            if (!string.IsNullOrEmpty(headersOption))
            {
                headers = ReportHeader.Parse(headersOption);
            }

            var programDatasheet = datasheet as IProgramDataSheet;
            DataTable dt = programDatasheet.GetProgramFFETable(table);
            if (dt == null) // No Program FFE Data
            {
                return templateContent.Replace(match.Value, string.Empty);
            }

            if (headers == null)
            {
                headers = ReportHeader.ReadFromTable(dt);
            }

            // The rows, the headers, the name "ProgramFFETable" and the project id all go to the
            // shared HTML renderer.
            string dataItem = DatasheetHelper.RenderDataTableToHTML(dt, headers, "ProgramFFETable", datasheet.GetProjectId());
            templateContent = templateContent.Replace(match.Value, dataItem);
            return templateContent;
        }
    }
}
