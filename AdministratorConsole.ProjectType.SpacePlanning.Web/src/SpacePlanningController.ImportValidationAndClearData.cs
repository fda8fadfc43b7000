/*
 * Step 3 of the program import wizard uses ValidateInputData to turn posted column choices into
 * field mappings on each configured range and to check them against the spreadsheet. Step 4
 * imports the data, and step 5 leaves the wizard. The wizard steps share the ProgramUploadInfo
 * held in session and choose the page to show through TempData["CurrentStep"] before redirecting
 * to ImportExport. The remaining actions open project-setup pages or clear one kind of program
 * data once CanModifyProgram has passed.
 */
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using DevExpress.Web;
using DevExpress.Web.Mvc;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        /// <summary>
        /// The same steps run for each of the six ranges, in the order Departments,
        /// FunctionalAreas, Scenarios, Levels, RoomTypes and Program. A null range was not ticked
        /// in step 2, so it is skipped and gets neither a mapping nor errors.
        /// </summary>
        private void ValidateInputData(ProgramUploadInfo programUploadInfo, SpreadsheetHelper spreadsheetHelper)
        {
            if (programUploadInfo.DataRangeConfiguration.Departments != null)
            {
                // GetProgramDataKeys gives the form field names that belong to this range's
                // source, and only posted keys found in that list become part of the mapping.
                List<string> departmentKeys = ProgramValidator.GetProgramDataKeys(programUploadInfo.DataRangeConfiguration.Departments.Source);
                ProgramDataRange departmentRange = programUploadInfo.DataRangeConfiguration.Departments;
                // A field posted as "N/A" means its column was left unmapped, so the field is left
                // out of the mapping.
                IEnumerable<string> departmentFieldKeys = Request.Params.AllKeys.Where(x => departmentKeys.Contains(x) && Request.Params[x].Equals("N/A") == false).Distinct();
                // Each kept field is read through DevExpress EditorExtension.GetValue<int>, so the
                // mapping runs from field name to the integer that editor posted.
                departmentRange.DalrafenFieldMapping = departmentFieldKeys.ToDictionary(x => x, x => EditorExtension.GetValue<int>(x));
                // With an empty mapping no spreadsheet data is read. The range gets a "No field
                // mapping provided" error instead.
                if (departmentRange.DalrafenFieldMapping.Any())
                {
                    // The last argument is false for every range except Program, which passes a
                    // value taken from the upload.
                    ProgramValidator.ValidateProgramData(departmentRange, spreadsheetHelper.GetDataRange(departmentRange.DalrafenDataSource, departmentRange.Type), false);
                }
                else
                {
                    departmentRange.ValidationErrors.Add(new ProgramValidationError() { Data = "Mapping Departments", Issue = "No field mapping provided" });
                }
            }
            if (programUploadInfo.DataRangeConfiguration.FunctionalAreas != null)
            {
                List<string> functionalAreaKeys = ProgramValidator.GetProgramDataKeys(programUploadInfo.DataRangeConfiguration.FunctionalAreas.Source);
                ProgramDataRange functionalAreaRange = programUploadInfo.DataRangeConfiguration.FunctionalAreas;
                IEnumerable<string> functionalAreaFieldKeys = Request.Params.AllKeys.Where(x => functionalAreaKeys.Contains(x) && Request.Params[x].Equals("N/A") == false).Distinct();
                functionalAreaRange.DalrafenFieldMapping = functionalAreaFieldKeys.ToDictionary(x => x, x => EditorExtension.GetValue<int>(x));
                if (functionalAreaRange.DalrafenFieldMapping.Any())
                {
                    ProgramValidator.ValidateProgramData(functionalAreaRange, spreadsheetHelper.GetDataRange(functionalAreaRange.DalrafenDataSource, functionalAreaRange.Type), false);
                }
                else
                {
                    functionalAreaRange.ValidationErrors.Add(new ProgramValidationError() { Data = "Mapping FunctionalAreas", Issue = "No field mapping provided" });
                }
            }
            if (programUploadInfo.DataRangeConfiguration.Scenarios != null)
            {
                List<string> scenarioKeys = ProgramValidator.GetProgramDataKeys(programUploadInfo.DataRangeConfiguration.Scenarios.Source);
                ProgramDataRange scenarioRange = programUploadInfo.DataRangeConfiguration.Scenarios;
                IEnumerable<string> scenarioFieldKeys = Request.Params.AllKeys.Where(x => scenarioKeys.Contains(x) && Request.Params[x].Equals("N/A") == false).Distinct();
                scenarioRange.DalrafenFieldMapping = scenarioFieldKeys.ToDictionary(x => x, x => EditorExtension.GetValue<int>(x));
                if (scenarioRange.DalrafenFieldMapping.Any())
                {
                    ProgramValidator.ValidateProgramData(scenarioRange, spreadsheetHelper.GetDataRange(scenarioRange.DalrafenDataSource, scenarioRange.Type), false);
                }
                else
                {
                    scenarioRange.ValidationErrors.Add(new ProgramValidationError() { Data = "Mapping Scenarios", Issue = "No field mapping provided" });
                }
            }
            if (programUploadInfo.DataRangeConfiguration.Levels != null)
            {
                List<string> levelKeys = ProgramValidator.GetProgramDataKeys(programUploadInfo.DataRangeConfiguration.Levels.Source);
                ProgramDataRange levelRange = programUploadInfo.DataRangeConfiguration.Levels;
                IEnumerable<string> levelFieldKeys = Request.Params.AllKeys.Where(x => levelKeys.Contains(x) && Request.Params[x].Equals("N/A") == false);
                levelRange.DalrafenFieldMapping = levelFieldKeys.ToDictionary(x => x, x => EditorExtension.GetValue<int>(x));
                if (levelRange.DalrafenFieldMapping.Any())
                {
                    ProgramValidator.ValidateProgramData(levelRange, spreadsheetHelper.GetDataRange(levelRange.DalrafenDataSource, levelRange.Type), false);
                }
                else
                {
                    levelRange.ValidationErrors.Add(new ProgramValidationError() { Data = "Mapping Levels", Issue = "No field mapping provided" });
                }
            }
            if (programUploadInfo.DataRangeConfiguration.RoomTypes != null)
            {
                List<string> roomTypeKeys = ProgramValidator.GetProgramDataKeys(programUploadInfo.DataRangeConfiguration.RoomTypes.Source);
                ProgramDataRange levelRange = programUploadInfo.DataRangeConfiguration.RoomTypes;
                // Room type custom parameters are posted under "RoomType" plus the parameter name.
                // For example, a parameter "Ceiling" is posted as "RoomTypeCeiling". These names
                // are added to the key list so they are mapped in the same way as the built-in
                // fields.
                roomTypeKeys.AddRange(levelRange.CustomParameters.Select(x => "RoomType" + x.Name));
                IEnumerable<string> levelFieldKeys = Request.Params.AllKeys.Where(x => roomTypeKeys.Contains(x) && Request.Params[x].Equals("N/A") == false).Distinct();
                levelRange.DalrafenFieldMapping = levelFieldKeys.ToDictionary(x => x, x => EditorExtension.GetValue<int>(x));
                if (levelRange.DalrafenFieldMapping.Any())
                {
                    ProgramValidator.ValidateProgramData(levelRange, spreadsheetHelper.GetDataRange(levelRange.DalrafenDataSource, levelRange.Type), false);
                }
                else
                {
                    levelRange.ValidationErrors.Add(new ProgramValidationError() { Data = "Mapping RoomTypes", Issue = "No field mapping provided" });
                }
            }
            // Program is validated last. When a Program range exists, Step3MappingData has already
            // loaded its Requirements before calling this method.
            if (programUploadInfo.DataRangeConfiguration.Program != null)
            {
                List<string> programKeys = ProgramValidator.GetProgramDataKeys(programUploadInfo.DataRangeConfiguration.Program.Source);
                ProgramDataRange programRange = programUploadInfo.DataRangeConfiguration.Program;
                // Program custom parameters use the "Program" prefix. For example, "Budget" is
                // posted as "ProgramBudget".
                programKeys.AddRange(programRange.CustomParameters.Select(x => "Program" + x.Name));
                IEnumerable<string> levelFieldKeys = Request.Params.AllKeys.Where(x => programKeys.Contains(x) && Request.Params[x].Equals("N/A") == false).Distinct();
                programRange.DalrafenFieldMapping = levelFieldKeys.ToDictionary(x => x, x => EditorExtension.GetValue<int>(x));
                if (programRange.DalrafenFieldMapping.Any())
                {
                    // Here the last argument is !IsStructured, so it is true only when the upload
                    // is not structured.
                    ProgramValidator.ValidateProgramData(programRange, spreadsheetHelper.GetDataRange(programRange.DalrafenDataSource, programRange.Type), !programUploadInfo.IsStructured);
                }
                else
                {
                    programRange.ValidationErrors.Add(new ProgramValidationError() { Data = "Mapping Program", Issue = "No field mapping provided" });
                }
            }
        }

        [HttpPost]
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Step4MappingValidation()
        {
            string projectExternalId = Request.Params["ExternalId"];
            string step4backbutton = Request.Params["step4back"];
            string step4nextbutton = Request.Params["step4next"];

            // Back is checked before Next, so Back wins if both are posted.
            if (step4backbutton != null)
            {
                TempData["CurrentStep"] = "step3";
            }
            else if (step4nextbutton != null)
            {
                // The step is set to step5 before the import runs, so the user reaches step 5 even
                // when the import fails. A failure shows only through AlertMessage.
                TempData["CurrentStep"] = "step5";
                // The project lookup sits outside the try, so the catch and the file cleanup cover
                // only the statements that follow.
                Core.Models.DB.Project project = _projectDataAccess.GetProject(projectExternalId);
                try
                {
                    // If the session holds no upload info, the next line throws. The catch below
                    // turns that into the alert message.
                    ProgramUploadInfo programUploadInfo = (ProgramUploadInfo)System.Web.HttpContext.Current.Session["ProgramUploadInfo"];
                    SpreadsheetHelper spreadsheetHelper = new SpreadsheetHelper(programUploadInfo.Spreadsheet.FilePath);

                    // Every repository except ParametersRepository is built on the project's own
                    // database connection, so the import writes to that project's database.
                    string dbConnection = GetProjectDatabase(project);
                    ProjectProgramService projectProgramService = new ProjectProgramService(
                        new RequirementsRepository(dbConnection),
                        new ActualSpaceRepository(dbConnection),
                        new ScenarioRepository(dbConnection),
                        new AdjacencyRuleRepository(dbConnection),
                        new ParametersRepository()
                    );

                    // The processor receives the mappings and validation errors stored on
                    // programUploadInfo by the earlier steps. ProcessImportedData carries out the
                    // import.
                    SpreadsheetProcessor spreadsheetProcessor = new SpreadsheetProcessor(project, spreadsheetHelper, programUploadInfo, projectProgramService, _projectSetupService);
                    spreadsheetProcessor.ProcessImportedData();
                }
                catch (Exception ex)
                {
                    _Log.Error(ex);
                    // The exception details go only to the log. The user sees a general message
                    // through TempData after the redirect.
                    TempData["AlertMessage"] = "Error. Import was not able to complete due to an error during the process, please review the logs";
                }
                finally
                {
                    // The finally block reads the session again because programUploadInfo is
                    // scoped to the try. With no upload info, filePath is null and File.Exists
                    // returns false, so nothing is deleted.
                    string filePath = ((ProgramUploadInfo)System.Web.HttpContext.Current.Session["ProgramUploadInfo"])?.Spreadsheet.FilePath;
                    try
                    {
                        // The uploaded spreadsheet is removed whether the import succeeded or
                        // failed. A delete error is only logged and does not change the step or
                        // the alert.
                        if (System.IO.File.Exists(filePath))
                        {
                            System.IO.File.Delete(filePath);
                        }
                    }
                    catch (Exception e)
                    {
                        _Log.Error(e.Message, e);
                    }
                }
            }
            else
            {
                // A post that carries neither Back nor Next sends the wizard back to step 1.
                TempData["CurrentStep"] = "step1";
            }

            return RedirectToAction("ImportExport", new { id = projectExternalId });
        }

        [HttpPost]
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Step5UploadProgramResults()
        {
            string projectExternalId = Request.Params["ExternalId"];
            // The wizard is reset to step 1 for its next use, and the user is sent to the Program
            // page instead of ImportExport.
            TempData["CurrentStep"] = "step1";
            return RedirectToAction("Program", new { id = projectExternalId });
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult UploadProgram([ModelBinder(typeof(ProgramUploadBinder))] IEnumerable<UploadedFile> ucProgramImport)
        {
            // The parameter is bound through ProgramUploadBinder before this body runs. A null
            // result makes MVC send an empty response.
            return null;
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult FunctionalArea(string id)
        {

            // Section is set on the object returned by InitializeLayout. The Departments action
            // does the same with its own section name.
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "FunctionalArea";
            
            // The edit permission is worked out for the current user and given to the view through
            // ViewData.
            ViewData[CAN_MODIFY_PROGRAM] = CanModifyProgram(id, GetCurrentUser());

            return View("ProjectSetup/FunctionalArea/Index");
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult Departments(string id)
        {

            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "Departments";

            ViewData[CAN_MODIFY_PROGRAM] = CanModifyProgram(id, GetCurrentUser());
            return View("ProjectSetup/Departments/Index");
        }

        [ValidateInput(false)]
        [RequiresAuthentication]
        public ActionResult FunctionalAreasPartial(int projectId, string projectExternalId)
        {
            string pathString = "ProjectSetup/FunctionalArea/Partial/_FunctionalAreasPartial";
            // Only projectId is used for the query. Each functional area is shown as a
            // GroupingViewModel that carries just its Id and name.
            var work = _projectSetupService.GetFunctionalAreas(projectId);
            return PartialView(pathString,
                work.Select(g => new GroupingViewModel
                {
                    Id = g.Id,
                    GroupingName = g.Name,
                }));
        }

        [HttpPost]
        [ValidateInput(false)]
        [RequiresAuthentication]
        public ActionResult ClearParametersData(string projectId)
        {
            // The permission check comes before the service is created, so a refused request gets
            // 403 Forbidden and nothing is cleared.
            if (!CanModifyProgram(projectId, GetCurrentUser()))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }
            var ProgramService = GetProgramServiceInstance(projectId);
            // The clearing runs inside ExecuteProcess as a lambda, and 200 OK is returned once
            // ExecuteProcess returns.
            ExecuteProcess(() => { ProgramService.ClearParametersData(projectId); });
            return new HttpStatusCodeResult(System.Net.HttpStatusCode.OK);
        }

        /// <summary>
        /// The room type, level, functional area and department clear actions that follow use the
        /// same check-then-clear steps, each calling its own service method.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        [RequiresAuthentication]
        public ActionResult ClearRoomTypeData(string projectId)
        {
            if (!CanModifyProgram(projectId, GetCurrentUser()))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }
            var ProgramService = GetProgramServiceInstance(projectId);
            ExecuteProcess(() => { ProgramService.ClearRoomTypeData(projectId); });
            return new HttpStatusCodeResult(System.Net.HttpStatusCode.OK);
        }

        [HttpPost]
        [ValidateInput(false)]
        [RequiresAuthentication]
        public ActionResult ClearLevelData(string projectId)
        {
            if (!CanModifyProgram(projectId, GetCurrentUser()))
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            }
            var ProgramService = GetProgramServiceInstance(projectId);
            ExecuteProcess(() => { ProgramService.ClearLevelData(projectId); });
            return new HttpStatusCodeResult(System.Net.HttpStatusCode.OK);
        }

         [HttpPost]
         [ValidateInput(false)]
         [RequiresAuthentication]
         public ActionResult ClearFunctionalAreaData(string projectId)
         {
             if (!CanModifyProgram(projectId, GetCurrentUser()))
             {
                 return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
             }
             var ProgramService = GetProgramServiceInstance(projectId);
             ExecuteProcess(() => { ProgramService.ClearFunctionalAreaData(projectId); });
             return new HttpStatusCodeResult(System.Net.HttpStatusCode.OK);
         }

         [HttpPost]
         [ValidateInput(false)]
         [RequiresAuthentication]
         public ActionResult ClearDepartmentsData(string projectId)
         {
             if (!CanModifyProgram(projectId, GetCurrentUser()))
             {
                 return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
             }
             var ProgramService = GetProgramServiceInstance(projectId);
             // The same projectId string is used for the permission check, for the service lookup
             // and for the clear call.
             ExecuteProcess(() => { ProgramService.ClearDepartmentsData(projectId); });
             return new HttpStatusCodeResult(System.Net.HttpStatusCode.OK);
         }
        }
}
