/*
 * Backs the assign-template partial. It holds one task schedule's id and name, the user, the
 * candidate projects and the already assigned project ids. The Offices, Tags and
 * AssingProjectViewModels properties are recomputed from Projects on every read, so they reflect
 * the list's current contents. Offices also adds a placeholder entry for projects without an
 * office. The project rows fill in missing offices with the same label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using 
    AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Core.Services;

namespace AdministratorConsole.Models.TaskTemplateController.Partials
{
    public class AssignTemplateViewModel
    {
        private const string NO_OFFICE = "No Office";
        private const string NO_TAG = "No Tag";
        private const string LIST_SPLITTER = ", ";

        public List<int> AssignedProjectIds { get; set; } = [];
        public int TaskScheduleId { get; set; }
        public RevitUser User { get; set; }
        public string TaskScheduleName { get; set; } = string.Empty;
        public List<Project> Projects { get; set; } = [];

        /// <summary>
        /// Returns the distinct offices of the projects. If any project has no office, the nulls
        /// are dropped and one placeholder with Id -1 named "No Office" is appended last. For
        /// example, offices A, null, A yield A and then the placeholder.
        /// </summary>
        public List<Office> Offices
        {
            get
            {
                var offices = new List<Office>();
                if (Projects.Count > 0)
                    offices = Projects.Select(x => x.Office).Distinct().ToList();

                // Distinct has already collapsed every null into one entry, so this replaces it
                // with exactly one placeholder.
                if (offices.Any(x => x == null)) 
                {
                    offices = offices.Where(x => x != null).ToList();
                    offices.Add(new Office
                    {
                        Id = -1,
                        Name = NO_OFFICE
                    });
                }

                return offices;
            }
        }

        /// <summary>
        /// Collects the tags of all projects' ProjectTags and removes repeats with Distinct. It
        /// returns an empty list when there are no projects.
        /// </summary>
        public List<Tag> Tags
        {
            get
            {
                var tags = new List<Tag>();
                if (Projects.Count > 0)
                    tags = Projects.SelectMany(x => x.ProjectTags)
                        .Select(x => x.Tag)
                        .Distinct()
                        .ToList();

                return tags;
            }
        }

        /// <summary>
        /// Returns a new row list on every read, and an empty one when there are no projects.
        /// </summary>
        public List<AssigProjectViewModel> AssingProjectViewModels
        {
            get
            {
                if (Projects.Count == 0)
                    return new List<AssigProjectViewModel>();
                return MapToAssingProjectViewModels(Projects);
            }
        }

        /// <summary>
        /// Maps each project in order to a row, keeping duplicates. It works on any list passed in,
        /// not only Projects.
        /// </summary>
        public List<AssigProjectViewModel> MapToAssingProjectViewModels(List<Project> projects)
        {
            List<AssigProjectViewModel> assigProjectViewModels = [];
            foreach (Project p in projects)
            {
                AssigProjectViewModel assigProjectViewModel = MapToAssignProjectViewModel(p);
                assigProjectViewModels.Add(assigProjectViewModel);
            }

            return assigProjectViewModels;
        }

        /// <summary>
        /// A project with no office gets "No Office". Tag values are joined with ", ", so tags Red
        /// and Blue give "Red, Blue", and no tags give an empty string.
        /// </summary>
        private AssigProjectViewModel MapToAssignProjectViewModel(Project project)
        {
            return new AssigProjectViewModel
            {
                ProjectId = project.Id,
                ExternalId = project.ExternalId,
                ProjectName = project.Name,
                OfficeName = project.Office?.Name ?? NO_OFFICE,
                TagNames = string.Join(LIST_SPLITTER, project.ProjectTags.Select(pt => pt.Tag.Value))
            };
        }
    }

    public class AssigProjectViewModel()
    {
        private const string NO_OFFICE = "No Office";

        public int ProjectId { get; set; }
        public string? ExternalId { get; set; }
        public string? ProjectName { get; set; }
        /// <summary>
        /// The default matches the label used by the mapper, so a row built without an office still
        /// reads "No Office".
        /// </summary>
        public string OfficeName { get; set; } = NO_OFFICE;
        public string TagNames { get; set; } = string.Empty;
    }
}
