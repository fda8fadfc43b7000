/*
 * Serves the Program module of the space-planning controller: a pivot summary and its drill-down
 * grid, the main program page, the requirements editor partial, duplicating one requirement and
 * clearing all program data. Each action resolves a program service from a project id or external
 * id, reads setup data such as room types, levels, functional areas, departments,
 * requirement-category custom parameters and project settings, and projects it into view models or
 * ViewBag/ViewData entries. CanModifyProgram gates clearing and is also passed to views as a flag.
 * Private helpers build the connection string, the area unit abbreviation, department display
 * names, the scenario list and custom parameter field names.
 */
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.SpacePlanningController;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.ProjectSummaryPivotGrid;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using DevExpress.Web.Mvc;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Web.Hosting;
using System.Web.Mvc;

using Project = AdministratorConsole.Core.Models.DB.Project;
using DepartmentViewModel = AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram.DepartmentViewModel;

using AdministratorConsole.ProjectType.SpacePlanning.Helpers;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        #region Module - Program

        /// <summary>
        /// Get program summary (by Dept/Level this uses the PivotView)
        /// </summary>
        /// <param name="id">ProjectId/ExternalId</param>
        /// <returns>ProgramPivotSummaryPartial</returns>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult ProgramPivotSummaryPartial(string id)
        {
            var programService = ProjectProgramServiceHelper.GetProgramServiceInstance(id);

            // we need to get the program setup parameters since the program parameters are an expanded version
            var project = _projectDataAccess.GetProject(id);
            // Keeps only parameters whose Element string equals the name of the Requirement enum
            // member, so parameters of other categories are excluded.
            var projectSetupParameters = _projectSetupService.GetParameters(project.Id).Where(x => x.Element == CustomParameterCategoryEnum.Requirement.ToString());

            // Create dictionary for the custom parameters
            var calculationParameters = new Dictionary<string, RoomRequirementPivotSummaryParameterModel>();
            if (projectSetupParameters != null)
            {
                // ToDictionary keys on the parameter name, so two requirement parameters with the
                // same name would make this call throw.
                calculationParameters = projectSetupParameters.ToDictionary(k => k.Name, k => new RoomRequirementPivotSummaryParameterModel
                {
                    Name = k.Name,
                    DataType = k.DataType,
                    Value = k.Value
                });
            }

            // Pivot settings come from the same helper call the drill-down action uses, so both
            // build on the same grid settings.
            ViewBag.PivotGridSettings = ProjectSumaryPivotGridFeaturesHelper.CreateDrillDownPivotGridSettings(null);

            // Get Summary
            var summary = programService.GetProjectSummary();
            return PartialView("ProjectProgram/Summary/Partial/_ProgramPivotSummaryPartial", summary);
        }


        /// <summary>
        /// Get project summary Drill down
        /// </summary>
        /// <param name="id">ProjectId/ExternalId</param>
        /// <param name="rowIndex">Row Summary index</param>
        /// <param name="columnIndex">Column Summary index</param>
        /// <param name="isResetGridViewPageIndex">Reset data summary</param>
        /// <returns>ProgramSummaryDrillDownGridViewPartial</returns>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult ProgramSummaryDrillDownGridViewPartial(string id, int? rowIndex, int? columnIndex, bool? isResetGridViewPageIndex)
        {
            var programService = ProjectProgramServiceHelper.GetProgramServiceInstance(id);


            // The drill-down works over the detailed summary rows rather than the aggregated
            // summary shown in the pivot.
            var summaries = programService.GetProjectSummaryDetails();
            // Stays null when either index is missing, so the view then receives a null model.
            object drillDownDataSource = null;

            if (rowIndex != null && columnIndex != null)
            {
                // The helper takes the column index before the row index, the reverse of this
                // action's parameter order.
                drillDownDataSource = PivotGridExtension.CreateDrillDownDataSource(ProjectSumaryPivotGridFeaturesHelper.CreateDrillDownPivotGridSettings(null), summaries, columnIndex.Value, rowIndex.Value);
            }

            // The flag is only placed in ViewBag when the caller sends it, so the view must cope
            // with it being absent.
            if (isResetGridViewPageIndex != null)
            {
                ViewBag.IsResetGridViewPageIndex = isResetGridViewPageIndex.Value;
            }

            return PartialView("ProjectProgram/Summary/Partial/_ProgramSummaryDrillDownGridViewPartial", drillDownDataSource);
        }


        /// <summary>
        /// Load the main program screen
        /// </summary>
        /// <param name="id">Project ID or External ID</param>
        /// <returns>View - Program/Index</returns>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Program(string id)
        {
            // InitializeLayout returns a dynamic object, and Section is set afterwards so the
            // shared layout knows which module is active.
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "Program";
            ViewData[CAN_MODIFY_PROGRAM] = CanModifyProgram(id, GetCurrentUser());

            ViewBag.Title = $"Define the Program Requirements, based on the Room Types, Levels, Departments and Areas defined.";
            // The null-conditional leaves ActiveScenario null when the program has no active
            // scenario.
            ViewBag.ActiveScenario = ProjectProgramServiceHelper.GetProgramServiceInstance(id).GetActiveScenario()?.Name;

            return View("ProjectProgram/Program/Index");
        }

        /// <summary>
        /// Duplicates a program
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult DuplicateProgram(string projectId, int id)
        {
            // Any exception from resolving the service or duplicating is logged and turned into a
            // TempData message, so the user is redirected back in both outcomes.
            try
            {
                var programService = GetProgramServiceInstance(projectId);
                programService.DuplicateRequirement(id);
                TempData["AlertMessage"] = "Program Requirement successfully duplicated";
            }
            catch (Exception exc)
            {
                _Log.Error($"Duplicate({id}): Error duplicating Program Requirement", exc);
                TempData["AlertMessage"] = "Error duplicating Program Requirement";
            }

            // The message in TempData survives this redirect and can be read by the next request.
            return RedirectToAction("Program/" + projectId);
        }

        /// <summary>
        /// Returns the project's database connection string
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        private string GetProjectDatabase(Project project)
        {
            // Every occurrence of the "[DatabaseName]" token in the shared connection string
            // template is replaced with this project's database name.
            return DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
        }

        /// <summary>
        /// Returns the project's database connection string
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        private string GetProjectDatabase(string projectId)
        {
            // Accepts either form of id that GetProject resolves, then delegates to the Project
            // overload.
            var project = _projectDataAccess.GetProject(projectId);
            return GetProjectDatabase(project);
        }

        /// <summary>
        /// Returns the unit based on the Program Setup settings
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        private string GetProgramSetupUnit(int projectId)
        {
            // Maps the stored Units setting to its abbreviation, for example "Metric" gives "SM";
            // any other stored value makes the indexer below throw KeyNotFoundException.
            Dictionary<string, string> unitDescriptions = new Dictionary<string, string>();
            unitDescriptions.Add("Imperial", "SF");
            unitDescriptions.Add("Metric", "SM");

            IProjectSettingRepository projectSettingRepository = new ProjectSettingRepository();
            var projectSetupService = new ProjectSettingService(projectSettingRepository);

            // The null-conditional turns a missing setting into null, which returns an empty unit
            // instead of failing.
            string programSetupUnitKey = projectSetupService.Get("Units", projectId, PROJECT_SETUP_SETTING)?.Value;
            if (programSetupUnitKey == null)
            {
                return string.Empty;
            }
            return unitDescriptions[programSetupUnitKey];
        }

        /// <summary>
        /// Builds the requirements editor model: lookup lists for room types, levels, functional
        /// areas, departments and scenarios, the custom parameter columns and every room
        /// requirement with its parameter values, plus ViewData for the unit, edit permission,
        /// external id and the one-to-one setting.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult ProgramRequirementsPartial(string ExternalId)
        {
            var project = _projectDataAccess.GetProject(ExternalId);

            ViewData["Unit"] = GetProgramSetupUnit(project.Id);
            ViewData[CAN_MODIFY_PROGRAM] = CanModifyProgram(ExternalId, GetCurrentUser());
            ViewData["ExternalId"] = project.ExternalId;

            IProjectSettingRepository projectSettingRepository = new ProjectSettingRepository();
            var projectSetupService = new ProjectSettingService(projectSettingRepository);
            var isRoomRequirementOneToOneSetting = projectSetupService.Get("IsRoomRequirementOneToOne", project.Id, PROJECT_SETUP_SETTING);
            bool isRoomRequirementOneToOne = false;
            // TryParse leaves the flag false when the setting is missing or its value is not a
            // boolean string; "True" and "true" both parse as true.
            bool.TryParse(isRoomRequirementOneToOneSetting?.Value, out isRoomRequirementOneToOne);
            ViewData["IsRoomRequirementOneToOne"] = isRoomRequirementOneToOne;

            GetProjectDatabase(project);

            var programService = GetProgramServiceInstance(ExternalId);

            // These Select projections are deferred, so the view models are created when the view
            // enumerates them.
            var roomTypes = _projectSetupService.GetRoomTypes(project.Id).Select(r => new RoomTypeViewModel
            {
                RoomTypeId = r.Id,
                Name = r.Name
            });

            var levels = _projectSetupService.GetLevels(project.Id).Select(l => new LevelViewModel
            {
                LevelId = l.Id,
                Name = l.Name
            });

            var functionalAreasSetup = _projectSetupService.GetFunctionalAreas(project.Id);
            var groupings = functionalAreasSetup.Select(g => new FunctionalAreaViewModel
            {
                Id = g.Id,
                Name = g.Name
            });


            var departments = _projectSetupService.GetDepartments(project.Id);
            var departmentGroupings = GetDepartmentViewModelFromDepartment(departments);

            List<ParameterViewModel> customParameters = new List<ParameterViewModel>();

            // Same Requirement-category filter as the pivot summary, so the editor columns match
            // the parameters used there.
            var parameters = _projectSetupService.GetParameters(project.Id).Where(x => x.Element == CustomParameterCategoryEnum.Requirement.ToString());

            if (parameters != null)
            {
                // Name is the generated field name used to identify the column, while Caption
                // keeps the original parameter name for display.
                customParameters = parameters
                    .Select(x => new ParameterViewModel
                    {
                        Name = GetCustomParameterName(x),
                        Caption = x.Name,
                        DataType = x.DataType,
                        Description = x.Description,
                        Value = x.Value,
                        Range = x.Range,
                        IsCalculatedParameter = x.IsCalculatedParameter
                    })
                    .ToList();
            }

            var lRequirements = programService.GetRoomRequirementsWithParameters();

            // Each requirement keeps its source dictionary keys; a null CustomParameters becomes
            // an empty dictionary so the view can read it without null checks.
            var requirements = lRequirements.Select(x =>
             new RoomRequirementWithParameterModel_Main
             {
                 Id = x.Id,
                 Area = x.Area,
                 CreatedBy = x.CreatedBy,
                 CreatedDate = x.CreatedDate,

                 CustomParameters = x.CustomParameters != null ? x.CustomParameters.ToDictionary(k => k.Key, k => new RoomRequirementParameterModel_Main
                 {
                     Name = k.Value.Name,
                     DataType = k.Value.DataType,
                     Description = k.Value.Description,
                     Value = k.Value.Value,
                     Range = k.Value.Range,
                     Formula = k.Value.Formula,
                     IsCalculatedParameter = k.Value.IsCalculatedParameter
                 }) : new Dictionary<string, RoomRequirementParameterModel_Main>(),

                 DepartmentId = x.DepartmentId,
                 ExternalId = x.ExternalId,
                 FunctionalAreaId = x.FunctionalAreaId,
                 LevelId = x.LevelId,
                 Name = x.Name,
                 NoRooms = x.NoRooms,
                 ReqId = x.ReqId,
                 RoomTypeId = x.RoomTypeId,
                 ScenarioId = x.ScenarioId,
                 RawCustomParameters = x.RawCustomParameters
             });
            // The scenario list always starts with a "(None)" entry ahead of the program's
            // scenarios.
            var scenarios = GetAvailableScenariosForProgram(programService);

            var requirementViewModel = new RequirementViewModel();
            requirementViewModel.RoomTypes = roomTypes;
            requirementViewModel.Levels = levels;
            requirementViewModel.Groupings = groupings;
            requirementViewModel.Departments = departmentGroupings;
            requirementViewModel.Scenarios = scenarios;
            requirementViewModel.CustomParameters = customParameters;
            requirementViewModel.Requirements = requirements;
            requirementViewModel.IsRoomRequirementOneToOne = isRoomRequirementOneToOne;

            return PartialView("ProjectProgram/Program/Partial/_ProgramRequirementsPartial", requirementViewModel);
        }

        /// <summary>
        /// Returns a collection of Department view models based on collection of Departments
        /// </summary>
        /// <param name="departments"></param>
        /// <returns></returns>
        private IEnumerable<DepartmentViewModel> GetDepartmentViewModelFromDepartment(IEnumerable<Department> departments)
        {
            // Display names include the full department number when one exists, for example
            // "Surgery" with "2.1" becomes "Surgery - (2.1)"; a blank or whitespace number gives
            // just "Surgery".
            var groupings = new List<DepartmentViewModel>();
            foreach (var department in departments)
            {
                var group = new DepartmentViewModel();
                group.Id = department.Id;
                group.Name = string.IsNullOrWhiteSpace(department.FullDepartmentNumber) ?
                    department.Name :
                    $"{department.Name} - ({department.FullDepartmentNumber})";
                groupings.Add(group);
            }

            return groupings;
        }

        private static List<ScenarioViewModel> GetAvailableScenariosForProgram(IProjectProgramService projectProgramService)
        {
            // The first entry is "(None)" with its Id left at the default, so choosing it means no
            // scenario; a null result from GetScenarios leaves only that entry.
            var currentProgramScenarios = projectProgramService.GetScenarios();
            // We create a null option as the first item in the list
            var availableScenarios = new List<ScenarioViewModel> {
                new ScenarioViewModel {
                    Name = "(None)"
                }
            };

            if (currentProgramScenarios != null)
            {
                availableScenarios.AddRange(currentProgramScenarios.Select(x => new ScenarioViewModel { Id = x.Id, Name = x.Name }));
            }

            return availableScenarios;
        }

        // Drop Program data by project/external id
        [NoCache]
        [RequiresAuthentication]
        [HttpPost]
        public ActionResult ClearProgramData(string projectId)
        {
            // Permission is checked before the service is resolved, so an unauthorized caller gets
            // 403 and nothing is touched.
            if (!CanModifyProgram(projectId, GetCurrentUser()))
            {
                return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
            }
            var projectProgramService = GetProgramServiceInstance(projectId);

            // The clear runs through ExecuteProcess and the action then answers 200 with no body.
            ExecuteProcess(() => projectProgramService.ClearProgramData());
            return new HttpStatusCodeResult(HttpStatusCode.OK);
        }
        /// <summary>
        /// Builds a field name from the parameter name with spaces removed and its id appended, for
        /// example "Net Area" with Id 12 gives "CP_NetArea_12"; the id keeps names distinct when
        /// names collide after spaces are removed.
        /// </summary>
        private string GetCustomParameterName(Parameter parameter)
        {
            if (parameter == null)
            {
                // A null parameter yields an empty name instead of throwing.
                return string.Empty;
            }

            return $"CP_{parameter.Name.Replace(" ", "")}_{parameter.Id}";
        }
        #endregion

    }
}
