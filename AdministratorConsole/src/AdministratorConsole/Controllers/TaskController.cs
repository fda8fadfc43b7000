/*
 * Serves the coordinator and administrator pages for task servers, the global task server settings
 * and office fallbacks. Each action reads data through the services built in the constructor,
 * fills a view model, and renders a view or partial. Actions that change state instead put a
 * message in TempData["AlertMessage"] and redirect to the listing page, which shows that message.
 * Upgrade availability is looked up once for each distinct UpdateVersion through _dalrafenService.
 * Across the fallback actions, -1 stands for "All Offices" or "All", and it becomes null when a
 * fallback is saved.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.DataAccess.Classes;
using AdministratorConsole.Core.DataAccess.Interfaces;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Models.Shared;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Models.TaskController;
using AdministratorConsole.Models.TaskController.Partials;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.ComponentModel.Composition;
using System.Configuration;

namespace AdministratorConsole.Controllers
{
    public partial class TaskController : Controller
    {
        /// <summary>
        /// Each collaborator is created in the parameterless constructor from the shared connection
        /// strings, so every controller instance gets its own set of services instead of injected
        /// ones.
        /// </summary>
        private readonly ProjectService _projectService;
        private readonly ITaskProcessorDataRepository _taskProcessorDataAccess;
        private readonly TaskProcessorService _taskProcessorService;
        private readonly DalrafenService _dalrafenService;
        private readonly OfficeService _officeService;
        private readonly OfficeFallbackService _officeFallbackService;
        private readonly TasksService _tasksService;
        private readonly ISystemAlertDataRepository _systemAlertDataAccess;
        private readonly TaskServerGlobalSettingService _taskServerGlobalSettingService;

        public TaskController()
        {
            // ProjectService, TaskProcessorService and TasksService receive both the main database
            // and project connection strings; the remaining services receive only the main one,
            // and _dalrafenService receives none.
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _taskProcessorDataAccess = new TaskProcessorDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            _taskProcessorService = new TaskProcessorService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _dalrafenService = new DalrafenService();
            _officeService = new OfficeService(DatabaseConnectionStrings.DatabaseConnectionString);
            _officeFallbackService = new OfficeFallbackService(DatabaseConnectionStrings.DatabaseConnectionString);
            _tasksService = new TasksService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _systemAlertDataAccess = new SystemAlertDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            _taskServerGlobalSettingService = new TaskServerGlobalSettingService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Tasks -> TaskServers Page
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult TaskServers()
        {
            // Builds the task server list, then attaches upgrade flags and upgrade history links
            // to each processor, unless the upgrade check is turned off in configuration.
            TaskServersViewModel taskServerViewModel = new TaskServersViewModel();

            RevitUser user = ViewData["DalrafenUser"] as RevitUser;
            taskServerViewModel.CurrentUser = user;
            // The direct cast requires ViewData["LicenseType"] to already hold a LicenseType value
            // when the action runs.
            taskServerViewModel.LicenseType = (LicenseType)ViewData["LicenseType"];
            taskServerViewModel.CompletedTasksTime = _projectService.GetCompletedTasksTime();
            taskServerViewModel.TaskProcessors = _taskProcessorDataAccess.GetAllTaskProcessors().OrderBy(ts => ts.Server).ToList();
            bool checkDalrafenUpgrade;
            // TryParse leaves checkDalrafenUpgrade false when the app setting is missing or is not
            // "true" or "false", so the external upgrade check is off unless it is switched on
            // explicitly.
            bool.TryParse(ConfigurationManager.AppSettings["CheckDalrafenUpgrade"], out checkDalrafenUpgrade);

            taskServerViewModel.MenuNavigationModel = CreateMenuNavigationModel(user, "TaskServers");
            // With the check off, every processor is shown with no upgrade available and
            // _dalrafenService is never called.
            if (!checkDalrafenUpgrade)
            {
                foreach (var processor in taskServerViewModel.TaskProcessors)
                {
                    processor.UpgradeAvailable = false;
                }
                return View(taskServerViewModel);
            }

            // Both dictionaries are keyed by UpdateVersion, so each distinct version is queried
            // once. For example, four processors on versions X, X, Y and empty produce two keys,
            // so two availability calls and two history calls are made.
            var updateVersions = new Dictionary<string, bool>();
            var upgradeHistoryUrls = new Dictionary<string, string>();

            foreach (var processor in taskServerViewModel.TaskProcessors)
            {
                if (!string.IsNullOrEmpty(processor.UpdateVersion) && (updateVersions.ContainsKey(processor.UpdateVersion) == false))
                {
                    updateVersions.Add(processor.UpdateVersion, false);
                    upgradeHistoryUrls.Add(processor.UpdateVersion, string.Empty);
                }
            }

            try
            {
                // The keys are copied with ToList because assigning through the indexer while
                // enumerating Keys directly would invalidate the enumerator and throw.
                foreach (var key in updateVersions.Keys.ToList())
                {
                    updateVersions[key] =  _dalrafenService.IsTaskServerUpgradeAvailable(key);
                    upgradeHistoryUrls[key] = _dalrafenService.GetTaskServerCurrentUpgradeHistoryURL(key);
                }
            }
            catch (Exception e)
            {
                // One failed lookup stops the remaining lookups. Setting UpgradeVersionError then
                // forces every processor to show no upgrade, even for versions that were already
                // resolved.
                _Log.Error("Unable to retrieve task servers update details", e);
                taskServerViewModel.UpgradeVersionError = "Unable to retrieve the details of task server upgrades";
            }

            // Every processor gets both UpgradeAvailable and UpgradeHistory set here. The
            // dictionary lookups cannot miss, because every non-empty UpdateVersion was added as a
            // key above.
            foreach (var taskProcessor in taskServerViewModel.TaskProcessors)
            {
                if (string.IsNullOrEmpty(taskServerViewModel.UpgradeVersionError))
                {
                    if (!string.IsNullOrEmpty(taskProcessor.UpdateVersion))
                    {
                        taskProcessor.UpgradeAvailable = updateVersions[taskProcessor.UpdateVersion];
                        taskProcessor.UpgradeHistory = upgradeHistoryUrls[taskProcessor.UpdateVersion];
                    }
                    else
                    {
                        taskProcessor.UpgradeAvailable = false;
                        taskProcessor.UpgradeHistory = string.Empty;
                    }
                }
                else
                {
                    taskProcessor.UpgradeAvailable = false;
                    taskProcessor.UpgradeHistory = string.Empty;
                }
            }

            return View(taskServerViewModel);
        }

        /// <summary>
        /// "Task Servers -> TaskServerDetail Partial View"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult TaskServerDetail(int taskServerId)
        {
            // Renders the detail partial for one processor, with a single upgrade check that falls
            // back to "no upgrade" on any exception; UpgradeHistory is not filled here.
            TaskServerDetailViewModel viewModel = new TaskServerDetailViewModel();
            viewModel.CurrentUser = (RevitUser)ViewData["DalrafenUser"];
            viewModel.TaskProcessor = _taskProcessorDataAccess.GetTaskProcessor(taskServerId);
            
            try
            {
                // The processor's UpdateVersion is passed as is, even when it is empty.
                viewModel.TaskProcessor.UpgradeAvailable =  _dalrafenService.IsTaskServerUpgradeAvailable(viewModel.TaskProcessor.UpdateVersion);
            }
            catch (Exception e)
            {
                _Log.Error("TaskServerDetail(" + taskServerId + ") Error checking if an upgrade is available", e);
                viewModel.TaskProcessor.UpgradeAvailable = false;
            }

            return PartialView("Partials/TaskServerDetail", viewModel);
        }

        /// <summary>
        /// "Partial View for Task Servers -> Upgrade All Task Servers"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        public ActionResult UpgradeTaskServers()
        {
            // Requests an upgrade for every processor whose UpdateVersion reports an available
            // upgrade, using the same one-query-per-version deduplication as TaskServers but
            // without history links.
            var taskProcessors = _taskProcessorDataAccess.GetAllTaskProcessors();
            
            var updateVersions = new Dictionary<string, bool>();
            foreach (var taskProcessor in taskProcessors)
            {
                if (!string.IsNullOrEmpty(taskProcessor.UpdateVersion) && (updateVersions.ContainsKey(taskProcessor.UpdateVersion) == false))
                {
                    updateVersions.Add(taskProcessor.UpdateVersion, false);
                }
            }

            // Keys are copied for the same reason as in TaskServers: each assignment rewrites the
            // dictionary being iterated.
            foreach (var key in updateVersions.Keys.ToList())
            {
                updateVersions[key] =  _dalrafenService.IsTaskServerUpgradeAvailable(key);
            }
           
            var upgradedNames = new List<string>();
            foreach (var taskProcessor in taskProcessors)
            {
                // Skips processors with no version, with a version not in the map, or with no
                // available upgrade; only the last case can actually occur after the loop above.
                if (string.IsNullOrEmpty(taskProcessor.UpdateVersion) || updateVersions.ContainsKey(taskProcessor.UpdateVersion) == false || !updateVersions[taskProcessor.UpdateVersion])
                {
                    _Log.Info("No upgrade required for task processor: " + taskProcessor.Id);
                    continue;
                }
            
                _Log.Info("Starting upgrade for task processor: " + taskProcessor.Id);

                // Only processors whose status change succeeds are collected by
                // ServerProcessorName. They are then handed over together in one
                // UpdateTaskProcessors call, which happens even when the list is empty.
                if (_taskProcessorService.SetProcessorUpgradeStatusRequested(taskProcessor.Id))
                    upgradedNames.Add(taskProcessor.ServerProcessorName);
                else
                    _Log.Error("Unable to request a task server upgrade: " + taskProcessor.Id);
            }

            _taskProcessorService.UpdateTaskProcessors(upgradedNames);
            // The same confirmation is shown however many processors were actually requested,
            // including none.
            TempData["AlertMessage"] = "Task server updates have been requested";

            return RedirectToAction("TaskServers");
        }

        /// <summary>
        /// "Partial View for Task Servers -> Upgrade Task Server"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult UpgradeTaskServer(int id)
        {
            // Unlike UpgradeTaskServers, this action does not check upgrade availability. It marks
            // the status first and only then calls UpdateTaskProcessor with the server's processor
            // name.
            var taskProcessor = _taskProcessorDataAccess.GetTaskProcessor(id);

            if (taskProcessor != null)
            {
                if (_taskProcessorService.SetProcessorUpgradeStatusRequested(taskProcessor.Id))
                {
                    _Log.Info("Requested upgrade of task server: " + taskProcessor.Id);
                    _taskProcessorService.UpdateTaskProcessor(taskProcessor.ServerProcessorName);
                    TempData["AlertMessage"] = "An upgrade of " + taskProcessor.ServerProcessorName + " has been requested";
                }
                else
                {
                    _Log.Error("Unable to request a task server upgrade: " + taskProcessor.Id);
                    TempData["AlertMessage"] = "Unable to request a task server upgrade: " + taskProcessor.ServerProcessorName;
                }
            }
            else
            {
                _Log.Info("Unable to locate task server: " + id);
                TempData["AlertMessage"] = "The requested task server could not be upgraded";
            }

            return RedirectToAction("TaskServers");
        }

        /// <summary>
        /// "Partial View for Task Servers -> Pause All Task Servers"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult PauseTaskServer(int? id)
        {
            // A supplied id pauses one processor; without an id, the overload that takes only the
            // flag is used for all processors.
            if (id.HasValue)
            {
                if (_taskProcessorService.UpdateTaskProcessorPaused(id.Value, true))
                    TempData["AlertMessage"] = "The task server was successfully paused";
                else
                    TempData["AlertMessage"] = "The task server could not paused";
            }
            else
            {
                if (_taskProcessorService.UpdateTaskProcessorPaused(true))
                    TempData["AlertMessage"] = "The task servers were successfully paused";
                else
                    TempData["AlertMessage"] = "The task servers could not paused";
            }

            return RedirectToAction("TaskServers");
        }


        /// <summary>
        /// "Partial View for Task Servers -> Unpause All Task Servers"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult UnpauseTaskServer(int? id)
        {
            // Mirrors PauseTaskServer with the flag set to false.
            if (id.HasValue)
            {
                if (_taskProcessorService.UpdateTaskProcessorPaused(id.Value, false))
                    TempData["AlertMessage"] = "The task server was successfully unpaused";
                else
                    TempData["AlertMessage"] = "The task server could not unpaused";
            }
            else
            {
                if (_taskProcessorService.UpdateTaskProcessorPaused(false))
                    TempData["AlertMessage"] = "The task servers were successfully unpaused";
                else
                    TempData["AlertMessage"] = "The task servers could not unpaused";
            }

            return RedirectToAction("TaskServers");
        }

        /// <summary>
        /// Confirm screen for Task Server -> Purge Task Server
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        public ActionResult PurgeTaskServerConfirm(string id)
        {
            DeleteConfirmViewModel deleteConfirmModel = new DeleteConfirmViewModel();

            // The raw id string is appended to the target action. PurgeTaskServer binds it as
            // int?, so a non-numeric id arrives as null and the purge is skipped.
            deleteConfirmModel.TargetAction = "PurgeTaskServer/" + id;
            deleteConfirmModel.TargetController = "Task";
            deleteConfirmModel.Message = "Are you sure you want to purge this task server? The task server will no longer be registered to process tasks.";
            
            return PartialView("Partials/ConfirmMessage", deleteConfirmModel);
        }

        /// <summary>
        /// "Task Server -> Purge Task Server"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        public ActionResult PurgeTaskServer(int? id)
        {
            // When no id is supplied, nothing is purged and no message is set before the redirect.
            if (id.HasValue)
            {
                TaskProcessor purgingTaskProcessor = _taskProcessorDataAccess.GetTaskProcessor(id.Value);
                // A processor that is still listed as preferred by any project is refused. The
                // affected project names are joined with commas and logged, and the user sees only
                // a general message.
                if (purgingTaskProcessor.PreferredTaskProcessors != null && purgingTaskProcessor.PreferredTaskProcessors.Count > 0)
                {
                    string listOfMappedProjects = String.Join(",", purgingTaskProcessor.PreferredTaskProcessors.Select(t => t.Project.Name).ToList<string>());
                    _Log.Info("  ==> Would remove old task server " + purgingTaskProcessor.Server + " Last Update: " + purgingTaskProcessor.DateLastUpdated + " Last Checkin: " + purgingTaskProcessor.DateLastCheckedIn);
                    _Log.Info("  ==> But it is set as the a preferred task processor for project(s): " + listOfMappedProjects);
                    TempData["AlertMessage"] = "The task server could not be purged because it has projects assigned to it.";
                }
                else if (_taskProcessorService.PurgeTaskProcessor(purgingTaskProcessor))
                    TempData["AlertMessage"] = "The task server was successfully purged";
                else
                    TempData["AlertMessage"] = "The task server could not be purged";
            }

            return RedirectToAction("TaskServers");
        }

        /// <summary>
        /// Partial View: "Task Servers -> All Task Servers"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult GetTaskServers(string order)
        {
            AllTaskServersViewModel viewModel = new AllTaskServersViewModel();
            // The list is sorted by Server first. LINQ's OrderByDescending is stable, so
            // processors that tie on the later sort key keep their Server order, and any
            // unrecognised order value leaves the Server order as it is.
            viewModel.TaskProcessors = _taskProcessorDataAccess.GetAllTaskProcessors().OrderBy(ts => ts.Server).ToList();

            //order them by last checked in so that hte most recent is at the top
            if (order.Trim().ToLower() == "lastcheckin")
            {
                // The comparison trims and lowercases the value, so " LastCheckIn " also selects
                // the most-recent-check-in-first ordering.
                viewModel.TaskProcessors = viewModel.TaskProcessors.OrderByDescending(ts => ts.DateLastCheckedIn).ToList();
            }//order them by type alphabetically descending
            else if (order.Trim().ToLower() == "type")
            {
                // The "type" option sorts by Name in descending order.
                viewModel.TaskProcessors = viewModel.TaskProcessors.OrderByDescending(ts => ts.Name).ToList();
            }

            return PartialView("Partials/AllTaskServers", viewModel);
        }

        /// <summary>
        /// Partial View: "Task -> Configuration"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        public ActionResult Configuration()
        {
            TaskServerConfigurationModel viewModel = new TaskServerConfigurationModel();
            RevitUser user = ViewData["DalrafenUser"] as RevitUser;

            try
            {
                // Settings are grouped by GroupName into categories, with groups in the order of
                // each group's first setting from the service. A null SortOrder becomes 0. If
                // loading fails, the error is only logged and the page renders with the model's
                // default Categories.
                var taskServerSettings = _taskServerGlobalSettingService.GetTaskServerSettings().ToList();
                viewModel.Categories = taskServerSettings.GroupBy(s => s.GroupName).Select(group => new TaskServerConfigurationCategoryModel { Name = group.Key, Settings = group.Select(gs => new TaskServerConfigurationSettingModel { Name = gs.Name, Id = gs.Id, SortOrder = gs.SortOrder ?? 0, State = gs.State, Type = gs.Type, Value = gs.Value, Group = gs.GroupName, DisplayName = gs.DisplayName, Tooltip = gs.Tooltip }).ToList()}).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("Unable to retrieve task servers settings", e);
            }

            var projectPlugins = ViewData["ProjectPlugins"] as List<ProjectPlugin>;
            bool showActivityTracking;
            // Activity tracking is shown only when the system setting parses as a boolean true; a
            // missing or unparsable value leaves it hidden.
            bool.TryParse(SystemSettingsHelper.GetSystemSetting("Enable Modeling Activity Tracking"), out showActivityTracking);

            // Unlike the other pages, the menu is built inline. Space planning is shown when any
            // project plugin is named "space planning", compared without regard to case.
            viewModel.MenuNavigationModel = new MenuNavigationModel()
            {
                TopMenu = "Tasks", ActiveMenu = "TaskServers", User = user, LicenseType = (LicenseType)ViewData["LicenseType"], ShowSpacePlanning = (projectPlugins.Any(x => string.Compare(x.Name, "space planning", true) == 0)),
                ShowModelingActivity = showActivityTracking
            };
            return View(viewModel);
        }


        /// <summary>
        /// "Task -> Configuration"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        [HttpPost]
        public ActionResult Configuration(TaskServerConfigurationModel taskServerConfigurationModel)
        {
            try
            {
                // Categories are flattened back into settings that carry only Id, Name, GroupName,
                // Value and State; SortOrder, Type, DisplayName and Tooltip are not sent to the
                // update.
                var taskServerSettings = taskServerConfigurationModel.Categories.SelectMany(c => c.Settings).Select(s => new TaskServerGlobalSetting { Id = s.Id, Name = s.Name, GroupName = s.Group, Value = s.Value, State = s.State }).ToList();
                if (_taskServerGlobalSettingService.UpdateTaskServerSettings(taskServerSettings))
                    TempData["AlertMessage"] = "Updated global task server configuration.";
                else
                    TempData["AlertMessage"] = "Failed to update global task server configuration.";
            }
            catch (Exception e)
            {
                // On an exception, no alert message is set; the redirect simply reloads the stored
                // settings.
                _Log.Error("Unable to update task servers settings", e);
            }
            return RedirectToAction("Configuration");
        }

        /// <summary>
        /// "Tasks -> Fallbacks Page"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        public ActionResult Fallbacks()
        {
            // Builds a two-level tree. A synthetic "All Offices" node comes first, followed by one
            // node per office, and each node's children are the fallbacks defined for it.
            var fallbacksViewModel = new FallbacksModel();

            var user = ViewData["DalrafenUser"] as RevitUser;

            fallbacksViewModel.MenuNavigationModel = CreateMenuNavigationModel(user, "Fallbacks");

            // Fallbacks and offices are each loaded once, and the whole tree is then built in
            // memory from these two lists.
            List<OfficeFallback> officeFallbacks = _officeFallbackService.GetOfficeFallbacks().ToList();
            List<Office> offices = _officeService.GetOffices().ToList();

            // With no offices, the page renders an empty tree, even if fallbacks that apply to all
            // offices exist.
            if (offices.Count == 0)
            {
                return View(fallbacksViewModel);
            }

            //all office main entry
            List<OfficeFallback> allOfficeFallbacks = officeFallbacks.Where(t => !t.MainOfficeId.HasValue).ToList();
            // Fallbacks with no MainOfficeId apply to every office, so they go under the node with
            // id -1, the same value GetAddFallbackForm treats as "All Offices".
            fallbacksViewModel.Nodes.Add(new OfficeNode
            {
                Id = -1,
                Name = "All Offices",
                SubNodes = allOfficeFallbacks.Select(fb =>
                {
                    // A null FallbackOfficeId is shown as "All". An id that matches no loaded
                    // office leaves the name null because of the null-conditional access.
                    string fallbackName = fb.FallbackOfficeId.HasValue
                        ? offices.FirstOrDefault(o => o.Id == fb.FallbackOfficeId)?.Name
                        : "All";

                    return new OfficeNode
                    {
                        Id = fb.Id, Minutes = fb.MinutesToWait, Name = fallbackName
                    };
                }).ToList()
            });

            // Every office gets a node, in the order the service returned them, including offices
            // with no fallbacks.
            offices.ForEach(office =>
            {
                OfficeNode officeNode = new OfficeNode();
                officeNode.Id = office.Id;
                officeNode.Name = office.Name;

                List<OfficeFallback> fallbacks = officeFallbacks.Where(t => t.MainOfficeId == office.Id).ToList();
                officeNode.SubNodes = fallbacks.Select(fb =>
                {
                    string fallbackName = fb.FallbackOfficeId.HasValue
                        ? offices.FirstOrDefault(o => o.Id == fb.FallbackOfficeId)?.Name
                        : "All";

                    return new OfficeNode
                    {
                        Id = fb.Id, Minutes = fb.MinutesToWait, Name = fallbackName
                    };
                }).ToList();

                fallbacksViewModel.Nodes.Add(officeNode);
                // This return ends only the current lambda call, so ForEach moves on to the next
                // office.
                return;
            });

            return View(fallbacksViewModel);
        }

        /// <summary>
        /// Partial View for Tasks -> Fallbacks -> Add Fallback Button
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        public ActionResult GetAddFallbackForm(int id)
        {
            // For id -1 the office lookup still runs, but its result is not used, because both
            // MainOffice and MainOfficeName take the "All Offices" values instead.
            var office = _officeService.GetOffice(id);
            var fallbacks = _officeFallbackService.GetFallbacksForOffice(id);
            var viewModel = new AddFallbackFormModel
            {
                MainOffice = id == -1 ? id : office.Id,
                MainOfficeName = id == -1 ? "All Offices" : office.Name,
                AvailableOffices = _officeService.GetOffices().Where(o => o.Id != id).Where(o => !fallbacks.Any(f => f.FallbackOfficeId == o.Id)).ToList()
            };

            // The "All" choice, with id -1, is put at the front of the list only when the main
            // office has no fallback with a null target yet.
            if (!fallbacks.Any(f => f.FallbackOfficeId == null))
            {
                viewModel.AvailableOffices.Insert(0, new Office { Id = -1, Name = "All" });
            }

            return PartialView("Partials/AddFallbackForm", viewModel);
        }

        /// <summary>
        /// "Tasks -> Fallbacks -> Add"
        /// </summary>
        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        public ActionResult AddFallback(AddFallbackFormModel model)
        {
            // A -1 in MainOffice or OfficeId is stored as null, which is how Fallbacks reads "All
            // Offices" and "All" back. MinutesThreshold is passed through unchanged.
            _officeFallbackService.CreateOfficeFallback(model.MainOffice != -1 ? (int?)model.MainOffice : null, model.OfficeId != -1 ? (int?)model.OfficeId : null, model.MinutesThreshold);
            return RedirectToAction("Fallbacks", "Task");
        }
    }
}
