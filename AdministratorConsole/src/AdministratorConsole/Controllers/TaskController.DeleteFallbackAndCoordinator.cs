/*
 * Serves the administrator's office-fallback tree and the coordinator's task dashboard.
 * DeleteFallback removes one fallback by id and then rebuilds the whole tree: a synthetic root
 * holds the fallbacks that have no main office, and each office gets one node holding its own
 * fallbacks. Each coordinator action reads the current user from ViewData, finds that user's
 * offices and their active projects, and queries tasks for those project ids. TaskCoordinatorView
 * and CoordinatorChartRebinding group tasks by creation date and hour in the same way.
 * DrillDownCoordinatorGridViewPartial returns the tasks of one status within one hour.
 */
using System;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Models.TaskController;
using log4net;
using System.Linq;
using System.Collections.Generic;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using Newtonsoft.Json;
using System.Xml.Serialization;
using AdministratorConsole.Models.TaskController.Partials;
using AdministratorConsole.Core.Models.Exceptions;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Core.Helpers;
using System.ServiceModel;
using AdministratorConsole.Core.DataAccess.Interfaces;
using AdministratorConsole.Core.DataAccess.Queries;
using System.Data;
using AdministratorConsole.Core.Globals;
using System.Diagnostics;

namespace AdministratorConsole.Controllers
{
    public partial class TaskController : Controller
    {
        /// <summary>
        /// Used only to record start or end dates that fail to parse, at Info level, so bad input
        /// falls back to the default date instead of failing the request.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Administrator")]
        public ActionResult DeleteFallback(string id)
        {
            int result;
            // An empty or non-numeric id, such as "abc", skips the delete but still returns the
            // refreshed tree, so the partial always re-renders.
            if (!string.IsNullOrEmpty(id) && int.TryParse(id, out result))
            {
                _officeFallbackService.Delete(result);
            }

            // Both lists are loaded once, because the office name is looked up by id for every
            // fallback in both the root and the per-office nodes.
            var officeFallbacks = _officeFallbackService.GetOfficeFallbacks().ToList();
            var offices = _officeService.GetOffices().ToList();
            // A fallback with no MainOfficeId applies to all offices, so it is placed under the
            // root node with Id -1 instead of under any office.
            var mainFallbacks = officeFallbacks.Where(t => !t.MainOfficeId.HasValue).ToList();

            var fallbacksViewModel = new FallbacksModel();
            // A fallback without a FallbackOfficeId is labelled "All". One whose fallback office
            // id matches no office gets a null Name through the ?. operator.
            fallbacksViewModel.Nodes.Add(new OfficeNode()
            {
                Id = -1,
                Name = "All Offices",
                SubNodes = mainFallbacks.Select(fb => new OfficeNode()
                {
                    Id = fb.Id,
                    Minutes = fb.MinutesToWait,
                    Name = fb.FallbackOfficeId.HasValue ? offices.FirstOrDefault(o => o.Id == fb.FallbackOfficeId.Value)?.Name : "All"
                }).ToList()
            });

            // Every office gets a node even when it has no fallbacks, in which case SubNodes is
            // empty. Nodes follow the order returned by GetOffices.
            offices.ForEach(office =>
            {
                var officeNode = new OfficeNode();
                officeNode.Id = office.Id;
                officeNode.Name = office.Name;
                // The lifted comparison is false when MainOfficeId is null, so root-level
                // fallbacks never appear again under an office.
                var fallbacks = officeFallbacks.Where(t => t.MainOfficeId == office.Id).ToList();
                officeNode.SubNodes = fallbacks.Select(fb => new OfficeNode()
                {
                    Id = fb.Id,
                    Minutes = fb.MinutesToWait,
                    Name = fb.FallbackOfficeId.HasValue ? offices.FirstOrDefault(o => o.Id == fb.FallbackOfficeId.Value)?.Name : "All"
                }).ToList();
                fallbacksViewModel.Nodes.Add(officeNode);
            });
            return PartialView("Partials/OfficeFallbackTreeView", fallbacksViewModel);
        }

        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult TaskCoordinatorView()
        {
            var model = new TaskCoordinatorViewModel();

            // The as cast gives null if ViewData lacks a user of this type, and user.Id would then
            // throw.
            var user = ViewData["DalrafenUser"] as RevitUser;
            var offices = _officeService.GetOfficesByUserId(user.Id);

            model.Offices = offices.Select(office => office.Name).ToList();
            model.ServersAvailable = _officeService.GetOfficeTaskProcessors(offices).Count();
            var projects = _officeService.GetOfficeProjects(offices).Where(p => p.Active);
            model.ActiveProjects = projects.Count();
            var projectIds = projects.Select(p => p.Id).ToList();
            // The queue count covers only new tasks in the active projects of the user's offices.
            model.TasksInQueue = _tasksService.GetAllNewTasks(projectIds).Count();

            var systemAlerts = _systemAlertDataAccess.GetActiveAlerts();

            var responsibleTaskProcessors = _taskProcessorDataAccess.GetTaskProcessorsForUser(user.Id);

            // General administration alerts go to every coordinator. Task processor alerts go only
            // to users responsible for the processor, matched when Context equals "Server\Name";
            // for example, server "S1" with processor "P" matches Context "S1\P".
            var alertsForUser = systemAlerts.Where(i => i.SystemAlertCategoryId == SystemAlertCategory.GeneralAdministration
                    || (i.SystemAlertCategoryId == SystemAlertCategory.TaskProcessors
                        && responsibleTaskProcessors.Select(t => t.Server + "\\" + t.Name).Contains(i.Context)));

            // TaskServer uses the same "Server\Name" key to show the processor name. General
            // alerts match no processor and show "-".
            model.Alerts = alertsForUser.Select(alert => new AlertViewModel()
            {
                TaskServer = responsibleTaskProcessors.FirstOrDefault(processor => processor.Server + "\\" + processor.Name == alert.Context)?.Name ?? "-",
                DateCreated = alert.DateCreated,
                Message = alert.Message
            }).ToList();


            // The dashboard chart always covers the 24 hours up to now, in local time.
            var now = DateTime.Now;
            var endTime = now;
            var startTime = now.AddHours(-24);

            // The group key is the culture-dependent short date plus the hour. For example, tasks
            // created at 14:05 and 14:50 on the same day share the key "<date> - 14".
            foreach (var taskGroup in _tasksService.GetAllTasks(projectIds, startTime, endTime).GroupBy(task => task.DateCreated.ToString("d") + " - " + task.DateCreated.Hour))
            {
                foreach (var task in taskGroup)
                {
                    // One entry is added per task, not per status. Each entry carries the number
                    // of tasks with the same status in the same hour, so an hour with three "New"
                    // tasks yields three entries, each with Count 3. CreatedTime is truncated to
                    // the start of the hour.
                    model.Tasks.Add(new OfficeTasksViewModel
                    {
                        Count = taskGroup.Where(g => g.Status == task.Status).Count(),
                        HourCreated = taskGroup.Key,
                        CreatedTime = new DateTime(task.DateCreated.Year, task.DateCreated.Month, task.DateCreated.Day, task.DateCreated.Hour, 0, 0),
                        Status = task.Status,
                        Task = task
                    });
                }
            }

            model.StartTime = startTime;
            model.EndTime = endTime;

            // Marks "Coordinator" as the active item under the Tasks top menu.
            model.MenuNavigationModel = CreateMenuNavigationModel(user, "Coordinator");
            return View(model);
        }

        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult CoordinatorChartRebinding(string startDate, string endDate)
        {
            var user = (RevitUser)ViewData["DalrafenUser"];
            var offices = _officeService.GetOfficesByUserId(user.Id);
            var activeProjectIds = _officeService.GetOfficeProjects(offices).Where(p => p.Active).Select(p => p.Id).ToList();

            // Start defaults to this time yesterday. A blank value, "all" or either date
            // placeholder text counts as no input, and a parse failure also keeps the default.
            var dateStart = DateTime.Now.AddDays(-1);
            if ((startDate != null && startDate.Trim().Length > 0) && (startDate.Trim().ToLower() != "all") && (startDate.Trim().ToLower() != "mm#dd#yyyy") && (startDate.Trim().ToLower() != "mm/dd/yyyy"))
            {
                try
                {
                    dateStart = DateTimeHelper.ParseDateTime(startDate);
                }
                catch(Exception ex)
                {
                    _Log.Info("CompletedTaskRebinding(): Unable to parse start date", ex);
                }
            }
            // Start snaps to 00:00:01 and end to 23:59:59 of their days, so whole days are
            // requested, except for the first second of the start day.
            var startTime = new DateTime(dateStart.Year, dateStart.Month, dateStart.Day, 0, 0, 1);
            
            var dateEnd = DateTime.Now;
            if ((endDate != null && endDate.Trim().Length > 0) && (endDate.Trim().ToLower() != "all") && (endDate.Trim().ToLower() != "mm#dd#yyyy") && (endDate.Trim().ToLower() != "mm/dd/yyyy"))
            {
                try
                {
                    dateEnd = DateTimeHelper.ParseDateTime(endDate);
                }
                catch(Exception ex)
                {
                    _Log.Info("CompletedTaskRebinding(): Unable to parse end date", ex);
                }
            }
            var endTime = new DateTime(dateEnd.Year, dateEnd.Month, dateEnd.Day, 23, 59, 59);

            // Only the range and the task entries are filled; the other fields keep their defaults
            // because only the chart partial is rendered.
            TaskCoordinatorViewModel model = new TaskCoordinatorViewModel();
            model.StartTime = startTime;
            model.EndTime = endTime;

            // Same hourly grouping and per-task entries as TaskCoordinatorView, so the rebound
            // chart matches the initial one.
            foreach (var taskGroup in _tasksService.GetAllTasks(activeProjectIds, startTime, endTime).GroupBy(task => task.DateCreated.ToString("d") + " - " + task.DateCreated.Hour))
            {
                foreach (var task in taskGroup)
                {
                    model.Tasks.Add(new OfficeTasksViewModel
                    {
                        Count = taskGroup.Where(g => g.Status == task.Status).Count(),
                        HourCreated = taskGroup.Key,
                        CreatedTime = new DateTime(task.DateCreated.Year, task.DateCreated.Month, task.DateCreated.Day, task.DateCreated.Hour, 0, 0),
                        Status = task.Status,
                        Task = task
                    });
                }
            }
            return PartialView("Partials/CoordinatorChart", model);
        }

        [NoCache]
        [RequiresAuthentication(AuthenticationLevel = "Coordinator")]
        public ActionResult DrillDownCoordinatorGridViewPartial(string startDate, string status)
        {
            var user = (RevitUser)ViewData["DalrafenUser"];
            var offices = _officeService.GetOfficesByUserId(user.Id);
            var activeProjectIds = _officeService.GetOfficeProjects(offices).Where(p => p.Active).Select(p => p.Id).ToList();

            // Without both a start and a status, an empty list is rendered.
            List<Task> tasks = new List<Task>();
            if (!string.IsNullOrEmpty(startDate) && !string.IsNullOrEmpty(status))
            {
                // Unlike the chart actions, an unparseable date here throws from DateTime.Parse.
                // The window is one hour from the given time, matching one chart bucket, and
                // status is filtered in memory.
                var startTime = DateTime.Parse(startDate);
                var endTime = startTime.AddHours(1);
                tasks = _tasksService.GetAllTasks(activeProjectIds, startTime, endTime).Where(task => task.Status == status).ToList();
            }
            return PartialView("Partials/CoordinatorDrilldown", tasks);
        }

        /// <summary>
        /// Adds nothing beyond the base controller's disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private MenuNavigationModel CreateMenuNavigationModel(RevitUser user, string activeMenu)
        {
            // Space planning is shown when any plugin's name equals "space planning", ignoring
            // case. The Any call requires this ViewData entry to hold a list.
            var projectPlugins = ViewData["ProjectPlugins"] as List<ProjectPlugin>;

            bool modelingActivitySetting;
            // If the setting is missing or not a boolean, TryParse leaves the flag false, so
            // modeling activity stays hidden.
            bool.TryParse(SystemSettingsHelper.GetSystemSetting("Enable Modeling Activity Tracking"), out modelingActivitySetting);

            // The LicenseType cast unboxes the ViewData value and throws if the entry is absent.
            return new MenuNavigationModel
            {
                TopMenu = "Tasks",
                ActiveMenu = activeMenu,
                User = user,
                LicenseType = (LicenseType)ViewData["LicenseType"],
                ShowSpacePlanning = projectPlugins.Any(x => string.Compare(x.Name, "space planning", true) == 0),
                ShowModelingActivity = modelingActivitySetting,
            };
        }
    }
}
