/*
 * Serves the Data Viewer page of the administrator console. Index builds the full view with filter
 * lists of tags, offices and active project types, and the three Get actions return partial views
 * that refill the project panel and the data grid as filters are picked. The actions read the
 * signed-in user from ViewData["DalrafenUser"] and pass queries to services built in the
 * constructor from two connection strings. Project lookups are scoped by that user's id, while
 * export lookups take only project ids. A filter action with no usable input renders its partial
 * with an empty list and does not call the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using log4net;

using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Models.DataViewerController;

using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Helpers;

namespace AdministratorConsole.Controllers
{
    /// <summary>
    /// Exported for MEF with a non-shared policy, so each resolution creates a new controller and a
    /// new set of service objects.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class DataViewerController : Controller
    {
        private readonly ILog _logger;
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;
        private readonly DataViewerService _dataviewerService;
        private readonly TagService _tagService;
        private readonly OfficeService _officeService;
        private readonly Bim360ProjectTypeService _bim360ProjectTypeService;

        public DataViewerController()
        {
            // The logger is named after the declaring type, so log lines are tagged with this
            // controller.
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            _databaseConnectionString = DatabaseConnectionStrings.DatabaseConnectionString;
            _projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString;
            // The data viewer and tag services get both connection strings, while the office and
            // project type services get only the main database string.
            _dataviewerService = new DataViewerService(_databaseConnectionString, _projectConnectionString);
            _tagService = new TagService(_databaseConnectionString, _projectConnectionString);
            _officeService = new OfficeService(_databaseConnectionString);
            _bim360ProjectTypeService = new Bim360ProjectTypeService(_databaseConnectionString);
        }
        

        [NoCache]
        [RequiresAuthentication]
        public ActionResult Index()
        {
            _logger.Info("Index() - Loading Data Viewer View.");
            var model = new DataViewerViewModel();
            // The "as" cast yields null when the entry is absent or holds another type.
            var user = (ViewData["DalrafenUser"] as RevitUser);
            model.MenuNavigationModel = GetMenuNavigationModel(user);
            // Starts with no projects; the panel is filled later by GetProjects or
            // GetProjectsByTagIds.
            model.Projects = new List<Project>();
            model.Tags = _tagService.GetAllTags().ToList();
            model.Offices = _officeService.GetOffices().ToList();
            model.Bim360ProjectTypes = _bim360ProjectTypeService.GetActives();
            model.UserId = user.Id;
            return View("DataViewerView", model);
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult GetProjectsByTagIds(List<int> tagIds, int userId)
        {
            _logger.Info("GetProjectsByTagIds() - Getting models by tag ids.");
            List<Project> projects = new List<Project>();
            var user = (ViewData["DalrafenUser"] as RevitUser);
            // The query runs only for a known user with at least one tag id. If tagIds is null or
            // empty, the panel renders with no projects.
            if (user != null && tagIds != null && tagIds.Count > 0)
            {
                // Scopes the query by the id of the user taken from ViewData, not by the userId
                // request argument.
                projects = _dataviewerService.ProjectsByTagIdsAndUserId(tagIds, user.Id);
            }
            var model = new DataViewerViewModel();
            model.Projects = projects;

            return PartialView("Partials/_ProjectPanelView", model);
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult GetProjects(List<int> tagIds, List<int> officeIds, List<int> projectTypeIds, int userId)
        {
            _logger.Info("GetProjects() - Getting models by tag, office or project type ids.");
            List<Project> projects = new List<Project>();
            var user = (ViewData["DalrafenUser"] as RevitUser);
            // At least one of the three lists must be non-null and non-empty. For example, tagIds
            // empty, officeIds [3] and projectTypeIds null passes, and the service receives all
            // three lists as given.
            if (user != null && ((tagIds != null && tagIds.Count > 0) || (officeIds != null && officeIds.Count > 0) || (projectTypeIds != null && projectTypeIds.Count > 0)))
            {
                projects = _dataviewerService.Projects(tagIds, officeIds, projectTypeIds, user.Id);
            }
            var model = new DataViewerViewModel();
            model.Projects = projects;

            return PartialView("Partials/_ProjectPanelView", model);
        }


        [NoCache]
        [RequiresAuthentication]
        public ActionResult GetModelExportsByProjects(List<int> projectIds)
        {
            _logger.Info("GetModelExportsByProjects() - Getting model models.");
            List<DataViewerModel> dataviewerModels = new List<DataViewerModel>();
            // A null or empty list skips the service, and the grid renders with no rows.
            if (projectIds != null && projectIds.Count > 0)
            {
                dataviewerModels = _dataviewerService.GetDataViewerModelsByProjectIds(projectIds);
            }
            var model = new DataViewerViewModel();
            model.Models = dataviewerModels;

            // Renders the grid partial, not the project panel partial used by the two project
            // actions.
            return PartialView("Partials/_DataViewerGridView", model);
        }

        /// <summary>
        /// Builds the menu state with Data/DataViewer marked active. The space planning entry is
        /// shown only when a project plugin is named "space planning", compared ignoring case.
        /// </summary>
        private MenuNavigationModel GetMenuNavigationModel(RevitUser user)
        {
            var projectPlugins = (ViewData["ProjectPlugins"] as List<ProjectPlugin>);

            // A missing or unparseable setting leaves the flag false, which hides modeling
            // activity.
            bool.TryParse(SystemSettingsHelper.GetSystemSetting("Enable Modeling Activity Tracking"), out bool enableModelingActivityTracking);

            return new MenuNavigationModel()
            {
                TopMenu = "Data",
                ActiveMenu = "DataViewer",
                User = user,
                LicenseType = (LicenseType)ViewData["LicenseType"],
                ShowSpacePlanning = projectPlugins.Any(x => string.Compare(x.Name, "space planning", true) == 0),
                ShowModelingActivity = enableModelingActivityTracking,
            };
        }
    }
}
