/*
 * Fills a datasheet's HTML template by replacing bracketed markers with the values of its item.
 * Each concrete builder casts the shared datasheet back to its own sheet type, makes any fixed
 * replacements first, and then calls ReplaceItemMarkers with the keywords it answers to and a
 * lookup for item names. ReplaceItemMarkers handles project, keyword and expression tokens through
 * the helper parsers. _mappedFields lives as long as the builder, so a marker turned into a form
 * field once renders as a value in later matches and later calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers;
using log4net;

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>Fills a datasheet's HTML template from its item.</summary>
    public interface IDatasheetHTMLBuilder
    {
        string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null);
    }
}

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder
{
    public abstract class AbstractDatasheetHTMLBuilder : IDatasheetHTMLBuilder
    {
        /// <summary>
        /// GetCurrentMethod here is the static initializer of the abstract class, so every subclass
        /// logs under AbstractDatasheetHTMLBuilder.
        /// </summary>
        protected static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Markers "[keyword:name]" of a template.</summary>
        protected static readonly Regex _ReplaceMarkers = new Regex(@"\[([^\]]+):(.+?)\]");

        protected readonly IDataSheet datasheet;

        /// <summary>Markers already turned into form fields, so a repeated marker shows its value.</summary>
        protected HashSet<string> _mappedFields = new HashSet<string>();

        protected AbstractDatasheetHTMLBuilder(IDataSheet datasheet)
        {
            this.datasheet = datasheet;
        }

        public abstract string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null);

        /// <summary>
        /// Replaces the markers of the datasheet's own keywords with getItem(name), editable
        /// fields with form inputs when editing, "[dalrafenproject:...]" with project values, then
        /// keyword markers and Evaluate{...} expressions.
        /// </summary>
        protected string ReplaceItemMarkers(string templateContent, string[] keywords, Func<string, string> getItem, bool isEdit, List<FormField> fields)
        {
            // The match collection comes from the text as it was on entry, so reassigning
            // templateContent inside the loop does not add or drop matches for this pass.
            foreach (Match match in _ReplaceMarkers.Matches(templateContent))
            {
                try
                {
                    // For "[type:Date:yyyy]", mark is "type:Date:yyyy" and keyword is "type".
                    // Trimming and lowercasing lets "[ Item :x]" match the lowercase keyword lists
                    // the subclasses pass.
                    string mark = match.Value.Replace("[", "").Replace("]", "");
                    string keyword = mark.Split(':').First().Trim().ToLower();
                    // Project tokens are handled whatever keywords the caller passed, and the
                    // parser returns a whole new template.
                    if (keyword == "dalrafenproject")
                    {
                        templateContent = DalrafenProjectTokenParser.GetParsedToken(datasheet, match, templateContent, mark);
                    }
                    else if (keywords.Contains(keyword))
                    {
                        // Only the text after the last colon is used, so "type:Date:yyyy" gives
                        // "yyyy". It is neither trimmed nor lowercased, and it must equal a field
                        // Title exactly.
                        string itemName = mark.Split(':').Last();
                        var field = fields?.FirstOrDefault(x => x.Title == itemName);
                        string value;
                        // An editable field becomes a form input only on its first marker. Any
                        // later marker with the same text falls through to getItem and shows the
                        // value.
                        if (isEdit && field != null && !field.ReadOnly && !_mappedFields.Contains(mark))
                        {
                            _mappedFields.Add(mark);
                            // A null DataType throws here. The catch below then leaves this marker
                            // in the text.
                            value = RoomDatasheetHTMLBuilder.BuildFormFields("[ERROR]", field, field.DataType.Trim().ToLower());
                        }
                        else
                        {
                            value = getItem(itemName);
                        }
                        templateContent = templateContent.ReplaceFirst(match.Value, value);
                    }
                }
                catch (Exception ex)
                {
                    // A failing marker is logged and skipped, and the loop carries on with the
                    // next match.
                    _Log.Error("RetrieveDatasheetTemplateHtml(): Error matching replace markers", ex);
                }
            }
            // These two passes run over the whole text after the item markers, keyword markers
            // first and expressions second.
            templateContent = KeywordMarkerReplacementsParser.GetParsedToken(datasheet, templateContent);
            return ExpressionCommandParser.GetParsedToken(datasheet, templateContent);
        }
    }

    public class RoomConsolidatedDataSheetHtmlBuilder : AbstractDatasheetHTMLBuilder
    {
        /// <summary>
        /// Passing any other sheet type fails with an InvalidCastException at construction.
        /// </summary>
        public RoomConsolidatedDataSheetHtmlBuilder(IDataSheet datasheet)
            : base((RoomConsolidatedDataSheet)datasheet)
        {
        }

        public override string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null)
        {
            var sheet = (RoomConsolidatedDataSheet)datasheet;
            // isEdit is always sent as false here, so this builder never emits form inputs and
            // fields has no effect.
            return ReplaceItemMarkers(templateContent, new[] { "room" }, sheet.GetConsolidatedItem, false, fields);
        }
    }
}

namespace AdministratorConsole.Core.Services.Models
{
    using AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder;

    public class GenericDatasheetHTMLBuilder : AbstractDatasheetHTMLBuilder
    {
        public GenericDatasheetHTMLBuilder(GenericDataSheet datasheet) : base(datasheet) { }

        public override string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null)
        {
            var sheet = (GenericDataSheet)datasheet;
            return ReplaceItemMarkers(templateContent, new[] { "item", sheet.TableName.ToLower() }, sheet.GetItem, isEdit, fields);
        }
    }

    public class GenericInstanceDatasheetHTMLBuilder : AbstractDatasheetHTMLBuilder
    {
        public GenericInstanceDatasheetHTMLBuilder(GenericInstanceDataSheet datasheet) : base(datasheet) { }

        public override string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null)
        {
            var sheet = (GenericInstanceDataSheet)datasheet;
            // Type markers are filled in a first pass with no form fields. The project, keyword
            // and expression parsers therefore run twice, and the second time they see the
            // already-filled text.
            templateContent = ReplaceItemMarkers(templateContent, new[] { "type" }, name =>
            {
                // The name is split into an item name and a format before the type data lookup.
                var itemName = Helpers.DatasheetHelper.GetItemName(name, out string format);
                return sheet.GetTypeDataItem(itemName, format);
            }, false, null);
            return ReplaceItemMarkers(templateContent, new[] { "item", "instance", sheet.TableName.ToLower() }, sheet.GetItem, isEdit, fields);
        }
    }

    public class AreaDatasheetHTMLBuilder : AbstractDatasheetHTMLBuilder
    {
        public AreaDatasheetHTMLBuilder(AreaDataSheet datasheet) : base(datasheet) { }

        public override string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null)
        {
            var sheet = (AreaDataSheet)datasheet;
            // "[svgarea]" has no colon, so the marker regex would never match it. It is replaced
            // here, at every occurrence, with the wrapped graphic.
            templateContent = templateContent.Replace("[svgarea]", "<div class=\"svgarea-container\">" + sheet.GetGraphic() + "</div>");
            return ReplaceItemMarkers(templateContent, new[] { "area", "item" }, sheet.GetItem, isEdit, fields);
        }
    }

    public class SpaceDatasheetHTMLBuilder : AbstractDatasheetHTMLBuilder
    {
        public SpaceDatasheetHTMLBuilder(SpaceDataSheet datasheet) : base(datasheet) { }

        public override string RetrieveDatasheetTemplateHtml(string templateContent, bool isEdit = false, List<FormField> fields = null)
        {
            var sheet = (SpaceDataSheet)datasheet;
            templateContent = templateContent.Replace("[svgspace]", "<div class=\"svgspace-container\">" + sheet.GetGraphic() + "</div>");
            return ReplaceItemMarkers(templateContent, new[] { "space", "item" }, sheet.GetItem, isEdit, fields);
        }
    }
}
