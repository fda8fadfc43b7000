/*
 * Handles the Program grid's batch save, the program workbook download, and the page setup shared
 * by the space planning project screens. The batch save first collects the custom room requirement
 * parameter values posted for each grid column. It then applies the grid's inserts, updates and
 * deletes, in that order, through a ProjectProgramService built on the project's own database, and
 * ends with a redirect to the Program page. The export builds five worksheets from that service
 * and the project setup service and streams them back as an XLSX download. InitializeLayout checks
 * the external project id, prepares the project and fills the view model and ViewData that the
 * setup pages read.
 */
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Spreadsheet;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using DevExpress.Spreadsheet;
using DevExpress.Web.Mvc;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using AdministratorConsole.ProjectType.SpacePlanning.Models.Export;

using AdministratorConsole.ProjectType.SpacePlanning.Helpers;
using Project = AdministratorConsole.Core.Models.DB.Project;
using AdministratorConsole.Core.Globals;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult BatchEditingRequirementsModel([ModelBinder(typeof(DevExpressEditorsBinder))] MVCxGridViewBatchUpdateValues<RoomRequirementWithParameterModel, int> updateValues)
        {
            // The grid posts the project's external id as a request parameter rather than an
            // action argument; it is used both to find the project and as the redirect target at
            // the end.
            string extProjId = Request.Params["ExternalId"];
            Project project = _projectDataAccess.GetProject(extProjId);
            string dbName = GetProjectDatabase(project);
            // Every repository except ParametersRepository is given the project's database name,
            // so requirement reads and writes go to the database resolved for this project.
            var programService = new ProjectProgramService(
                new RequirementsRepository(dbName),
                new ActualSpaceRepository(dbName),
                new ScenarioRepository(dbName),
                new AdjacencyRuleRepository(dbName),
                new ParametersRepository()
            );

            // Only custom parameters whose Element is the room requirement category are read from
            // the post; each one's column is found by the name GetCustomParameterName gives it.
            var customRequirementParams = _projectSetupService.GetParameters(project.Id).Where(x => x.Element == CustomParameterCategoryEnum.ROOMREQUIREMENT.ToString());

            if (customRequirementParams == null)
            {
                customRequirementParams = new List<Parameter>();
            }
            //row index -> parameter id and value
            var customParameterUpdates = new Dictionary<int, List<ParameterEntryModel>>();
            // Inserted rows have no key yet, so their values are keyed by the row's 1-based
            // position in the posted insert list instead of a requirement id.
            var customParameterInserts = new Dictionary<int, List<ParameterEntryModel>>();
            foreach (var param in customRequirementParams)
            {
                // Update values arrive keyed by the grid row key, which the update loop below
                // looks up as roomRequirement.Id.
                var columnValues = GridViewExtension.GetBatchUpdateValues<int, string>(GetCustomParameterName(param)); //row index -> value
                var insertValues = GridViewExtension.GetBatchInsertValues<string>(GetCustomParameterName(param));
                // The counter restarts for each parameter, so position n in every parameter's
                // insert list refers to the same new row n.
                int rowIndex = 0;
                if (columnValues != null && columnValues.Any())
                {
                    foreach (var rowParam in columnValues)
                    {
                        // Empty cells are skipped, so a cell left or made empty writes nothing for
                        // that parameter rather than storing a blank value.
                        if (!string.IsNullOrEmpty(rowParam.Value))
                        {
                            if (customParameterUpdates.ContainsKey(rowParam.Key))
                            {
                                customParameterUpdates[rowParam.Key].Add(new ParameterEntryModel() { Id = param.Id, Value = PrepareParameterValue(param, rowParam.Value) });
                            }
                            else
                            {
                                customParameterUpdates.Add(rowParam.Key, new List<ParameterEntryModel>() { new ParameterEntryModel() { Id = param.Id, Value = PrepareParameterValue(param, rowParam.Value) } });
                            }
                        }
                    }
                }

                if (insertValues != null && insertValues.Any())
                {
                    foreach (var newValues in insertValues)
                    {
                        // Incremented before the empty check so that skipped cells still advance
                        // the position; with insert values A = ["x", ""] and B = ["", "y"] the
                        // result is {1: [A=x], 2: [B=y]}.
                        rowIndex++;
                        if (!string.IsNullOrEmpty(newValues))
                        {
                            if (customParameterInserts.ContainsKey(rowIndex))
                            {
                                customParameterInserts[rowIndex].Add(new ParameterEntryModel() { Id = param.Id, Value = PrepareParameterValue(param, newValues) });
                            }
                            else
                            {
                                customParameterInserts.Add(rowIndex, new List<ParameterEntryModel>() { new ParameterEntryModel() { Id = param.Id, Value = PrepareParameterValue(param, newValues) } });
                            }
                        }
                    }
                }
            }

            // Counts every inserted row, valid or not, in the same 1-based order as rowIndex
            // above, so customParameterInserts[insertCount] finds the values posted for this row.
            int insertCount = 0;
            foreach (var roomRequirement in updateValues.Insert)
            {
                insertCount++;
                if (updateValues.IsValid(roomRequirement))
                {
                    try
                    {
                        RevitUser revitUser = (RevitUser)ViewData["DalrafenUser"];
                        var requirement = new Requirement

                        {
                            Area = roomRequirement.Area,
                            DepartmentId = roomRequirement.DepartmentId,
                            FunctionalAreaId = roomRequirement.FunctionalAreaId,
                            LevelId = roomRequirement.LevelId,
                            NoRooms = roomRequirement.NoRooms,
                            RoomTypeId = roomRequirement.RoomTypeId
                        };
                        // A missing user gives "N/A" instead of failing the insert.
                        requirement.CreatedBy = revitUser?.Name ?? "N/A";
                        requirement.ExternalId = Guid.NewGuid().ToString();
                        requirement.CreatedDate = DateTime.UtcNow;
                        SetScenarioToRequirement(roomRequirement, requirement);

                        // Custom values are written after AddRequirement because they are keyed by
                        // requirement.Id as it stands once the requirement has been added.
                        programService.AddRequirement(requirement);
                        if (customParameterInserts.ContainsKey(insertCount))
                        {
                            foreach (var param in customParameterInserts[insertCount])
                            {
                                programService.SetParameterValue(requirement.Id, param.Id, param.Value);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure affects only this row: it is logged, shown as the row's error
                        // text and stored as the alert; a later failure overwrites the alert, so
                        // only the last message reaches the redirected page.
                        _Log.Error(e);
                        updateValues.SetErrorText(roomRequirement, e.Message);
                        TempData["AlertMessage"] = $"Error adding the Program Requirement: {e.Message}";
                    }
                }
            }

            foreach (var roomRequirement in updateValues.Update)
            {
                if (updateValues.IsValid(roomRequirement))
                {
                    try
                    {
                        RevitUser revitUser = (RevitUser)ViewData["DalrafenUser"];
                        // The stored requirement is loaded and only the grid-editable fields are
                        // copied onto it, so fields such as CreatedBy and ExternalId keep their
                        // stored values.
                        var requirement = programService.GetRequirement(roomRequirement.Id);
                        requirement.Area = roomRequirement.Area;
                        requirement.DepartmentId = roomRequirement.DepartmentId;
                        requirement.FunctionalAreaId = roomRequirement.FunctionalAreaId;
                        requirement.LevelId = roomRequirement.LevelId;
                        requirement.NoRooms = roomRequirement.NoRooms;
                        requirement.RoomTypeId = roomRequirement.RoomTypeId;
                        requirement.ModifiedBy = revitUser.Name;
                        SetScenarioToRequirement(roomRequirement, requirement);
                        programService.UpdateRequirement(requirement);
                        if (customParameterUpdates.ContainsKey(roomRequirement.Id))
                        {
                            foreach (var param in customParameterUpdates[roomRequirement.Id])
                            {
                                programService.SetParameterValue(roomRequirement.Id, param.Id, param.Value);
                            }
                        }
                        // Runs last, after the row's fields and custom values have been written;
                        // the insert path above does not call it.
                        programService.UpdateCalculatedParameters(roomRequirement.Id);
                    }
                    catch (Exception e)
                    {
                        _Log.Error(e);
                        updateValues.SetErrorText(roomRequirement, e.Message);
                        TempData["AlertMessage"] = $"Error updating Program Requirement {roomRequirement.Id}: {e.Message}";
                    }
                }
            }

            // Deletes carry only keys and are not validated; each one is tried on its own, so one
            // failing delete does not stop the rest.
            foreach (var roomRequirementKey in updateValues.DeleteKeys)
            {
                try
                {
                    programService.DeleteRequirement(roomRequirementKey);
                }
                catch (Exception e)
                {
                    _Log.Error(e);
                    updateValues.SetErrorText(roomRequirementKey, e.Message);
                    TempData["AlertMessage"] = $"Error deleting Program Requirement {roomRequirementKey}: {e.Message}";
                }
            }
            // The Program page for the same external id is reloaded whatever happened, with any
            // error carried in TempData.
            return RedirectToAction("Program", new { id = extProjId });
        }

        /// <summary>
        /// Prepares the parameter value depending on the parameter type.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns></returns>
        static string PrepareParameterValue(Parameter param, string value)
        {
            // prepare values for boolean parameters before persisting them.
            if (param.DataType.Equals("Boolean", StringComparison.InvariantCultureIgnoreCase))
            {
                // For Boolean parameters only "C" or "true", in any case, become "true"; any other
                // text, such as "false" or "yes", becomes "false".
                if (value.Equals("C", StringComparison.InvariantCultureIgnoreCase) || value.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "true";
                }

                return "false";
            }
            else
            {
                // Other types keep their text without surrounding whitespace, so " 12 " is stored
                // as "12"; null or empty becomes an empty string.
                if (string.IsNullOrEmpty(value))
                {
                    return string.Empty;
                }
                else
                {
                    return value.Trim();
                }
            }
        }
        
        /// <summary>
        /// Sets scenario Id to requirement.
        /// If the roomRequirement model has no scenario Id, or a scenario Id of 0 or less, then the scenario Id is set to null.
        /// </summary>
        /// <param name="req">Room Requirement that follows user input</param>
        /// <param name="requirement">Requirement that should save to persistance data storage</param>
        private static void SetScenarioToRequirement(RoomRequirementWithParameterModel req, Requirement requirement)
        {
            if (!req.ScenarioId.HasValue || req.ScenarioId <= 0)
            {
                requirement.ScenarioId = null;
            }
            else
            {
                requirement.ScenarioId = req.ScenarioId;
            }
        }


        /// <summary>
        /// [Get] Downloads a spreadsheet with all Project's program related dataset
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns>Spreadsheet XLSX</returns>
        [NoCache]
        [RequiresAuthenticationAttribute]
        public ActionResult ExportProgramData(string projectId)
        {
            // Not disposed here because the FileStreamResult reads it after the action returns.
            MemoryStream stream = new MemoryStream();
            // Stays "temp" if the project lookup throws, so the download is then named temp.xlsx.
            string fileName = "temp";
            string contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

            try
            {
                var project = _projectDataAccess.GetProject(projectId); //this is an External Id.
                fileName = project.Name;

                using (var spreadsheetGenerator = new SpreadsheetGenerator())
                {
                    // The database is resolved from the project record on each request, so the
                    // Program sheet comes from that project's own store.
                    var requirementsDb = GetProjectDatabase(project);
                    var programService = new ProjectProgramService(
                        new RequirementsRepository(requirementsDb),
                        new ActualSpaceRepository(requirementsDb),
                        new ScenarioRepository(requirementsDb),
                        new AdjacencyRuleRepository(requirementsDb),
                        new ParametersRepository()
                    );

                    // Five sheets are written with Program as the active one; the Select
                    // projections are lazy and are enumerated while GenerateWorkbook runs, inside
                    // the using block.
                    spreadsheetGenerator.GenerateWorkbook(new List<WorksheetData>
                    {
                        new WorksheetData() {Name = "Program", Data = programService.GetRoomRequirementsExport(), IsActive = true},
                        new WorksheetData() {Name = "Room Types", Data = _projectSetupService.GetRoomTypes(project.Id).Select(x => new RoomTypeExportModel()
                        {
                            ExternalId = x.ExternalId,
                            Name = x.Name,
                            Area = x.Area,
                            Occupancy = x.Occupancy,
                            RoomTypeCode = x.Code
                        })},
                        new WorksheetData() {Name = "Levels", Data = _projectSetupService.GetLevels(project.Id).Select(x => new LevelExportModel()
                        {
                            ExternalId = x.ExternalId,
                            Name = x.Name, 
                            NSF = x.NetSquareFeet,
                            RevitLevel = x.RevitLevel,
                            TotalArea = x.TotalArea
                        })},
                        new WorksheetData() {Name = "Functional Area", Data = _projectSetupService.GetFunctionalAreas(project.Id).Select(x => new FunctionalAreaExportModel()
                        {
                            ExternalId = x.ExternalId,
                            Name = x.Name
                        })},
                        new WorksheetData() {Name = "Departments", Data = GetDepartmentsExportModel(project.Id)},
                    }).SaveDocument(stream, DocumentFormat.Xlsx);
                }

                // SaveDocument leaves the position at the end of the data; rewinding makes the
                // result send the workbook from its first byte.
                stream.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception e)
            {
                // Errors are only logged: the action still returns a file response holding
                // whatever the stream contains at that point, possibly nothing.
                _Log.Error("[ExportProgramData]: " + e.Message, e);
            }

            return new FileStreamResult(stream, contentType) { FileDownloadName = fileName + ".xlsx" };
        }

        /// <summary>
        /// Departments are materialised once so each row can look up its parent in the same list; a
        /// department whose ParentId is null or matches no listed department gets a null
        /// ParentExternalId.
        /// </summary>
        private List<DepartmentExportModel> GetDepartmentsExportModel(int projectId)
        {
            var departments = _projectSetupService.GetDepartments(projectId).ToList();
            return departments.Select(x => new DepartmentExportModel()
            {
                ExternalId = x.ExternalId,
                Name = x.Name,
                Color = x.Color,
                HasTargetArea = x.IsTargetArea,
                TargetArea = x.TargetArea,
                DepartmentNumber = x.DepartmentNumber,
                FullDepartmentNumber = x.FullDepartmentNumber,
                ParentExternalId = GetParentExternalId(departments, x.ParentId)
            }).ToList();
        }

        private string GetParentExternalId(List<Department> departments, int? parentId)
        {
            // A linear search run once per department; no match, including a null parentId,
            // returns null.
            return departments.FirstOrDefault(x => x.Id == parentId)?.ExternalId;
        }

        /// <summary>
        /// Initializes the layout.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        private ProjectSetupParametersViewModel InitializeLayout(string id)
        {
            // A missing id and an unknown project are both logged and then thrown as
            // ArgumentException, so callers must catch them or let the request fail.
            if (string.IsNullOrEmpty(id))
            {
                _Log.Error("InitializeLayout", new ArgumentException("Project Id was not provided"));
                throw new ArgumentException("Project Id was not provided");
            }

            RevitUser revitUser = (RevitUser)ViewData["DalrafenUser"];
            Project currentProject = _projectDataAccess.GetProject(id); //this is an External id

            if (currentProject == null)
            {
                _Log.Error("InitializeLayout", new ArgumentException($"Project {id} was not found"));
                throw new ArgumentException($"Project {id} was not found");
            }

            // Runs on every page load that uses this layout, before the view model is built.
            _spacePlanningService.InitializeProjectSpacePlanning(currentProject.ProjectDatabase, currentProject.Id);

            // Both the external and the internal project id are published in ViewData for the rest
            // of the request.
            ViewData["ExternalId"] = id;
            ViewData["ProjectId"] = currentProject.Id;

            // ViewData must already hold the user and a LicenseType; the cast to the enum throws
            // if LicenseType is missing.
            var viewModel = new ProjectSetupParametersViewModel
            {
                HasAdministratorAccess = currentProject.HasAdministratorAccess(revitUser),
                CurrentProject = currentProject,
                CurrentUser = revitUser,
                LicenseType = (LicenseType)ViewData["LicenseType"]
            };

            // These two values are written onto the project object itself, so CurrentProject
            // carries them to the view.
            viewModel.CurrentProject.LastDatabaseExport = _projectService.GetLastDatabaseExportDate(viewModel.CurrentProject.ProjectDatabase);
            viewModel.CurrentProject.CompletedTasksTime = _projectService.GetCompletedTasksTime(viewModel.CurrentProject.Id);

            viewModel.ProjectHome = new ProjectHome(currentProject, DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString, _Log);

            return viewModel;
        }

        /// <summary>
        /// Only the requirements repository is bound to the project's database; the level,
        /// functional area and department repositories are created without one.
        /// </summary>
        private IProgramGroupingService GetProgramGroupingServiceInstance(string projectId)
        {
            var project = _projectDataAccess.GetProject(projectId);
            var database = GetProjectDatabase(project);
            return new ProgramGroupingService(
                    new RequirementsRepository(database),
                    new LevelRepository(),
                    new FunctionalAreaRepository(),
                    new DepartmentRepository()
                );
        }

        /// <summary>
        /// [GET] Level construction page
        /// </summary>
        /// <param name="id">External Project Id</param>
        /// <returns></returns>
        [NoCache]
        [RequiresAuthenticationAttribute]
        public ActionResult Levels(string id)
        {
            // Any failure, including the ArgumentException from InitializeLayout for a missing or
            // unknown project, is logged and the user is sent to their project list.
            try
            {
                ViewBag.ProjectSetupParameters = InitializeLayout(id);
                ViewBag.ProjectSetupParameters.Section = "Levels";
                return View("ProjectSetup/Levels/Index");
            }
            catch (Exception e)
            {
                _Log.Error("[Levels]: " + e.Message, e);
            }

            return UserSettingHelper.RedirectToProjectList((RevitUser)ViewData["DalrafenUser"]);
        }
    }
}
