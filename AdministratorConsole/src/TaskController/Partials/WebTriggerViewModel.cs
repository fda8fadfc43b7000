/*
 * Rebuilds the web trigger settings from a posted FormCollection. Load reads the scalar fields and
 * the AND/OR condition, then hands off to ParseFilters. ParseFilters walks indexed
 * "Filters[i][...]" keys and creates one of three WebTriggerFilter subclasses per index, chosen by
 * the posted FilterType text. Each subclass fixes its FilterType through the base constructor.
 * Build offers the same three-way choice from an enum value instead of a string.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.CustomTaskConfig;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class WebTriggerViewModel
    {
        /// <summary>
        /// Starts with the And condition and an empty filter list, so a model that is never loaded
        /// still has both set.
        /// </summary>
        public WebTriggerViewModel()
        {
            FilterCondition = FilterCondition.And;
            Filters = new List<WebTriggerFilter>();
        }

        public List<SyncTaskModelOption> Hubs { get; set; } = new List<SyncTaskModelOption>();

        public WebTriggerBim360SetupModel Bim360Setup { get; set; } = new WebTriggerBim360SetupModel();

        public List<WebTriggerFilter> Filters { get; set; } = new List<WebTriggerFilter>();

        public string HubId { get; set; }
        public string ProjectId { get; set; }
        public string FolderId { get; set; }
        public string FolderPath { get; set; }
        public string ExternalHub { get; set; }

        public FilterCondition FilterCondition { get; set; }

        /// <summary>
        /// Enum.Parse is case-sensitive. It throws if the FilterCondition key is missing or its
        /// value isn't a member name. Hubs, Bim360Setup and ExternalHub are not read here and keep
        /// their current values. Filters is replaced wholesale, not merged.
        /// </summary>
        public void Load(FormCollection formValues)
        {
            FilterCondition = (FilterCondition)System.Enum.Parse(typeof(FilterCondition), formValues["FilterCondition"]);
            HubId = formValues["HubId"];
            ProjectId = formValues["ProjectId"];
            FolderId = formValues["FolderId"];
            FolderPath = formValues["FolderPath"];
            Filters = WebTriggerFilter.ParseFilters(formValues);
        }
    }

    public abstract class WebTriggerFilter
    {
        /// <summary>
        /// Any type other than ChangeOf or Filename falls to the default branch, so it yields a
        /// MetadataFilter.
        /// </summary>
        public static WebTriggerFilter Build(FilterType type)
        {
            switch (type)
            {
                case FilterType.ChangeOf: return new ChangeOfFilter();
                case FilterType.Filename: return new FileNameFilter();
                default: return new MetadataFilter();
            }
        }

        public WebTriggerFilter(FilterType type)
        {
            FilterType = type;
        }

        /// <summary>
        /// Each new filter gets a fresh GUID string. ParseFilters then overwrites it with the
        /// posted Id, which is null if that key is absent.
        /// </summary>
        public string Id { get; set; } = System.Guid.NewGuid().ToString();
        public FilterType FilterType { get; set; }

        /// <summary>
        /// Indices are read from 0 upward until the first index with no FilterType key. For
        /// example, if Filters[0] and Filters[1] exist and Filters[2] does not, the result holds
        /// two filters, even if Filters[3] was posted. No matching keys returns an empty list.
        /// </summary>
        public static List<WebTriggerFilter> ParseFilters(FormCollection formValues)
        {
            var filters = new List<WebTriggerFilter>();

            for (int i = 0; formValues["Filters[" + i + "][FilterType]"] != null; i++)
            {
                // Only the exact texts "ChangeOf" and "Filename" pick those filter types. Any
                // other value, including a misspelling, builds a MetadataFilter.
                switch (formValues["Filters[" + i + "][FilterType]"])
                {
                    case "ChangeOf":
                        filters.Add(new ChangeOfFilter
                        {
                            Id = formValues[string.Format("Filters[{0}][Id]", i)],
                            Type = formValues[string.Format("Filters[{0}][Data][Type]", i)],
                            From = formValues[string.Format("Filters[{0}][Data][From]", i)],
                            To = formValues[string.Format("Filters[{0}][Data][To]", i)]
                        });
                        break;
                    case "Filename":
                        // A missing or unknown Operator value makes Enum.Parse throw, which aborts
                        // the whole parse rather than skipping this filter.
                        filters.Add(new FileNameFilter
                        {
                            Id = formValues[string.Format("Filters[{0}][Id]", i)],
                            Operator = (ConditionalOperator)System.Enum.Parse(typeof(ConditionalOperator),
                                formValues[string.Format("Filters[{0}][Data][Operator]", i)]),
                            Value = formValues[string.Format("Filters[{0}][Data][Value]", i)]
                        });
                        break;
                    default:
                        // Reads the same Operator and Value keys as the filename case, plus a Type
                        // key.
                        filters.Add(new MetadataFilter
                        {
                            Id = formValues[string.Format("Filters[{0}][Id]", i)],
                            Operator = (ConditionalOperator)System.Enum.Parse(typeof(ConditionalOperator),
                                formValues[string.Format("Filters[{0}][Data][Operator]", i)]),
                            Value = formValues[string.Format("Filters[{0}][Data][Value]", i)],
                            Type = formValues[string.Format("Filters[{0}][Data][Type]", i)]
                        });
                        break;
                }
            }

            return filters;
        }

    }

    public class ChangeOfFilter : WebTriggerFilter
    {
        public ChangeOfFilter() : base(FilterType.ChangeOf) {}

        public string MetadataId { get; set; }
        public string Type { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }

    public class FileNameFilter : WebTriggerFilter
    {
        public FileNameFilter() : base(FilterType.Filename) {}

        public ConditionalOperator Operator { get; set; }
        public string Value { get; set; }
    }

    public class MetadataFilter : WebTriggerFilter
    {
        /// <summary>
        /// Starts empty and is not filled by ParseFilters.
        /// </summary>
        public List<BIM360MetadataField> Metadata { get; set; } = new List<BIM360MetadataField>();

        public MetadataFilter() : base(FilterType.Metadata) { }

        public string MetadataId { get; set; }
        public string Type { get; set; }
        public ConditionalOperator Operator { get; set; }
        public string Value { get; set; }
    }
}
