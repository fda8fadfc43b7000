/*
 * Fills a room-requirement datasheet template by sending each bracketed marker to the parser named
 * by the text before its first colon. Program selections for level, functional area, department,
 * scenario and room type, plus the program parameters, are loaded once before the loop. Only the
 * edit-mode program parser receives them. After the marker loop, keyword markers are resolved and
 * then Evaluate{...} blocks, so expressions see values already substituted by the earlier passes.
 * An exception on one marker is logged and the loop carries on with the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Diagnostics;
using log4net;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.DataAccess;
using System.Data.SqlClient;
using AdministratorConsole.Core.Services.Models.SpaceProgramming;
using Newtonsoft.Json;
using AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder
{
    public class RoomReqDatasheetHTMLBuilder : AbstractDatasheetHTMLBuilder
    {
        /// <summary>
        /// The cast requires a RoomReqDataSheet; any other datasheet throws InvalidCastException
        /// here.
        /// </summary>
        public RoomReqDatasheetHTMLBuilder(IDataSheet datasheet)
            : base((RoomReqDataSheet)datasheet)
        {
        }

        /// <summary>
        /// isEdit picks the program parser overload that also takes the mapped fields, selections
        /// and parameters.
        /// </summary>
        public override string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null)
        {
            // Selections and parameters are fetched whether or not isEdit is set.
            var programDatasheet = datasheet as IProgramDataSheet;

            var programSelections = new ProgramSelections
            {
                Level = programDatasheet.GetSelections("Level"),
                FunctionalArea = programDatasheet.GetSelections("FunctionalArea"),
                Department = programDatasheet.GetSelections("Department"),
                Scenario = programDatasheet.GetSelections("Scenario"),
                RoomType = programDatasheet.GetSelections("RoomType")
            };

            var programParameters = programDatasheet.GetProgramParameters();

            // Matches come from the template as it was before any replacement. When a parser
            // replaces all copies of a marker, later identical matches find nothing left to
            // change.
            foreach (Match match in _ReplaceMarkers.Matches(templateContent))
            {
                try
                {
                    // Every bracket character in the match is removed, so "[Program:Name]" becomes
                    // "Program:Name".
                    string replaceValue = match.Value.Replace("[", "").Replace("]", "");
                    _Log.Debug("Attempting marker replace for " + replaceValue);

                    // Only the text before the first colon chooses the parser, trimmed and
                    // lower-cased, so " NumRooms :S" selects "numrooms".
                    switch (replaceValue.Split(':')?.First()?.Trim()?.ToLower() ?? "")
                    {
                        case "program":
                            templateContent = isEdit
                                        ? ProgramTokenParser.GetParsedToken(programDatasheet, match, templateContent, replaceValue, isEdit, this._mappedFields, programSelections, programParameters)
                                        : ProgramTokenParser.GetParsedToken(programDatasheet, match, templateContent, replaceValue);
                            break;
                        case "dalrafenproject":
                            templateContent = DalrafenProjectTokenParser.GetParsedToken(this.datasheet, match, templateContent, replaceValue);
                            break;
                        case "programffetable":
                            templateContent = ProgramFFETableParser.GetParsedToken(this.datasheet, match, templateContent, replaceValue);
                            break;
                        case "programffecount":
                            templateContent = ProgramFFECountParser.GetParsedToken(this.datasheet, match, templateContent, replaceValue);
                            break;
                        case "numrooms":
                            templateContent = ProgramNumRoomsParser.GetParsedToken(this.datasheet, match, templateContent, replaceValue);
                            break;
                        case "roomtable":
                            templateContent = ProgramNumRoomsTableParser.GetParsedToken(this.datasheet, match, templateContent, replaceValue);
                            break;
                        // "item" markers and unrecognised names fall through unchanged, leaving
                        // their text in the template.
                        case "item":
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Catching here keeps one failing marker from aborting the remaining
                    // replacements.
                    _Log.Error($"RetrieveTemplateHtml(): Error matching replace markers", ex);
                }
            }
            templateContent = KeywordMarkerReplacementsParser.GetParsedToken(datasheet, templateContent); // After all replaces are done, match Keyword Markers.
            templateContent = ExpressionCommandParser.GetParsedToken(datasheet, templateContent); // After all replaces are done, match `Expressions.
            return templateContent;
        }
    }
}
