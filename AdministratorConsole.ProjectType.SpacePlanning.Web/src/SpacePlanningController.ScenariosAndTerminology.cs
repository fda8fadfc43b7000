/*
 * Runs a three-step wizard that imports room type FFE requirements from an uploaded spreadsheet.
 * It also manages a project program's scenarios and serves the server-level terminology and type
 * code pages. The wizard keeps its upload state in the session, keyed by the
 * RoomTypeFFEItemUploadInfo type name. Each step action posts, stores the next step in TempData
 * and redirects to ImportRoomTypeFFEItems, which renders that step. Scenario edit actions check
 * CanModifyProgram before changing data and answer with the refreshed scenarios grid partial. The
 * terminology update writes each setting that passes validation and keeps a message for each one
 * that fails.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections.Generic;
using AdministratorConsole.Controllers;
using System.ComponentModel.Composition;
using DevExpress.Web;
using DevExpress.Web.Mvc;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.Scenarios;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Scenarios;
using AdministratorConsole.ProjectType.SpacePlanning.Web.RoomTypeFFERequirementsImport;
using log4net;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        #region project setup room type FFE metadata
        /// <summary>
        /// Renders the import wizard at the step chosen by the last POST. The model is the
        /// session's upload info, or a new empty instance when nothing has been uploaded in this
        /// session.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult ImportRoomTypeFFEItems(string id)
        {
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            // Section is set on the object InitializeLayout returned, so the layout marks
            // RoomTypes as the current section.
            ViewBag.ProjectSetupParameters.Section = "RoomTypes";
            ViewBag.UploadControlHelper = FileUploadHelper.ValidationSettings;
            var roomTypeFFEItemUploadInfo = (RoomTypeFFEItemUploadInfo)System.Web.HttpContext.Current.Session[nameof(RoomTypeFFEItemUploadInfo)];
            // TempData entries are cleared once read, so reloading this page after a redirect
            // falls back to "step1".
            ViewBag.CurrentStep = TempData["CurrentStep"] ?? "step1";
            return View("ProjectSetup/RoomTypes/ImportRoomTypeFEEItems", roomTypeFFEItemUploadInfo ?? new RoomTypeFFEItemUploadInfo());
        }

        /// <summary>
        /// Step 1 posts here. With no upload info in the session the wizard stays on step1.
        /// Otherwise the spreadsheet is validated and the wizard moves to step2.
        /// </summary>
        [HttpPost]
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Step1UploadRoomTypeFFESpreadsheet()
        {
            var id = Request.Params["ExternalId"];
            var roomTypeFFEItemUploadInfo = (RoomTypeFFEItemUploadInfo)System.Web.HttpContext.Current.Session[nameof(RoomTypeFFEItemUploadInfo)];
            if (roomTypeFFEItemUploadInfo == null)
            {
                TempData["CurrentStep"] = "step1";
            }
            else
            {
                var project = _projectDataAccess.GetProject(id);
                // Only the exact value "0" makes a clean upload: "0" gives true, while "1", an
                // empty value or a missing field give false.
                roomTypeFFEItemUploadInfo.IsCleanUpload = !string.IsNullOrEmpty(Request.Params["TypeOfData"]) && Request.Params["TypeOfData"].Equals("0");
                var spreadsheetHelper = new SpreadsheetHelper(roomTypeFFEItemUploadInfo.Spreadsheet.FilePath);
                // The processor is handed the same object that sits in the session, so whatever it
                // records there is available when step 2 runs.
                var processor = new RoomTypeFFERequirementsSpreadsheetProcessor(project.Id, _projectSetupService, _ffeCatalogService, _roomTypeCodeService, roomTypeFFEItemUploadInfo, spreadsheetHelper);
                processor.ValidateInputData();
                TempData["CurrentStep"] = "step2";
            }
            return RedirectToAction("ImportRoomTypeFFEItems", new { id });
        }

        /// <summary>
        /// Step 2 tells its buttons apart by which submit name was posted: step2back returns to
        /// step1, step2next imports and moves to step3, and anything else returns to step1.
        /// </summary>
        [HttpPost]
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Step2UploadRoomTypeFFESpreadsheetValidation()
        {
            string id = Request.Params["ExternalId"];
            string back = Request.Params["step2back"];
            string next = Request.Params["step2next"];
            if (back != null)
            {
                TempData["CurrentStep"] = "step1";
            }
            else if (next != null)
            {
                // The step is set before the import runs, so the results step is shown even when
                // the import throws. Exceptions are only logged.
                TempData["CurrentStep"] = "step3";
                _Log.Debug("Perform the Validation and Present the Results (Warnings and/or Errors)");
                try
                {
                    // If the session info is missing, the null dereference below is caught by the
                    // catch block and logged.
                    var roomTypeFFEItemUploadInfo = (RoomTypeFFEItemUploadInfo)System.Web.HttpContext.Current.Session[nameof(RoomTypeFFEItemUploadInfo)];
                    var spreadsheetHelper = new SpreadsheetHelper(roomTypeFFEItemUploadInfo.Spreadsheet.FilePath);
                    _Log.Debug("Import Data");
                    var project = _projectDataAccess.GetProject(id);
                    var processor = new RoomTypeFFERequirementsSpreadsheetProcessor(project.Id, _projectSetupService, _ffeCatalogService, _roomTypeCodeService, roomTypeFFEItemUploadInfo, spreadsheetHelper);
                    processor.ProcessImportedData();
                }
                catch (Exception e)
                {
                    _Log.Error(e);
                }
                finally
                {
                    // Runs whether the import succeeded or failed. The null-conditional reads
                    // yield null when the session info or spreadsheet is missing, and File.Exists
                    // returns false for null, so nothing is deleted in that case.
                    string filePath = ((RoomTypeFFEItemUploadInfo)System.Web.HttpContext.Current.Session[nameof(RoomTypeFFEItemUploadInfo)])?.Spreadsheet?.FilePath;

                    // A failed delete is logged so that it does not replace the redirect back to
                    // the wizard.
                    try
                    {
                        if (System.IO.File.Exists(filePath))
                        {
                            System.IO.File.Delete(filePath);
                        }
                    }
                    catch (Exception dex)
                    {
                        _Log.Error(dex.Message, dex);
                    }
                }
            }
            else
            {
                TempData["CurrentStep"] = "step1";
            }
            return RedirectToAction("ImportRoomTypeFFEItems", new { id });
        }

        /// <summary>
        /// Step 3 only acknowledges the results and resets the wizard to step1. The session upload
        /// info is left in place.
        /// </summary>
        [HttpPost]
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Step3UploadRoomTypeFFESpreadsheetUploadResults()
        {
            var id = Request.Params["ExternalId"];
            TempData["CurrentStep"] = "step1";
            return RedirectToAction("ImportRoomTypeFFEItems", new { id });
        }

        /// <summary>
        /// Any handling of the uploaded files happens while RoomTypeFFERequirementsUploadBinder
        /// binds the parameter. The returned null is turned by MVC into an empty response.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult UploadRoomTypeFFEItems([ModelBinder(typeof(RoomTypeFFERequirementsUploadBinder))] IEnumerable<UploadedFile> ucRoomTypeFFEImport)
        {
            return null;
        }

        #endregion

        #region project program

        /// <summary>
        /// Full scenarios page. The CAN_MODIFY_PROGRAM flag tells the view whether editing is
        /// allowed.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Scenarios(string id)
        {
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "Scenarios";
            ViewData[CAN_MODIFY_PROGRAM] = CanModifyProgram(id, GetCurrentUser());
            return View("ProjectProgram/Scenarios/Index");
        }
        /// <summary>
        /// Anyone may modify the program when the project setting OnlyCoordinatorsAllowed is off.
        /// When it is on, only users with administrator access to the project may.
        /// </summary>
        private bool CanModifyProgram(string projectId, RevitUser user)
        {
            var result = GetProjectSettings(projectId);
            var isOnlyCoordinatorsAllowed = result.OnlyCoordinatorsAllowed;
            if (!isOnlyCoordinatorsAllowed)
            {
                return true;
            };
            var project = _projectDataAccess.GetProject(projectId);
            return isOnlyCoordinatorsAllowed && project.HasAdministratorAccess(user);
        }
        /// <summary>
        /// Renders the scenarios grid partial. The update, delete and add actions also return this
        /// partial after their changes.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult ScenariosPartial(string ExternalId)
        {
            var project = _projectDataAccess.GetProject(ExternalId);
            // ExternalId is taken from the loaded project rather than echoing the request value.
            ViewData["ExternalId"] = project.ExternalId;
            var programService = GetProgramServiceInstance(project.ExternalId);
            ViewData[CAN_MODIFY_PROGRAM] = CanModifyProgram(ExternalId, GetCurrentUser());
            var result = programService.GetScenariosList();
            return PartialView("ProjectProgram/Scenarios/Partial/_ScenariosPartial", result);
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult ActiveScenarioPartial(string ExternalId)
        {
            var project = _projectDataAccess.GetProject(ExternalId);
            ViewData["ExternalId"] = project.ExternalId;
            var programservices = GetProgramServiceInstance(ExternalId);
            var result = programservices.GetScenarios();
            // Gives the first scenario flagged active, or null when none is active.
            var active = result.Where(x => x.IsActive).Select(x => new ScenarioViewModel
            {
                Id = x.Id,
                Name = x.Name
            })
            .FirstOrDefault();
            // The selectable list starts with a "(None)" entry whose Id is left unset, followed by
            // each scenario in service order.
            var all = result.Select(x => new ScenarioViewModel
            {
                Id = x.Id,
                Name = x.Name
            })
            .Prepend(
            new ScenarioViewModel
            {
                Name = "(None)"
            })
            .ToList();
            ScenariosViewModel data = new ScenariosViewModel()
            {
                ActiveScenario = active,
                AvailableScenarios = all,
            };
            return PartialView("ProjectProgram/Scenarios/Partial/_ActiveScenarioPartial", data);
        }

        /// <summary>
        /// Responds 200 OK once ExecuteProcess returns. The response carries no body, so the caller
        /// refreshes its own view.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        [HttpPost]
        public ActionResult SetActiveScenario(int id, string externalId)
        {
            var programServices = GetProgramServiceInstance(externalId);
            ExecuteProcess(() =>
            {
                programServices.SetActiveScenario(id);
            });
            return new HttpStatusCodeResult(System.Net.HttpStatusCode.OK);
        }

        /// <summary>
        /// The GET forms of the three grid callbacks only redirect to the full Scenarios page. The
        /// [HttpPost] overloads with the same names do the actual work.
        /// </summary>
        public ActionResult ScenariosUpdatePartial()
        {
            var id = Request.Params["ExternalId"];
            return RedirectToAction("Scenarios", new { id });
        }
        public ActionResult ScenariosDeletePartial()
        {
            var id = Request.Params["ExternalId"];
            return RedirectToAction("Scenarios", new { id });
        }
        public ActionResult ScenariosAddNewPartial()
        {
            var id = Request.Params["ExternalId"];
            return RedirectToAction("Scenarios", new { id });
        }
        /// <summary>
        /// Returns 403 when the user may not modify the program. Only Name and Description are
        /// copied onto the stored scenario, so other posted fields are ignored.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        [RequiresAuthentication]
        public ActionResult ScenariosUpdatePartial([ModelBinder(typeof(DevExpressEditorsBinder))] Scenario scenario)
        {
            string externalId = Request.Params["ExternalId"];
            if (!CanModifyProgram(externalId, GetCurrentUser()))
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            if (ModelState.IsValid)
            {
                var programService = GetProgramServiceInstance(externalId);
                ExecuteProcess(() =>
                {

                    var currentScenario = programService.GetScenario(scenario.Id);
                    currentScenario.Name = scenario.Name;
                    currentScenario.Description = scenario.Description;
                    programService.UpdateScenario(currentScenario);
                });
            }
            else ViewData["EditError"] = "Please review the errors";
            return ScenariosPartial(externalId);
        }
        /// <summary>
        /// id is -1 when nothing was bound. Only positive ids are deleted; any other value
        /// re-renders the grid unchanged.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        [RequiresAuthentication]
        public ActionResult ScenariosDeletePartial([ModelBinder(typeof(DevExpressEditorsBinder))] int id = -1)
        {
            string externalId = Request.Params["ExternalId"];
            if (!CanModifyProgram(externalId, GetCurrentUser()))
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            if (id > 0)
            {
                var programService = GetProgramServiceInstance(externalId);
                ExecuteProcess(() =>
                {
                    programService.DeleteScenario(id);
                });
            }
            return ScenariosPartial(externalId);
        }
        /// <summary>
        /// Returns 403 when modification is not allowed. CreatedBy is filled from the current
        /// user's name, or left null when there is no current user.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        [RequiresAuthentication]
        public ActionResult ScenariosAddNewPartial([ModelBinder(typeof(DevExpressEditorsBinder))] Scenario scenario)
        {
            string externalId = Request.Params["ExternalId"];
            if (!CanModifyProgram(externalId, GetCurrentUser()))
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.Forbidden);
            if (ModelState.IsValid)
            {
                var programService = GetProgramServiceInstance(externalId);
                ExecuteProcess(() =>
                {
                    scenario.CreatedBy = GetCurrentUser()?.Name;
                    programService.InsertScenario(scenario);
                });
            }
            else ViewData["EditError"] = "Please review the errors";
            return ScenariosPartial(externalId);
        }
        #endregion project program


        #region ServerSetup
        /// <summary>
        /// Renders the terminology settings together with the server navigation menu.
        /// </summary>
        [NoCache]
        [HttpGet]
        [RequiresAuthentication]
        public ActionResult Terminology()
        {
            var model = GetTerminologySettings();
            // Expects the user, plugin list and license type to already be in ViewData. A missing
            // plugin list would make the Any call throw.
            var user = ViewData["DalrafenUser"] as RevitUser;
            var plugins = ViewData["ProjectPlugins"] as List<ProjectPlugin>;

            var modelingActivitySetting = SystemSettingsHelper.GetSystemSetting("Enable Modeling Activity Tracking");
            // A missing or non-boolean setting value leaves modelingActivityEnabled false.
            bool.TryParse(modelingActivitySetting, out bool modelingActivityEnabled);

            model.MenuNavigationModel = new AdministratorConsole.Models.Shared.MenuNavigation.MenuNavigationModel
            {
                TopMenu = "Server",
                ActiveMenu = "SpacePlanning",
                User = user,
                LicenseType = (LicenseType)ViewData["LicenseType"],
                ShowSpacePlanning = plugins.Any(x => string.Compare(x.Name, "space planning", ignoreCase: true) == 0),
                ShowModelingActivity = modelingActivityEnabled
            };
            return View("ServerSetup/Terminology", model);
        }

        /// <summary>
        /// Saves each known terminology setting from the form. Only keys from
        /// GetTerminologySettings are read, so extra form fields are ignored.
        /// </summary>
        [NoCache]
        [HttpPost]
        [RequiresAuthentication]
        public ActionResult UpdateTerminology(FormCollection form)
        {
            var model = GetTerminologySettings();
            foreach (var setting in model.Settings)
            {
                var settingKey = setting.Key;
                // A field absent from the form is treated as "false", because an unchecked
                // checkbox is not posted.
                var value = form[settingKey] ?? "false";
                var result = SystemSettingsHelper.ValidateSetting(setting.Value.DataType, value);
                if (string.IsNullOrEmpty(result))
                {
                    SystemSettingsHelper.Update(DatabaseConnectionStrings.DatabaseConnectionString, setting.Value.Name, value);
                    continue;
                }
                // A failed setting is not saved; its message is kept under "validation_" plus the
                // key for the next request.
                TempData["validation_" + settingKey] = result;
            }
            // This success message is set even when some settings failed validation.
            TempData["AlertMessage"] = "The Terminology Settings have been successfully updated";
            return RedirectToAction("Terminology");
        }


        /// <summary>
        /// Builds the same server navigation model as Terminology, without settings data, for the
        /// type codes page.
        /// </summary>
        public ActionResult TypeCodes()
        {
            var user = ViewData["DalrafenUser"] as RevitUser;
            var plugins = ViewData["ProjectPlugins"] as List<ProjectPlugin>;

            var modelingActivitySetting = SystemSettingsHelper.GetSystemSetting("Enable Modeling Activity Tracking");
            bool.TryParse(modelingActivitySetting, out bool modelingActivityEnabled);

            var model = new AdministratorConsole.Models.Shared.MenuNavigation.MenuNavigationModel
            {
                TopMenu = "Server",
                ActiveMenu = "SpacePlanning",
                User = user,
                LicenseType = (LicenseType)ViewData["LicenseType"],
                ShowSpacePlanning = plugins.Any(x => string.Compare(x.Name, "space planning", ignoreCase: true) == 0),
                ShowModelingActivity = modelingActivityEnabled
            };
            return View("ServerSetup/TypeCodes/Index", model);
        }

        #endregion
    }
}
