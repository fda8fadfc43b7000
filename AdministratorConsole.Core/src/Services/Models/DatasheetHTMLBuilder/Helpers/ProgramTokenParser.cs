/*
 * Replaces program datasheet tokens in an HTML template with either a value or an edit control. A
 * token is a colon-separated string whose second part names the data type (such as RoomReq or
 * RoomType) and whose last part names the field, optionally followed by a format in parentheses.
 * The first GetParsedToken overload writes a read-only, HTML-encoded value. The second writes an
 * editable control the first time a token is seen, tracked in the caller's mappedFields set, and
 * plain text on later repeats. GetProgramInput builds controls for built-in fields and hands every
 * other field to FormatCustomParameter, which picks the control from that custom parameter's data
 * type.
 */
using AdministratorConsole.Core.Services.Models.SpaceProgramming;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public static class ProgramTokenParser
    {
        /// <summary>
        /// Only the last colon-separated part is read, so "a:RoomReq:Area(N2)" gives field "Area"
        /// and format "N2", and "a:RoomReq:Area" gives field "Area" with an empty format.
        /// </summary>
        private static (string fieldName, string format) GetFieldAndFormat(string replaceValue)
        {
            string complete = replaceValue.Split(':').Last();
            Regex regex = new Regex(@"\((.*?)\)");
            if (regex.Match(complete).Success)
            {
                // The non-greedy pattern matches only the first parenthesised group, but Replace
                // strips every occurrence of that exact text from the field name.
                return ( complete.Replace(regex.Match(complete).Value, ""), regex.Match(complete).Value.Replace("(", "").Replace(")", "") );
            }
            else
            {
                return (complete, "");
            }
        }

        /// <summary>
        /// Read-only rendering. The datasheet resolves the value from the type in parts[1] and the
        /// parsed field name and format.
        /// </summary>
        public static string GetParsedToken(IProgramDataSheet datasheet, Match match, string templateContent, string replaceValue)
        {
            string[] parts = replaceValue.Split(':');

            var (fieldName, format) = GetFieldAndFormat(replaceValue);

            string value;
            // Tokens with any other part count, such as "a:Area", are replaced by an empty string
            // instead of being looked up.
            if (parts.Length == 3 || parts.Length == 4)
            {
                value = datasheet.GetProgramDataItem(parts[1], fieldName, format);
                // Boolean results are shown as words, so "True" or "FALSE" from the datasheet
                // become "Yes" or "No".
                if (value.Equals("true", StringComparison.CurrentCultureIgnoreCase) || value.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                {
                    value = value.Equals("true", StringComparison.InvariantCultureIgnoreCase) ? "Yes" : "No";
                }
            }
            else
            {
                value = string.Empty;
            }

            // The value is HTML-encoded before being substituted for the matched token text.
            return templateContent.ReplaceFirst(match.Value, WebUtility.HtmlEncode(value));
        }

        /// <summary>
        /// Edit rendering. The type is always read from parts[1], so the token must contain at
        /// least two colon-separated parts.
        /// </summary>
        public static string GetParsedToken(IProgramDataSheet datasheet, Match match, string templateContent, string replaceValue, bool isEdit, HashSet<string> mappedFields, ProgramSelections availableSelections, List<ProgramParameter> programParameters)
        {
            string[] parts = replaceValue.Split(':');
            string token = string.Empty;
            string type = parts[1];

            var (fieldName, format) = GetFieldAndFormat(replaceValue);

            string value = datasheet.GetProgramDataItem(parts[1], fieldName, format);
            // mappedFields is owned by the caller and updated here. If the same token appears
            // twice in a template, only the first copy becomes a form control and later copies
            // show the encoded value, so no two controls get the same id and name.
            if (mappedFields.Contains(replaceValue))
            {
                token = WebUtility.HtmlEncode(value);
            }
            else
            {
                mappedFields.Add(replaceValue);

                token = GetProgramInput(fieldName, type, value, availableSelections, programParameters);
            }

            return templateContent.ReplaceFirst(match.Value, token);
        }

        /// <summary>
        /// Builds the edit control for one field. Names in the two tables below get fixed text
        /// boxes or selects, other names are treated as custom parameters, and anything unmatched
        /// falls back to the encoded old value.
        /// </summary>
        private static string GetProgramInput(string fieldName, string type, string oldValue, ProgramSelections availableSelections, List<ProgramParameter> parameters = null)
        {
            // Maps each built-in room requirement field to its control kind: "input" gives a text
            // box and "combo" gives a select filled from availableSelections.
            var RoomRequirementComboBox = new Dictionary<string, string>
            {
                { "NoRooms", "input" },
                { "Area", "input" },
                { "Level", "combo" },
                { "FunctionalArea", "combo" },
                { "Scenario", "combo" },
                { "RoomType", "combo" },
                { "Department", "combo" }
            };

            // Built-in room type fields, all rendered as text boxes. A RoomType name missing from
            // this table is looked up as a custom parameter.
            var RoomTypeInput = new Dictionary<string, string>
            {
                { "Name", "input" },
                { "Area", "input" },
                { "GrossFactor", "input" },
                { "Occupancy", "input" },
                { "Code", "input" }
            };

            switch (type)
            {
                case "RoomReq":
                    if (RoomRequirementComboBox.ContainsKey(fieldName))
                    {
                        if (RoomRequirementComboBox[fieldName].Equals("input"))
                        {
                            return $@"<input type=""text"" id=""Program_RoomReq_{fieldName}"" name=""Program_RoomReq_{fieldName}"" value=""{WebUtility.HtmlEncode(oldValue)}"" class=""standard-textbox"" />";
                        }
                        else if (RoomRequirementComboBox[fieldName].Equals("combo"))
                        {
                            var optionsBuilder = new StringBuilder();
                            List<RoomRequirementRelatedEntity> selectedOptions = new List<RoomRequirementRelatedEntity>();
                            switch (fieldName)
                            {
                                case "RoomType":
                                    selectedOptions = availableSelections.RoomType;
                                    break;
                                case "Level":
                                    selectedOptions = availableSelections.Level;
                                    break;
                                case "FunctionalArea":
                                    selectedOptions = availableSelections.FunctionalArea;
                                    break;
                                case "Scenario":
                                    selectedOptions = availableSelections.Scenario;
                                    break;
                                case "Department":
                                    selectedOptions = availableSelections.Department;
                                    break;
                            }
                            // Options are sorted by display text before "None" is prepended, so
                            // "None" always stays first.
                            selectedOptions = selectedOptions.OrderBy(x => x.Value).ToList();
                            // RoomType gets no "None" entry. With an empty old value none of its
                            // options is marked selected.
                            if (!fieldName.Equals("RoomType"))
                            {
                                selectedOptions = selectedOptions.Prepend(new RoomRequirementRelatedEntity
                                {
                                    Id = -1,
                                    Value = "None"
                                }).ToList();
                            }
                            foreach (var option in selectedOptions)
                            {
                                // The matching option is compared by display text, not Id. An
                                // empty old value selects "None", and otherwise the option whose
                                // Value equals the old value is selected.
                                var selected = string.IsNullOrEmpty(oldValue) && "None".Equals(option.Value) || (!string.IsNullOrEmpty(oldValue) && option.Value.Equals(oldValue)) ? @"selected=""selected""": string.Empty;
                                // The option value is the entity Id, so the form posts an Id (-1
                                // for "None") rather than the displayed text.
                                optionsBuilder.AppendLine($@"<option value=""{WebUtility.HtmlEncode(option.Id.ToString())}"" {selected}>{WebUtility.HtmlEncode(option.Value)}</option>");
                            }
                            return $@"<select id=""Program_RoomReq_{fieldName}"" name=""Program_RoomReq_{fieldName}"" class=""regularSelect"">{optionsBuilder}</select>";
                        }
                    }
                    else
                    {
                        // The category string must match ProgramParameter.ParameterCategory
                        // exactly for the custom lookup to find the field.
                        string roomReqType = "RoomRequirements";
                        return FormatCustomParameter(parameters, fieldName, oldValue, roomReqType);
                    }
                    break;

                case "RoomType":
                    if (RoomTypeInput.ContainsKey(fieldName))
                    {
                        if (RoomTypeInput[fieldName].Equals("input"))
                        {
                            return $@"<input type=""text"" id=""Program_RoomType_{fieldName}"" name=""Program_RoomType_{fieldName}"" value=""{WebUtility.HtmlEncode(oldValue)}"" class=""standard-textbox"" />";
                        }
                    }
                    else
                    {
                        string paramType = "RoomTypes";
                        return FormatCustomParameter(parameters, fieldName, oldValue, paramType);
                    }
                    break;
            }

            // Reached for unknown types and for known fields whose table entry matches no control
            // kind.
            return WebUtility.HtmlEncode(oldValue);
        }

        private static string FormatCustomParameter(List<ProgramParameter> parameters, string fieldName, string oldValue, string paramCategory)
        {
            // Unknown data types keep this encoded old value as the result.
            string returnHtml = WebUtility.HtmlEncode(oldValue);
            if (parameters == null)
            {
                return WebUtility.HtmlEncode(oldValue);
            }
            // A custom parameter is matched by both name and category, so the same name can exist
            // separately for room requirements and room types.
            var field = parameters.FirstOrDefault(x => x.Name.Equals(fieldName) && x.ParameterCategory.Equals(paramCategory));
            Dictionary<string, string> paramTypes = new Dictionary<string, string> {
                { "RoomRequirements", "RoomReq" },
                { "RoomTypes", "RoomType" }
            };
            // A field with no matching parameter renders nothing at all, not even its old value.
            if (field == null)
            {
                return string.Empty;
            }
            if (!parameters.Any(x => x.Name.Equals(fieldName) && x.ParameterCategory.Equals(paramCategory)))
            {
                return WebUtility.HtmlEncode(oldValue);
            }
            // Custom controls show the parameter's own ParameterValue, not the datasheet value
            // passed in as oldValue, and are named like "Program_RoomReq_Field_Custom_12" using
            // the parameter Id.
            string encodedFieldName = WebUtility.HtmlEncode(fieldName);
            string encodedParameterValue = WebUtility.HtmlEncode(field.ParameterValue);
            switch (field.DataType.Trim())
            {
                case "Boolean":
                    {
                        // The stored value is trimmed and lower-cased, so " True " becomes "true"
                        // and checks the box, as does "1". A missing value counts as "false".
                        var value = !string.IsNullOrEmpty(field.ParameterValue) ? field.ParameterValue.Trim().ToLower() : "false";
                        string checkstatus = value.Equals("true") || value.Equals("1") ? "checked=\"checked\"" : "";
                        string hiddenField = $@"<input type=""hidden"" id=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" name=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" value=""{WebUtility.HtmlEncode(value)}"" /> ";
                        // The checkbox has no name, so only the hidden input is posted. The
                        // onChange handler writes 1 or 0 into the element just before the
                        // checkbox, so the hidden input must stay directly in front of it.
                        string cbInput = $@"<input type=""checkbox"" {checkstatus} onChange=""$(this).prev().val(this.checked ? '1': '0')"" />";
                        returnHtml = hiddenField + cbInput;
                        break;
                    }
                case "Date":
                    {
                        // Stored dates are parsed with Convert.ToDateTime and written as
                        // yyyy-MM-dd, the format a date input expects. An empty value defaults to
                        // today's date.
                        var dateValue = !string.IsNullOrEmpty(field.ParameterValue) ? Convert.ToDateTime(field.ParameterValue).ToString("yyyy-MM-dd") : DateTime.Now.ToString("yyyy-MM-dd");
                        returnHtml = $@"<input type=""date"" id=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" name=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" value=""{dateValue}"" class=""standard-textbox"" />";
                        break;
                    }
                case "Number":
                    {
                        returnHtml = $@"<input type=""number"" id=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" name=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" value=""{encodedParameterValue}"" class=""standard-textbox"" />";
                        break;
                    }
                case "Text":
                    {
                        returnHtml = $@"<input type=""text"" id=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" name=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" value=""{encodedParameterValue}"" class=""standard-textbox"" />";
                        break;
                    }
                case "Choice":
                    {
                        // Without a Range the select offers only the current value, already
                        // selected.
                        if (string.IsNullOrEmpty(field.Range))
                        {
                            returnHtml = $@"<select id=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" name=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" class=""regularSelect""><option value=""{encodedParameterValue}"" selected =""selected"">{encodedParameterValue}</option></select>";
                            break;
                        }
                        StringBuilder optionsBuilder = new StringBuilder();
                        // Range is a comma list, so " Low, Medium ,High" with value "Medium" gives
                        // options Low, Medium (selected) and High. An empty value selects an
                        // option named "None" if the list has one.
                        foreach (var choiceOption in field.Range.Split(',').ToList())
                        {
                            string trimmedChoice = choiceOption.Trim();
                            var selected = string.IsNullOrEmpty(field.ParameterValue) && trimmedChoice.Equals("None") || (!string.IsNullOrEmpty(field.ParameterValue) && trimmedChoice.Equals(field.ParameterValue)) ? @"selected=""selected""" : string.Empty;
                            string encodedChoice = WebUtility.HtmlEncode(trimmedChoice);
                            optionsBuilder.AppendLine($@"<option value=""{encodedChoice}"" {selected}>{encodedChoice}</option>");
                        }
                        returnHtml = $@"<select id=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" name=""Program_{paramTypes[paramCategory]}_{encodedFieldName}_Custom_{field.Id}"" class=""regularSelect"">{optionsBuilder}</select>";
                        break;
                    }
            }

            return returnHtml;
        }
    }
}
