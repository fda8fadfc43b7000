/*
 * Holds what the project index page needs: the user, projects, tags, a coordinator flag and the
 * menu model. It builds the project-card partial model and a tag string. It also interprets two
 * settings, whether coordinators may create projects and which view is the user's default.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.ProjectController.Partials;
using AdministratorConsole.Models.Shared;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.ProjectController
{
    public class IndexViewModel
    {
        public IndexViewModel()
        {
            Projects = new List<Project>();
            Tags = new List<Tag>();
        }

        public RevitUser DalrafenUser { get; set; }
        public string CoordinatorsCanCreateProjects { get; set; }
        public string AllProjectsMessage { get; set; }
        public IList<Project> Projects { get; set; }
        public IList<Tag> Tags { get; set; }
        public Shared.MenuNavigation.MenuNavigationModel MenuNavigationModel { get; set; }

        public ProjectCardsPartialViewModel GetProjectCardsPartialViewModel()
        {
            ProjectCardsPartialViewModel viewModel = new ProjectCardsPartialViewModel();
            viewModel.Projects = this.Projects;
            viewModel.DalrafenUser = this.DalrafenUser;
            return viewModel;
        }

        /// <summary>
        /// Each Tag is wrapped in a TagLayout and the results are sorted by SequenceNo, then Value.
        /// Their ToString texts are joined with commas, and no tags give an empty string.
        /// </summary>
        public string GetProjectTags()
        {
            List<TagLayout> tagLayouts = new List<TagLayout>();
            foreach (Tag tag in this.Tags)
            {
                tagLayouts.Add(new TagLayout(tag));
            }

            return string.Join(",", tagLayouts.OrderBy(t => t.SequenceNo).ThenBy(t => t.Value).Select(t => t.ToString()));
        }

        /// <summary>
        /// A missing or empty setting allows creation, and only the text "false" denies it after
        /// trimming and ignoring case. For example, " False " gives false and "no" gives true.
        /// </summary>
        public bool CanCoordinatorsCanProjects()
        {
            if (string.IsNullOrEmpty(this.CoordinatorsCanCreateProjects))
                return true;

            return this.CoordinatorsCanCreateProjects.Trim().ToLower() != "false";
        }

        public bool IsDefaultView(string view)
        {
            // DalrafenUser and its UserSettings must be set, and setting names must not be null, or
            // this throws.
            UserSetting defaultView = this.DalrafenUser.UserSettings.FirstOrDefault(setting => setting.Name.ToLower() == "defaultprojectview");
            if (defaultView != null)
            {
                // Case-insensitive match on the stored setting, where a null value matches only a
                // null view.
                return defaultView.Value?.ToLower() == view?.ToLower();
            }

            // With no stored setting, only "index" counts as the default view, and a null view
            // throws here.
            return view.ToLower() == "index";
        }
    }
}
