/*
 * Builds the selection state for a model diagnostics filter. It holds the chosen project IDs,
 * duration and metric, the available projects, server models and metric types, and the distinct
 * tags used across the given projects. The two constructors differ only in how Duration is set,
 * and both collect tags the same way.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.ModelDiagnosticsController.Partials
{
    public class ProjectModelsSelectViewModel
    {
        /// <summary>
        /// Takes an explicit duration, so Duration always has a value after this constructor.
        /// </summary>
        public ProjectModelsSelectViewModel(
            IList<string> selectedProjectIds, 
            int duration, 
            string selectedMetric, 
            IList<Project> projects, 
            IList<ServerModel> revitServerModels, 
            IList<string> metricTypes
            )
        {
            SelectedProjectIds = selectedProjectIds;
            Duration = duration;
            SelectedMetric = selectedMetric;
            Projects = projects;
            Tags = new List<Tag>();
            foreach (Project project in projects)
            {
                // Tags are deduplicated by Id, and the first instance seen is kept; each project's
                // ProjectTags must not be null. The Any check rescans the list for every tag, so
                // the cost grows with the square of the tag count.
                foreach (Tag t in project.ProjectTags.Select(pt => pt.Tag))
                {
                    if (!Tags.Any(tag => tag.Id == t.Id)) Tags.Add(t);
                }
            }

            // Sorting happens after collection. For example, tags Zoning, Area and Zoning again
            // with the same Id give Area, Zoning.
            Tags = Tags.OrderBy(t => t.Value).ToList();

            RevitServerModels = revitServerModels;
            MetricTypes = metricTypes;
        }

        /// <summary>
        /// Used when no duration is passed in.
        /// </summary>
        public ProjectModelsSelectViewModel(
            IList<string> selectedProjectIds, 
            string selectedMetric, 
            IList<Project> projects, 
            IList<ServerModel> revitServerModels, 
            IList<string> metricTypes
            )
        {
            SelectedProjectIds = selectedProjectIds;

            // Duration defaults to 7 only when at least one server model exists and stays null
            // otherwise; revitServerModels must not be null.
            if (revitServerModels.Count > 0)
            {
                Duration = 7;
            }

            SelectedMetric = selectedMetric;
            Projects = projects;
            Tags = new List<Tag>();
            foreach (Project project in projects)
            {
                foreach (Tag t in project.ProjectTags.Select(pt => pt.Tag))
                {
                    if (!Tags.Any(tag => tag.Id == t.Id)) Tags.Add(t);
                }
            }

            Tags = Tags.OrderBy(t => t.Value).ToList();

            RevitServerModels = revitServerModels;
            MetricTypes = metricTypes;
        }

        public IList<string> SelectedProjectIds { get; set; }
        public int? Duration { get; set; }
        public string SelectedMetric { get; set; }
        public IList<Tag> Tags { get; set; }
        public IList<Project> Projects { get; set; }
        public IList<ServerModel> RevitServerModels { get; set; }
        public IList<string> MetricTypes { get; set; }
    }
}
