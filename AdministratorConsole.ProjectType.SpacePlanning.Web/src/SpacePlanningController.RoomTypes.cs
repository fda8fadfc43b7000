/*
 * Serves the Room Types setup screens: listing and editing room types, deleting them with their
 * program requirements, feeding the code combo boxes and the FFE requirement grid, and producing
 * FFE item spreadsheets. Several actions take the project's external id and fall back to the
 * projectId request parameter when the argument is null, then resolve it to the internal project
 * id for the project setup service. Saving a room type writes the entity first, then its
 * non-calculated custom parameters, then recalculates the calculated ones. Delete, save and export
 * failures are logged and become an alert message, or a file that is still returned, rather than
 * an error page.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Web.Mvc;
using DevExpress.Web;
using DevExpress.Web.Mvc;

using static AdministratorConsole.ProjectType.SpacePlanning.Service.ProjectSetupService;


using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using DevExpress.Utils;
using System.Linq;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Spreadsheet;
using DevExpress.Spreadsheet;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        /// <summary>
        /// The new FFE requirement is saved only when model binding succeeded; either way the FFE
        /// grid partial for the room type is returned, so the grid redraws with its current rows or
        /// the error.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult FFERequirementsAddNewPartial(string roomTypeId, [ModelBinder(typeof(DevExpressEditorsBinder))] Model.RoomTypeFFEItems.RoomTypeFFERequirementViewModel ffeRequirement)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    // roomTypeId is the room type's string key, the same kind the save action
                    // passes to GetRoomType with a new ExternalId; the entity stores the internal
                    // Id it resolves to.
                    var roomType = _projectSetupService.GetRoomType(roomTypeId);
                    var requirement = new Entities.RoomTypeFFERequirement
                    {
                        FFECode = ffeRequirement.FFECode,
                        Quantity = ffeRequirement.Quantity,
                        RoomTypeId = roomType.Id,
                        IsModeled = ffeRequirement.IsModeled
                    };

                    _roomTypeCodeService.InsertFFERequirement(requirement);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";

            return FFERequirementsGridPartial(roomTypeId);
        }

        //--Room types

        [NoCache]
        [RequiresAuthentication]
        public ActionResult RoomTypes(string id)
        {
            // Unlike Levels, an exception from InitializeLayout for a missing or unknown project
            // is not caught here and fails the request.
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "RoomTypes";
            
            var projectSetup = GetProjectSettings(id);
            // The FFE catalog chosen in the project settings is passed to the view through
            // ViewData.
            ViewData["FFECatalog"] = projectSetup.FFECatalog;

            return View("ProjectSetup/RoomTypes/Index");
        }

        [NoCache]
        [RequiresAuthentication]

        public ActionResult RoomTypesPartial(string projectId)
        {
            // The explicit argument wins and the request parameter is used only when it is null;
            // room types are then listed alphabetically by name.
            var project = _projectService.GetProjectByExternalId(projectId ?? Request.Params["projectId"]);
            var roomTypes = _projectSetupService.GetRoomTypes(project.Id).OrderBy(x => x.Name);

            var viewData = new Model.ProjectSetup.RoomTypesViewModel
            {
                ProjectId = projectId,
                RoomTypes = roomTypes,
                IsFFECatalogEnabled = IsFFECatalogEnabled(project.Id)
            };

            return PartialView("ProjectSetup/RoomTypes/Partial/_RoomTypesPartial", viewData);
        }

        private bool IsFFECatalogEnabled(int id)
        {
            var projectSettingService = new ProjectSettingService(new ProjectSettingRepository());
            var setting = projectSettingService.Get("FFECatalog", id, PROJECT_SETUP_SETTING);

            // A setting counts as enabled whenever its Value is not null, whatever that value is.
            return setting.Value != null;
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult DeleteRoomType(string projectId, int id)
        {
            projectId = projectId ?? Request.Params["projectId"];

            try
            {
                // An empty external id is turned into an exception so it follows the same logged
                // error path and redirect.
                if (string.IsNullOrEmpty(projectId))
                    throw new ArgumentException("Wrong parameter for [ExternalId]");

                // Requirements using the room type are removed first, in the project's own
                // database, then the room type; if either step throws, the alert reports a failure
                // even when the first step has already run.
                GetProgramServiceInstance(projectId).DeleteRequirementsByRoomTypeId(id);

                _projectSetupService.DeleteRoomType(id);
                TempData["AlertMessage"] = "Room Type successfully deleted";

                return RedirectToAction("RoomTypes", new { id = projectId });
            }
            catch (Exception ex)
            {
                TempData["AlertMessage"] = "An error occurred deleting the Room Type";
                _Log.Error(ex.Message);

                return RedirectToAction("RoomTypes", new { id = projectId });
            }
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult AddEditRoomTypes(string projectExternalId, int id = -1)
        {
            projectExternalId = projectExternalId ?? Request.Params["projectId"];
            ViewData["ExternalId"] = projectExternalId;
            ViewData["Id"] = id;

            ViewBag.ProjectSetupParameters = InitializeLayout(projectExternalId);

            Core.Models.DB.Project project = _projectDataAccess.GetProject(projectExternalId);

            // Ids of zero or less, including the default -1, open a blank form for a new room
            // type; a positive id that matches nothing redirects back to the list with an alert.
            if (id > 0)
            {
                var roomType = _projectSetupService.GetRoomType(id);

                if (roomType == null)
                {
                    TempData["AlertMessage"] = "Room Type was not found";
                    return RedirectToAction("RoomTypes", new { id = projectExternalId });
                }

                ViewBag.RoomType = roomType;
                ViewBag.CustomParameters = _projectSetupService.GetParameters(project.Id, id);

                return View("ProjectSetup/RoomTypes/AddEditRoomTypes");
            }
            else
            {
                ViewBag.RoomType = new Entities.RoomType();
                // Parameters are fetched with the non-positive id too, so the new-room-type form
                // receives whatever the service returns for that id.
                ViewBag.CustomParameters = _projectSetupService.GetParameters(project.Id, id);
            }

            return View("ProjectSetup/RoomTypes/AddEditRoomTypes");
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult RoomTypeCodesComboBoxPartial(string code)
        {
            var roomTypeCodesModel = new Model.ProjectSetup.RoomTypeCodesComboBoxModel
            {
                Code = code,
                TypeCodes = _roomTypeCodeService.GetRoomTypeCodes()
            };

            return PartialView("ProjectSetup/RoomTypes/Partial/_RoomTypeCodeComboBoxPartial", roomTypeCodesModel);
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult RoomTypeFFECodesComboBoxPartial(string roomTypeId, string ffecode)
        {
            var roomType = _projectSetupService.GetRoomType(roomTypeId);
            var projectId = roomType.ProjectId;

            var project = _projectService.GetProjectById(projectId);

            var projectSetup = GetProjectSettings(project.ExternalId);

            // If the project settings or the catalog come back null, FFEItems ends up null instead
            // of raising an exception here.
            var catalog = _ffeCatalogService.GetCatalogById(projectSetup?.FFECatalog);
            var ffeItems = catalog?.CatalogItems;

            var roomtypeCodesModel = new Model.ProjectSetup.RoomTypeFFECodesComboBoxModel
            {
                RoomTypeId = roomTypeId,
                FFECode = ffecode,
                FFEItems = ffeItems
            };

            return PartialView("ProjectSetup/RoomTypes/Partial/_RoomTypeFFECodeComboBoxPartial", roomtypeCodesModel);
        }

        [HttpPost, NoCache]
        [RequiresAuthentication]
        public ActionResult AddEditRoomTypes(FormCollection formCollection)
        {
            string externalId = formCollection["ExternalId"];

            try
            {
                var project = _projectDataAccess.GetProject(externalId);

                // A missing or non-numeric Id skips both branches, so nothing is saved and the
                // redirect carries no alert.
                if (int.TryParse(formCollection["Id"], out int id))
                {
                    if (id > 0)
                    {
                        var roomType = _projectSetupService.GetRoomType(id);

                        roomType.Name = formCollection["Name"];
                        roomType.ProjectId = project.Id;
                        roomType.ProjectExternalId = externalId;
                        // Convert.ToDecimal and Convert.ToInt32 turn a missing field into 0 but
                        // throw on an empty or malformed one, which lands in the catch with the
                        // generic alert; parsing follows the server's current culture.
                        roomType.Area = Convert.ToDecimal(formCollection["Area"]);
                        roomType.GrossFactor = Convert.ToDecimal(formCollection["GrossFactor"]);
                        roomType.Occupancy = Convert.ToInt32(formCollection["Occupancy"]);
                        roomType.Code = formCollection["Code"];

                        _projectSetupService.UpdateRoomType(roomType);

                        //Update custom parameters
                        IEnumerable<Entities.Parameter> customParameters = _projectSetupService.GetParameters(project.Id, id)
                        .Where(x => x.IsCalculatedParameter == false);

                        foreach (var parameter in customParameters)
                            _projectSetupService.SetParameterValue(id, parameter.Id, formCollection[GetCustomParameterName(parameter)]);

                        // Recalculation comes after the entity and custom parameter writes so it
                        // works from the saved values.
                        _projectSetupService.UpdateCalculatedParameters(roomType, project.Id);

                        TempData["AlertMessage"] = "Room Type successfully updated";
                    }
                    else
                    {
                        var externalGUID = Guid.NewGuid().ToString();

                        var roomType = new Entities.RoomType
                        {
                            Name = formCollection["Name"],
                            ExternalId = externalGUID,
                            ProjectId = project.Id,
                            ProjectExternalId = externalId,
                            Area = Convert.ToDecimal(formCollection["Area"]),
                            GrossFactor = Convert.ToDecimal(formCollection["GrossFactor"]),
                            Occupancy = Convert.ToInt32(formCollection["Occupancy"]),
                            Code = formCollection["Code"]
                        };

                        _projectSetupService.InsertRoomType(roomType);

                        //Update custom parameters
                        IEnumerable<Entities.Parameter> customParameters = _projectSetupService.GetParameters(project.Id)
                        .Where(x => x.Element == CustomParameterCategoryEnum.RoomType.ToString());

                        // The room type is read back by its new external GUID because the
                        // parameter writes need the database Id assigned on insert.
                        roomType = _projectSetupService.GetRoomType(externalGUID);

                        // Only room type parameters that are not calculated are written, each read
                        // from the form field named after the parameter itself.
                        foreach (var parameter in customParameters.Where(x => x.IsCalculatedParameter == false))
                            _projectSetupService.SetParameterValue(roomType.Id, parameter.Id, formCollection[parameter.Name]);

                        _projectSetupService.UpdateCalculatedParameters(roomType, project.Id);

                        TempData["AlertMessage"] = "Room Type successfully added";
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex.Message);
                // Add and update failures both show this same alert.
                TempData["AlertMessage"] = "An error occurred adding the Room Type";
            }

            return RedirectToAction("RoomTypes", new { id = externalId });
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult DownloadRoomTypeFFEItemSampleTemplate()
        {
            // Left undisposed so the FileStreamResult can read it after the action returns.
            MemoryStream output = new MemoryStream();
            var fileName = "RoomTypeFFEItemsTemplate";
            var mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

            try
            {
                using (SpreadsheetGenerator generator = new SpreadsheetGenerator())
                {
                    // The sheet is built from one default instance of the template model, so it
                    // holds a single row from an empty template.
                    List<WorksheetData> worksheets = new List<WorksheetData>()
                            {
                                new WorksheetData
                                {
                                    Name = "FFE Items",
                                    Data = new List<Model.RoomTypeFFEItems.RoomTypeFFEItemModelTemplate> { new Model.RoomTypeFFEItems.RoomTypeFFEItemModelTemplate() }
                                }
                            };

                    generator.GenerateWorkbook(worksheets)
                        .SaveDocument(output, DocumentFormat.Xlsx);
                }

                // Rewinding after saving makes the response start at the first byte of the
                // workbook.
                output.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the user still receives a file, possibly empty if
                // generation failed before saving.
                _Log.Error($"[DownloadRoomTypeFFEItemSampleTemplate]: {ex.Message}", ex);
            }

            return new FileStreamResult(output, mimeType)
            {
                FileDownloadName = $"{fileName}{".xlsx"}"
            };
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult ExportRoomTypeFFEItems(string id)
        {
            MemoryStream output = new MemoryStream();
            var fileName = "temp";
            var mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

            try
            {
                // id is the project's external id; if the lookup throws, the file keeps the name
                // temp.xlsx.
                var project = _projectDataAccess.GetProject(id);
                fileName = $"{project.Name} (Room Type FFE Items)";

                using (SpreadsheetGenerator generator = new SpreadsheetGenerator())
                {
                    // The FFE item rows for the whole project become the single, active sheet.
                    var roomTypes = _projectSetupService.GetRoomTypeFFEItems(project.Id);
                    List<WorksheetData> worksheets = new List<WorksheetData>()
                            {
                                new WorksheetData
                                {
                                    Name = "Room Type - FFE Items",
                                    Data = roomTypes,
                                    IsActive = true
                                }
                            };

                    generator.GenerateWorkbook(worksheets)
                        .SaveDocument(output, DocumentFormat.Xlsx);
                }

                output.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                _Log.Error($"[ExportRoomTypeFFEItems]: {ex.Message}", ex);
            }

            return new FileStreamResult(output, mimeType)
            {
                FileDownloadName = $"{fileName}{".xlsx"}"
            };
        }
    } 
}
