/*
 * Serves the stacking chart page and the room-type and department code grids of the space-planning
 * admin area, and handles spreadsheet uploads for programs and FFE requirements. Stacking reads a
 * category and chart type from request parameters and asks the project program service for
 * level-assigned rows. For program charts it also fetches unassigned rows, and it warns through
 * TempData when levels lack areas. The code grid actions run each service change through
 * ExecuteProcess, which turns exceptions into an EditError view value, and then re-render the grid
 * partial. Each upload binder copies shared Excel validation settings and wires a completion
 * handler that saves the file under a random name and records its metadata in session for a later
 * request to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Configuration;
using System.ComponentModel.Composition;
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.FFERequirementsImport;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems;
using AdministratorConsole.ProjectType.SpacePlanning.Web.RoomTypeFFERequirementsImport;
using log4net;
using DevExpress.Web;
using DevExpress.Web.Mvc;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Parameters;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram;

using AdministratorConsole.ProjectType.SpacePlanning.Helpers;
using Project = AdministratorConsole.Core.Models.DB.Project;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {

        [NoCache, RequiresAuthentication]
        public ActionResult Stacking(string id)
        {
            #region selectors
            // Maps the display labels posted by the category selector to enum values; the
            // parameter must match one of these labels exactly, because any other text makes the
            // indexer below throw KeyNotFoundException.
            var stackingCategories = new Dictionary<string, StackingCategory>
                {
                    { "By Department", StackingCategory.ByDepartment },
                    { "By Functional Area", StackingCategory.ByFunctionalArea },
                    { "By Room Type", StackingCategory.ByRoomType }
                };
            // Used when no StackingCategory parameter is sent; it matches the first dictionary
            // key, which is also what is echoed back as the active label in that case.
            StackingCategory category = StackingCategory.ByDepartment;

            if (!string.IsNullOrEmpty(Request.Params["StackingCategory"]))
            {
                category = stackingCategories[Request.Params["StackingCategory"]];
            }

            StackingChartType stackingType = StackingChartType.Program;
            if (!string.IsNullOrEmpty(Request.Params["StackingType"]))
            {
                // Enum.Parse here is case-sensitive and throws ArgumentException for a name that
                // is not a StackingChartType member; an empty or missing parameter keeps Program.
                stackingType = (StackingChartType)Enum.Parse(typeof(StackingChartType), Request.Params["StackingType"]);
            }
            #endregion

            // InitializeLayout must run first because the project used below is read from the
            // object it returns, and the Section value set next is stored on that same object.
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "Stacking";

            // The calls below read project.Id directly, so CurrentProject is expected to hold a
            // Project here.
            Project project = ViewBag.ProjectSetupParameters.CurrentProject as Project;

            IProjectProgramService projectProgramService = ProjectProgramServiceHelper.GetProgramServiceInstance(id);

            ViewBag.Title = "This diagram illustrates how the spaces are allocated between the levels of your design.";

            // The null-conditional leaves ActiveScenario null when the service reports no active
            // scenario, instead of throwing.
            ViewBag.ActiveScenario = projectProgramService.GetActiveScenario()?.Name;

            IEnumerable<StackingModel> model = projectProgramService.GetStacking(project.Id, category, stackingType);

            IEnumerable<StackingModel> stackingUnassigned = new List<StackingModel>();
            // Rows with no level are fetched only for the Program chart type; for any other type
            // StackingUnassigned stays the empty list created above. Each category maps to its own
            // no-level counterpart, for example ByRoomType to ByRoomTypeNoLevel.
            if (stackingType == StackingChartType.Program)
            {
                switch (category)
                {
                    case StackingCategory.ByDepartment:
                    {
                        stackingUnassigned = projectProgramService.GetStacking(project.Id,
                            StackingCategory.ByDepartmentNoLevelAssigned,
                            stackingType);
                        break;
                    }

                    case StackingCategory.ByFunctionalArea:
                    {
                        stackingUnassigned = projectProgramService.GetStacking(project.Id,
                            StackingCategory.ByFunctionalAreaNoLevel,
                            stackingType);
                        break;
                    }

                    case StackingCategory.ByRoomType:
                    {
                        stackingUnassigned = projectProgramService.GetStacking(project.Id,
                            StackingCategory.ByRoomTypeNoLevel,
                            stackingType);
                        break;
                    }

                    // Falls back to the department no-level query; category is only ever set from
                    // the dictionary or the default, so this branch acts as a guard.
                    default:
                    {
                        stackingUnassigned = projectProgramService.GetStacking(project.Id,
                            StackingCategory.ByDepartmentNoLevelAssigned,
                            stackingType);
                        break;
                    }
                }
            }

            // The raw request text is echoed back to the view, or "By Department" (the first key)
            // when nothing was posted, so the selector keeps showing the user's choice.
            string activeStackingCategory = !string.IsNullOrEmpty(Request.Params["StackingCategory"])
                ? Request.Params["StackingCategory"]
                : stackingCategories.First().Key;

            string activeStackingType = string.IsNullOrEmpty(Request.Params["StackingType"])
                ? StackingChartType.Program.ToString()
                : Request.Params["StackingType"];

            ViewData["Unit"] = GetProgramSetupUnit(project.Id);

            // Queues an alert when level areas are missing; the chart is still rendered either
            // way.
            this.InspectTotalAreaAssignment(project.Id);

            // MaxArea is the largest LevelTotalArea among the returned rows, e.g. rows with 1200
            // and 800 give 1200. A null or empty result gives zero, which avoids calling Max on an
            // empty sequence, since that would throw.
            return View("ProjectProgram/Stacking/Index",
                new StackingControlModel
                {
                    MaxArea = model != null && model.Any() ? model.Select(x => x.LevelTotalArea).Max() : decimal.Zero,
                    Stacking = model,
                    StackingUnassigned = stackingUnassigned,
                    StackingCategory = activeStackingCategory,
                    StackingType = stackingType.ToString(),
                });
        }

        /// <summary>
        /// Checks every level of the project and sets a single alert if any level has a zero
        /// TotalArea or a zero NetSquareFeet. With no levels, Any is false and no alert is set.
        /// Example: levels (5000, 4200) and (3000, 0) trigger it because the second has zero NSF.
        /// </summary>
        private void InspectTotalAreaAssignment(int projectId)
        {
            var levels = this._projectSetupService.GetLevels(projectId);

            var anyChartUnupdatedLevel =
                levels.Any(l => l.TotalArea == decimal.Zero || l.NetSquareFeet == decimal.Zero);

            if (anyChartUnupdatedLevel)
            {
                this.TempData["AlertMessage"] =
                    "The stacking chart will not be correct until Levels have Total Area/NSF assigned to them";
            }
        }

        #region Common

        /// <summary>
        /// Runs a grid change and converts failures into ViewData["EditError"] so the partial can
        /// show them. ArgumentException messages reach the user as they are, while any other
        /// exception is logged and replaced by a generic text. Nothing is rethrown, so the caller
        /// always goes on to render the grid.
        /// </summary>
        private void ExecuteProcess(Action method)
        {
            try
            {
                method();
            }
            catch (ArgumentException exception)
            {
                _Log.Error("[" + method.Method.Name + "]: " + exception.Message, exception);
                ViewData["EditError"] = exception.Message ?? "";
            }
            catch (Exception exception)
            {
                _Log.Error("[" + method.Method.Name + "]: " + exception.Message, exception);
                ViewData["EditError"] = "An error occurred trying to execute the operation, please review the errors";
            }
        }
        #endregion

         #region TypeCodes
        /// <summary>
        /// Loads all room type codes and renders the grid partial; the POST actions below return
        /// through this method so the grid refreshes with current data after each change or
        /// failure.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult RoomTypeCodesPartial()
        {
            var model = _roomTypeCodeService.GetRoomTypeCodes();
            return PartialView("ServerSetup/TypeCodes/Partial/_RoomTypeCodesPartial", model);
        }

        /// <summary>
        /// GET requests to the grid callback URLs carry no edited row and are sent back to the
        /// TypeCodes page; the POST overloads with the same names do the actual work.
        /// </summary>
        public ActionResult TypeCodesRoomTypeCodesUpdatePartial()
        {
            return RedirectToAction("TypeCodes");
        }
        public ActionResult TypeCodesRoomTypeCodesDeletePartial()
        {
            return RedirectToAction("TypeCodes");
        }
        public ActionResult TypeCodesRoomTypeCodesAddNewPartial()
        {
            return RedirectToAction("TypeCodes");
        }

        /// <summary>
        /// The DevExpress binder fills RoomTypeCode from the grid editor values; when model
        /// validation fails the service is not called and only a generic EditError is set.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult TypeCodesRoomTypeCodesUpdatePartial([ModelBinder(typeof(DevExpressEditorsBinder))] RoomTypeCode RoomTypeCode)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    _roomTypeCodeService.UpdateRoomTypeCode(RoomTypeCode);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";

            return RoomTypeCodesPartial();
        }

        /// <summary>
        /// A missing id binds to the default -1, and only positive ids reach the service, so for
        /// example id 0 or -1 just redraws the grid without any error message.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult TypeCodesRoomTypeCodesDeletePartial([ModelBinder(typeof(DevExpressEditorsBinder))] int id = -1)
        {
            if (id > 0)
            {
                ExecuteProcess(() =>
                    {
                        _roomTypeCodeService.DeleteRoomTypeCode(id);
                    });
            }

            return RoomTypeCodesPartial();
        }

        /// <summary>
        /// Follows the update flow but creates the row; service errors surface through
        /// ExecuteProcess and the grid is redrawn either way.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult TypeCodesRoomTypeCodesAddNewPartial([ModelBinder(typeof(DevExpressEditorsBinder))] RoomTypeCode RoomTypeCode)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    _roomTypeCodeService.CreateRoomTypeCode(RoomTypeCode);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";

            return RoomTypeCodesPartial();
        }
        #endregion

        #region DepartmentCodes
        /// <summary>
        /// The department code grid mirrors the room type code grid, with the same partial folder,
        /// GET redirects, validation check and error handling.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult DepartmentCodesPartial()
        {
            var model = _departmentCodeService.GetDepartmentCodes();
            return PartialView("ServerSetup/TypeCodes/Partial/_DepartmentCodesPartial", model);
        }

        public ActionResult TypeCodesDepartmentCodesUpdatePartial()
        {
            return RedirectToAction("TypeCodes");
        }
        public ActionResult TypeCodesDepartmentCodesDeletePartial()
        {
            return RedirectToAction("TypeCodes");
        }
        public ActionResult TypeCodesDepartmentCodesAddNewPartial()
        {
            return RedirectToAction("TypeCodes");
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult TypeCodesDepartmentCodesUpdatePartial([ModelBinder(typeof(DevExpressEditorsBinder))] DepartmentCode departmentCode)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    _departmentCodeService.UpdateDepartmentCode(departmentCode);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";

            return DepartmentCodesPartial();
        }

        /// <summary>
        /// Uses the same positive-id rule as the room type delete.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult TypeCodesDepartmentCodesDeletePartial([ModelBinder(typeof(DevExpressEditorsBinder))] int id = -1)
        {
            if (id > 0)
            {
                ExecuteProcess(() =>
                {
                    _departmentCodeService.DeleteDepartmentCode(id);
                });
            }

            return DepartmentCodesPartial();
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult TypeCodesDepartmentCodesAddNewPartial([ModelBinder(typeof(DevExpressEditorsBinder))] DepartmentCode departmentCode)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    _departmentCodeService.CreateDepartmentCode(departmentCode);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";

            return DepartmentCodesPartial();
        }
        #endregion

        /// <summary>
        /// Binder for parameter spreadsheet uploads: it copies the shared extension and size limits
        /// and attaches the parameters import handler. A failure while configuring is logged and
        /// swallowed, so creating the binder does not fail. _Log is used here without a controller
        /// instance, so it is a static member of the controller.
        /// </summary>
        public class ParametersUploadBinder : DevExpressEditorsBinder
        {
            public ParametersUploadBinder()
            {
                try
                {
                    _Log.Info("ParametersUploadBinder: Initialize Binder");
                    UploadControlBinderSettings.ValidationSettings.Assign(FileUploadHelper.ValidationSettings);
                    UploadControlBinderSettings.FileUploadCompleteHandler = ParametersUploadHelper.UcParametersImport_FileUploadComplete;
                }
                catch (Exception ex)
                {
                    _Log.Error("ParametersUploadBinder: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Same setup as the parameters binder, but it wires ProgramUploadHelper's handler, which
        /// stores the file details in the ProgramUploadInfo session entry.
        /// </summary>
        public class ProgramUploadBinder : DevExpressEditorsBinder
        {
            public ProgramUploadBinder()
            {
                try
                {
                    _Log.Info("ProgramUploadBinder: Initialize Binder");
                    UploadControlBinderSettings.ValidationSettings.Assign(FileUploadHelper.ValidationSettings);
                    UploadControlBinderSettings.FileUploadCompleteHandler = ProgramUploadHelper.UcProgramImport_FileUploadComplete;
                }
                catch (Exception ex)
                {
                    _Log.Error("ProgramUploadBinder: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Same setup again, wiring the FFE requirements handler, which stores its result in the
        /// FFERequirementSpreadsheet session entry.
        /// </summary>
        public class FEERequirementsUploadBinder : DevExpressEditorsBinder
        {
            public FEERequirementsUploadBinder()
            {
                try
                {
                    _Log.Info("FEERequirementsUploadBinder: Initialize Binder");
                    UploadControlBinderSettings.ValidationSettings.Assign(FileUploadHelper.ValidationSettings);
                    UploadControlBinderSettings.FileUploadCompleteHandler = FFERequirementsUploadHelper.UcFFERequirementsImport_FileUploadComplete;
                }
                catch (Exception ex)
                {
                    _Log.Error("FEERequirementsUploadBinder: " + ex.Message, ex);
                }
            }
        }

        public class FileUploadHelper
        {
            /// <summary>
            /// All upload binders share these limits through Assign: only .xls and .xlsx files are
            /// accepted, and MaxFileSize is in bytes, 4194304 = 4 × 1024 × 1024, i.e. 4 MB.
            /// </summary>
            public static readonly UploadControlValidationSettings ValidationSettings = new UploadControlValidationSettings
            {
                AllowedFileExtensions = new string[] { ".xls", ".xlsx" },
                MaxFileSize = 4194304
            };

            /// <summary>
            /// Builds the text sent back to the client as "name||size KB", where the "||" separator
            /// lets the client split the name from the size. The size uses integer division, so
            /// 1536 bytes gives "1 KB" and any file under 1024 bytes gives "0 KB".
            /// </summary>
            public static string GetCallbackData(UploadedFile uploadedFile)
            {
                string fileName = uploadedFile.FileName;
                long size = uploadedFile.ContentLength / 1024;
                string sizeInKilobytes = size + " KB";
                string fileInfo = fileName + "||" + sizeInKilobytes;

                return fileInfo;
            }
        }

        public class ProgramUploadHelper
        {
            /// <summary>
            /// Runs when the upload control finishes, and ignores files that fail the shared
            /// validation without any message. A valid file goes into the directory named by the
            /// "Certificate Temp Path" system setting, which is created if absent. It gets a random
            /// name plus the original extension, so two uploads with the same file name do not
            /// collide.
            /// </summary>
            public static void UcProgramImport_FileUploadComplete(object sender, FileUploadCompleteEventArgs e)
            {
                try
                {
                    if (e.UploadedFile.IsValid)
                    {
                        string path = SystemSettingsHelper.GetSystemSetting("Certificate Temp Path");
                        if (!Directory.Exists(path))
                        {
                            _Log.Debug("Directory: " + path + " does not exists, trying to create...");
                            Directory.CreateDirectory(path);
                        }

                        string fileName = Path.GetRandomFileName() + Path.GetExtension(e.UploadedFile.FileName);
                        string filePath = Path.Combine(path, fileName);

                        // Passing true lets SaveAs overwrite a file already at that path.
                        e.UploadedFile.SaveAs(filePath, true);

                        // The ProgramUploadInfo object is created only when the session lacks one,
                        // so state already on it survives and only its Spreadsheet is replaced.
                        if (System.Web.HttpContext.Current.Session["ProgramUploadInfo"] == null)
                        {
                            System.Web.HttpContext.Current.Session["ProgramUploadInfo"] = new ProgramUploadInfo();
                        }

                        ProgramSpreadsheet programSpreadsheet = new ProgramSpreadsheet
                        {
                            OriginalFileName = e.UploadedFile.FileName,
                            FilePath = filePath,
                            FileName = fileName,
                            FileSize = string.Format("{0} KB", e.UploadedFile.ContentLength / 1024),
                            FileType = e.UploadedFile.ContentType
                        };

                        ((ProgramUploadInfo)System.Web.HttpContext.Current.Session["ProgramUploadInfo"]).Spreadsheet =
                            programSpreadsheet;

                        // CallbackData is set only when the sender implements
                        // IUrlResolutionService; otherwise the client receives no file info.
                        IUrlResolutionService urlResolver = sender as IUrlResolutionService;
                        if (urlResolver != null)
                        {
                            e.CallbackData = FileUploadHelper.GetCallbackData(e.UploadedFile);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Errors are logged and swallowed, so the upload control gets no callback data
                    // and the session may hold no new spreadsheet.
                    _Log.Error("Error occurred while uploading the Space Program", exception);
                }
            }
        }

        public class FFERequirementsUploadHelper
        {
            /// <summary>
            /// Unlike the program handler, this one takes its path from the SpreadsheetLocation app
            /// setting and does not create the directory. The file name is appended by plain string
            /// concatenation, so the setting must end with a directory separator, and the saved
            /// name keeps no extension.
            /// </summary>
            public static void UcFFERequirementsImport_FileUploadComplete(object sender, FileUploadCompleteEventArgs e)
            {
                try
                {
                    if (e.UploadedFile.IsValid)
                    {
                        var uploadPath = ConfigurationManager.AppSettings["SpreadsheetLocation"];
                        var filename = Path.GetRandomFileName();
                        var filePath = uploadPath + filename;

                        e.UploadedFile.SaveAs(filePath, true);

                        var spreadsheet = new FFERequirementSpreadsheet
                        {
                            OriginalFileName = e.UploadedFile.FileName,
                            FilePath = filePath,
                            FileName = filename,
                            FileSize = string.Format("{0} KB", e.UploadedFile.ContentLength / 1024),
                            FileType = e.UploadedFile.ContentType,
                        };

                        // Each upload replaces the whole session entry with a new spreadsheet
                        // object rather than updating a holder object.
                        System.Web.HttpContext.Current.Session["FFERequirementSpreadsheet"] = spreadsheet;

                        var urlResolver = sender as IUrlResolutionService;
                        if (urlResolver != null)
                        {
                            e.CallbackData = FileUploadHelper.GetCallbackData(e.UploadedFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _Log.Error("Error occurred while uploading the FFE Requirements", ex);
                }
            }
        }

        public class RoomTypeFFERequirementsUploadBinder : DevExpressEditorsBinder
        {
            public RoomTypeFFERequirementsUploadBinder()
            {
                try
                {
                    _Log.Info("RoomTypeFFERequirementsUploadBinder: Initialize Binder");
                    UploadControlBinderSettings.ValidationSettings.Assign(FileUploadHelper.ValidationSettings);
                    UploadControlBinderSettings.FileUploadCompleteHandler = RoomTypeFFERequirementsUploadHelper.UcRoomTypeFFERequirementsImport_FileUploadComplete;
                }
                catch (Exception ex)
                {
                    _Log.Error("RoomTypeFFERequirementsUploadBinder: " + ex.Message, ex);
                }
            }
        }

        public class RoomTypeFFERequirementsUploadHelper
        {
            /// <summary>
            /// Follows the same steps as the program handler, including the temp directory and the
            /// random name with the original extension, but records the spreadsheet on a
            /// RoomTypeFFEItemUploadInfo in session.
            /// </summary>
            public static void UcRoomTypeFFERequirementsImport_FileUploadComplete(object sender, FileUploadCompleteEventArgs e)
            {
                try
                {
                    if (e.UploadedFile.IsValid)
                    {
                        string path = SystemSettingsHelper.GetSystemSetting("Certificate Temp Path");
                        if (!Directory.Exists(path))
                        {
                            _Log.Debug("Directory: " + path + " does not exists, trying to create...");
                            Directory.CreateDirectory(path);
                        }

                        string fileName = Path.GetRandomFileName() + Path.GetExtension(e.UploadedFile.FileName);
                        string filePath = Path.Combine(path, fileName);

                        e.UploadedFile.SaveAs(filePath, true);

                        // The key in this variable and the literal used in the cast below are the
                        // same text, so both refer to one session entry; renaming one means
                        // renaming the other.
                        string roomTypeFFEItemUploadInfo = "RoomTypeFFEItemUploadInfo";

                        if (System.Web.HttpContext.Current.Session[roomTypeFFEItemUploadInfo] == null)
                        {
                            System.Web.HttpContext.Current.Session[roomTypeFFEItemUploadInfo] = new RoomTypeFFEItemUploadInfo();
                        }

                        RoomTypeFFERequirementSpreadsheet roomTypeFFERequirementSpreadsheet = new RoomTypeFFERequirementSpreadsheet
                        {
                            OriginalFileName = e.UploadedFile.FileName,
                            FilePath = filePath,
                            FileName = fileName,
                            FileSize = string.Format("{0} KB", e.UploadedFile.ContentLength / 1024),
                            FileType = e.UploadedFile.ContentType
                        };

                        ((RoomTypeFFEItemUploadInfo)System.Web.HttpContext.Current.Session["RoomTypeFFEItemUploadInfo"]).Spreadsheet =
                            roomTypeFFERequirementSpreadsheet;

                        IUrlResolutionService urlResolver = sender as IUrlResolutionService;
                        if (urlResolver != null)
                        {
                            e.CallbackData = FileUploadHelper.GetCallbackData(e.UploadedFile);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Errors are logged and swallowed, so the upload control gets no callback data
                    // and the session entry may keep a previous spreadsheet.
                    _Log.Error("Error occurred while uploading the Room Type FFE Requirements", exception);
                }
            }
        }

    }
}
