/*
 * Serves the space-planning admin pages: a project's adjacency rules, and the server-wide FFE
 * catalogs with their items, plus spreadsheet import and export of FFE items. Each grid has GET
 * callbacks that only redirect to the full page, and POST callbacks that apply one change through
 * ExecuteProcess and then re-render the same grid partial so the grid shows current data.
 * Adjacency edits check CanModifyProgram first and build a fresh program service from the
 * project's own database on every call. Catalog edits go through the injected _ffeCatalogService.
 * Import relies on a spreadsheet path that the session must already hold.
 */
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.FFERequirementsImport;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Spreadsheet;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Setup;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess;
using DevExpress.Spreadsheet;
using DevExpress.Web.Mvc;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.ProjectType.SpacePlanning.Models.FFECatalog;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    [Export("spaceplanning", typeof(IController))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [NoCache]
    [RequiresAuthentication]
    public partial class SpacePlanningController : Controller
    {

        private const string PROJECT_SETUP_SETTING = "SpaceProgramSetup";
        /// <summary>
        /// Resolves an external project id to a project record; both GetProgramServiceInstance and
        /// AdjacencyRulesPartial look projects up through it.
        /// </summary>
        private readonly IProjectDataRepository _projectDataAccess;
        private readonly IProjectSettingsDataRepository _projectSettingsDataAccess;
        private readonly ProjectService _projectService;
        private readonly ISpacePlanningService _spacePlanningService;
        private readonly IDepartmentCodeService _departmentCodeService;
        private readonly IRoomTypeCodeService _roomTypeCodeService;
        private readonly IFFECatalogService _ffeCatalogService;

        /// <summary>
        /// ViewData key under which the adjacency actions store whether the current user may edit
        /// the program; it is public, so other code can use the same key.
        /// </summary>
        public const string CAN_MODIFY_PROGRAM = "IsAllowedToModifyProgram";
        private const string TERMINOLOGY_CATEGORY = "Space Programming Terminology";
        private const string VIEW_NAME = "ProjectSetup/Departments/Partial/_DepartmentsPartial";

        private readonly IProjectSetupService _projectSetupService;

        /// <summary>
        /// Logger named after this controller type, found through reflection on the method running
        /// the static initializer.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds a new program service for one project; four repositories share that project's
        /// database, while ParametersRepository takes none. A single POST callback builds one
        /// service to write and a second one when it re-renders the partial, so no state is kept
        /// between calls.
        /// </summary>
        private IProjectProgramService GetProgramServiceInstance(string projectId)
        {
            var projectDatabase = GetProjectDatabase(_projectDataAccess.GetProject(projectId));
            return new ProjectProgramService(
                new RequirementsRepository(projectDatabase),
                new ActualSpaceRepository(projectDatabase),
                new ScenarioRepository(projectDatabase),
                new AdjacencyRuleRepository(projectDatabase),
                new ParametersRepository());
        }
        
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Adjacency(string id)
        {
            // Section is set on the object InitializeLayout returns; ViewBag is dynamic, so that
            // object must have a settable Section property at runtime.
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "Adjacency";
            ViewData[CAN_MODIFY_PROGRAM] = CanModifyProgram(id, GetCurrentUser());
            return View("ProjectProgram/Adjacency/Index");
        }

        [ValidateInput(false)]
        [NoCache]
        [RequiresAuthentication]
        public ActionResult AdjacencyRulesPartial(string externalId)
        {
            // The external id locates the project; its internal Id drives the setup lookups below,
            // while the program service is given the external id again.
            var project = this._projectDataAccess.GetProject(externalId);

            var roomTypes = _projectSetupService.GetRoomTypes(project.Id);
            var adjacencyTypes = _projectSetupService.GetAdjacencyTypes();

            var adjacencyRequirementTypes =  _projectSetupService.GetAdjacencyRequirementTypes();
            
            // Prepend adds a Department with only Name set to "(Any)" ahead of the real
            // departments; the sequence is lazy and is enumerated when the view reads it.
            var departments = _projectSetupService.GetDepartments(project.Id)
                    .Prepend(new AdministratorConsole.ProjectType.SpacePlanning.Entities.Department { Name = "(Any)" });

            // Recomputed on every render, including renders that follow a POST callback, so the
            // grid reflects the permission at that moment.
            ViewData[CAN_MODIFY_PROGRAM] = CanModifyProgram(externalId, GetCurrentUser());

            return PartialView("ProjectProgram/Adjacency/Partial/_AdjacencyRulesPartial",
                new AdjacencyRulesViewModel()
                {
                    AdjacencyTypes = adjacencyTypes,
                    AdjacencyRequirementTypes = adjacencyRequirementTypes,
                    AdjacencyRules = GetProgramServiceInstance(externalId).GetAdjacencyRules(),
                    RoomTypes = roomTypes,
                    Departments = departments
                });
        }

        /// <summary>
        /// GET variants of the grid callbacks just send the browser back to the full Adjacency page
        /// for the ExternalId in the request.
        /// </summary>
        public ActionResult AdjacencyRulesUpdatePartial()
        {
            string externalId = Request.Params["ExternalId"];
            return RedirectToAction("Adjacency", new { id = externalId });
        }
        
        public ActionResult AdjacencyRulesDeletePartial()
        {
            string externalId = Request.Params["ExternalId"];
            return RedirectToAction("Adjacency", new { id = externalId });
        }
        public ActionResult AdjacencyRulesAddNewPartial()
        {
            string externalId = Request.Params["ExternalId"];
            return RedirectToAction("Adjacency", new { id = externalId });
        }
        
        /// <summary>
        /// Whichever branch runs, the grid partial is rebuilt from stored data. A denied or invalid
        /// edit therefore shows the unchanged rules together with the EditError message, and
        /// nothing is written.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult AdjacencyRulesUpdatePartial([ModelBinder(typeof(DevExpressEditorsBinder))] AdjacencyRule adjacencyRule)
        {
            string externalId = Request.Params["ExternalId"];
            if (!CanModifyProgram(externalId, GetCurrentUser()))
            {
                ViewData["EditError"] = "You are not allowed to modify the program";
            }
            else if (ModelState.IsValid)
            {
                var spacePlanningService = GetProgramServiceInstance(externalId);
                // The write is handed to ExecuteProcess as a delegate rather than called directly.
                ExecuteProcess(() => spacePlanningService.UpdateAdjacencyRule(adjacencyRule));
            }
            else
            {
                ViewData["EditError"] = "Please review the errors";
            }
            return AdjacencyRulesPartial(externalId);
        }
        /// <summary>
        /// id defaults to -1, so a missing or non-positive id skips the delete without setting
        /// EditError, unlike update and add.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult AdjacencyRulesDeletePartial([ModelBinder(typeof(DevExpressEditorsBinder))] int id = -1)
        {
            string externalId = Request.Params["ExternalId"];
            if (!CanModifyProgram(externalId, GetCurrentUser()))
            {
                ViewData["EditError"] = "You are not allowed to modify the program";
            }
            else if(id > 0)
            {
                var spacePlanningService = GetProgramServiceInstance(externalId);
                ExecuteProcess(() => spacePlanningService.DeleteAdjacencyRule(id));
            }
            return AdjacencyRulesPartial(externalId);
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult AdjacencyRulesAddNewPartial([ModelBinder(typeof(DevExpressEditorsBinder))] AdjacencyRule adjacencyRule)
        {
            string externalId = Request.Params["ExternalId"];
            if (!CanModifyProgram(externalId, GetCurrentUser()))
            {
                ViewData["EditError"] = "You are not allowed to modify the program";
            }
            else if (ModelState.IsValid)
            {
                var spacePlanningService = GetProgramServiceInstance(externalId);
                ExecuteProcess(() => spacePlanningService.InsertAdjacencyRule(adjacencyRule));
            }
            else
            {
                ViewData["EditError"] = "Please review the errors";
            }
            return AdjacencyRulesPartial(externalId);
        }
        /// <summary>
        /// Server-level page not tied to a project. It reads the user, plugins and license type
        /// from ViewData, which must already be filled. Enumerable.Any throws on a null plugin
        /// list, and the explicit cast needs a LicenseType value.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult FFECatalogs()
        {
            var user = ViewData["DalrafenUser"] as RevitUser;
            var plugins = ViewData["ProjectPlugins"] as List<ProjectPlugin>;

            // TryParse leaves the flag false when the setting is missing or not a boolean, so
            // tracking is shown only for values such as "true" or "True".
            Boolean.TryParse(SystemSettingsHelper.GetSystemSetting("Enable Modeling Activity Tracking"), out Boolean modelingActivitySetting);
            
            var viewModel = new MenuNavigationModel()
            {
                TopMenu = "Server",
                ActiveMenu = "SpacePlanning",
                User = user,
                LicenseType = (LicenseType)ViewData["LicenseType"],
                ShowSpacePlanning = plugins.Any(x => string.Compare(x.Name, "space planning", true) == 0),
                ShowModelingActivity = modelingActivitySetting
            };

            return View("ServerSetup/FFECatalog/Index", viewModel);
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult FFECatalogsPartial()
        {
            var catalogs = _ffeCatalogService.GetCatalog();
            return PartialView("ServerSetup/FFECatalog/Partial/_FFECatalogsPartial", catalogs);
        }

        /// <summary>
        /// GET variants of the catalog grid callbacks only redirect to the catalog page.
        /// </summary>
        public ActionResult FFECatalogsUpdatePartial()
        {
            string externalId = Request.Params["ExternalId"];
            return RedirectToAction("FFECatalogs");
        }

        public ActionResult FFECatalogsDeletePartial()
        {
            string externalId = Request.Params["ExternalId"];
            return RedirectToAction("FFECatalogs");
        }
        public ActionResult FFECatalogsAddNewPartial()
        {
            string externalId = Request.Params["ExternalId"];
            return RedirectToAction("FFECatalogs");
        }

        /// <summary>
        /// Reloads the stored catalog and copies just Name and IsActive onto it, so any other
        /// fields bound from the grid are not saved.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult FFECatalogsUpdatePartial([ModelBinder(typeof(DevExpressEditorsBinder))]AdministratorConsole.ProjectType.SpacePlanning.Entities.FFECatalog ffeCatalog)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    var catalog = _ffeCatalogService.Get(ffeCatalog.Id);
                    catalog.Name = ffeCatalog.Name;
                    catalog.IsActive = ffeCatalog.IsActive;
                    _ffeCatalogService.Update(catalog);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";
            return FFECatalogsPartial();
        }
        [HttpPost, ValidateInput(false)]
        public ActionResult FFECatalogsDeletePartial([ModelBinder(typeof(DevExpressEditorsBinder))] int id = -1)
        {
            // Ids of zero or less, including the default -1, skip the delete silently.
            if (id > 0)
            {
                ExecuteProcess(() =>
                {
                    _ffeCatalogService.Delete(id);                    
                });
            }
            return FFECatalogsPartial();
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult FFECatalogsAddNewPartial([ModelBinder(typeof(DevExpressEditorsBinder))] AdministratorConsole.ProjectType.SpacePlanning.Entities.FFECatalog catalog)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    // The bound object is inserted as received from the grid.
                    _ffeCatalogService.Insert(catalog);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";
            return FFECatalogsPartial();
        }

        /// <summary>
        /// The outcome travels in TempData, which survives the redirect to FFECatalogs. Exceptions
        /// are logged with the id and turned into a user message instead of propagating.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult CopyFFECatalog(int id)
        {
            try
            {
                _ffeCatalogService.Duplicate(id);
                TempData["AlertMessage"] = "Catalog successfully copied";
            }
            catch (Exception ex)
            {
                _Log.Error(nameof(CopyFFECatalog) + "(" + id + "): " + "Error duplicating Catalog", ex);
                TempData["AlertMessage"] = "Error trying to copy the Catalog, please try again.";
            }
            return RedirectToAction("FFECatalogs");
        }
        [NoCache]
        [RequiresAuthentication]
        public ActionResult ManageFFECatalog(string id)
        {
            // Upload validation settings go into ViewBag for the page's upload control.
            ViewBag.UploadControlHelper = FileUploadHelper.ValidationSettings;
            var catalog = _ffeCatalogService.GetCatalogById(id);

            return View("ServerSetup/FFECatalog/FFECatalogItems", catalog);
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult FFECatalogItemsPartial(string catalogId)
        {
            // The null-conditional makes Items null when no catalog matches the id, instead of
            // throwing; categories and subcategories are still requested.
            var items = _ffeCatalogService.GetCatalogById(catalogId)?.CatalogItems;
            return PartialView("ServerSetup/FFECatalog/Partial/_FFECatalogItemsPartial", 
                new FFECatalogItemsPartialViewModel()
                {
                    CatalogId = catalogId,
                    Items = items,
                    Categories = _ffeCatalogService.GetCategories(catalogId),
                    Subcategories = _ffeCatalogService.GetSubcategories(catalogId)
                });
        }

        /// <summary>
        /// GET variants redirect to the manage page of the same catalog.
        /// </summary>
        public ActionResult FFECatalogItemsUpdatePartial(string catalogId)
        {
            return RedirectToAction("ManageFFECatalog", new { id = catalogId });
        }

        public ActionResult FFECatalogItemsDeletePartial(string catalogId)
        {
            return RedirectToAction("ManageFFECatalog", new { id = catalogId });
        }
        public ActionResult FFECatalogItemsAddNewPartial(string catalogId)
        {
            return RedirectToAction("ManageFFECatalog", new { id = catalogId });

        }

        /// <summary>
        /// Copies seven editable fields onto the stored item. Id and FFECatalogId are not taken
        /// from the grid, so this path cannot move an item to another catalog.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult FFECatalogItemsUpdatePartial(
            string catalogId, 
            [ModelBinder(typeof(DevExpressEditorsBinder))]AdministratorConsole.ProjectType.SpacePlanning.Entities.FFECatalogItem ffeCatalogItem)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    var catalogItem = _ffeCatalogService.GetCatalogItem(ffeCatalogItem.Id);
                    catalogItem.Name = ffeCatalogItem.Name;
                    catalogItem.Category = ffeCatalogItem.Category;
                    catalogItem.Subcategory = ffeCatalogItem.Subcategory;
                    catalogItem.FFECode = ffeCatalogItem.FFECode;
                    catalogItem.ItemCode = ffeCatalogItem.ItemCode;
                    catalogItem.Family = ffeCatalogItem.Family;
                    catalogItem.IsModeled = ffeCatalogItem.IsModeled;

                    _ffeCatalogService.UpdateItem(catalogItem);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";
            return FFECatalogItemsPartial(catalogId);
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult FFECatalogItemsDeletePartial(string catalogId, [ModelBinder(typeof(DevExpressEditorsBinder))] int id = -1)
        {
            // Non-positive ids, including the default -1, skip the delete.
            if (id > 0)
            {
                ExecuteProcess(() =>
                {
                    _ffeCatalogService.DeleteItem(id);
                });
            }
            return FFECatalogItemsPartial(catalogId);
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult FFECatalogItemsAddNewPartial(string catalogId, [ModelBinder(typeof(DevExpressEditorsBinder))] AdministratorConsole.ProjectType.SpacePlanning.Entities.FFECatalogItem catalogItem)
        {
            if (ModelState.IsValid)
            {
                ExecuteProcess(() =>
                {
                    // The string catalogId from the route is resolved to the catalog so its
                    // numeric Catalog.Id can be set as the item's FFECatalogId; a null lookup
                    // raises inside the delegate.
                    var catalog = _ffeCatalogService.GetCatalogById(catalogId);
                    catalogItem.FFECatalogId = catalog.Catalog.Id;
                    _ffeCatalogService.InsertItem(catalogItem);
                });
            }
            else
                ViewData["EditError"] = "Please review the errors";
            return FFECatalogItemsPartial(catalogId);
        }

        /// <summary>
        /// Requires the session to hold an FFERequirementSpreadsheet under that key; if it does
        /// not, spreadSheet is null and reading FilePath throws.
        /// </summary>
        [HttpPost]
        [NoCache]
        [RequiresAuthentication]
        public ActionResult FFERequirementsUpload()
        {
            string catalogId = Request.Params["CatalogId"];

            var spreadSheet = (FFERequirementSpreadsheet)System.Web.HttpContext.Current.Session["FFERequirementSpreadsheet"];
            var processor = new FFERequirementsSpreadsheetProcessor(
                this._ffeCatalogService,
                new SpreadsheetHelper(spreadSheet.FilePath)
            );
            // Assigned before the column check and ProcessImportedData, so the import targets this
            // catalog.
            processor.CatalogId = catalogId;

            // The FFECode column gates the whole import; without it no rows are processed and only
            // ImportError is set.
            if (processor.FileContainsFFECodeColumn())
            {
                processor.ProcessImportedData();
                ViewBag.ImportResult = processor.ImportResult;
            }
            else
            {
                ViewBag.ImportError = "Spreadsheet does not contain a mandatory FFECode column";
            }

            // The import page renders with ViewBag holding either ImportResult or ImportError.
            return ImportFFEData(catalogId);
        }
        
        /// <summary>
        /// Builds an xlsx in memory with one active sheet, "FFE Items", filled from the catalog's
        /// export data. The generator is disposed once the workbook has been saved into the stream.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult ExportFFEData(string catalogId)
        {
            var stream = new MemoryStream();
            // The download name is fixed and does not depend on the catalog.
            var fileName = "FFEItemsTemplate";
            var exportContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

            try
            {
                using (var generator = new SpreadsheetGenerator())
                {
                    var sheets = new List<WorksheetData>
                    {
                        new WorksheetData() { Name = "FFE Items", Data = _ffeCatalogService.GetCatalogItemsForExport(catalogId), IsActive = true },
                    };
                    generator.GenerateWorkbook(sheets).SaveDocument(stream, DocumentFormat.Xlsx);
                }
                // SaveDocument leaves the stream position at its end; rewinding lets the result
                // read the file from the first byte instead of sending nothing.
                stream.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                // On failure the error is only logged, and the response still carries whatever the
                // stream holds, possibly nothing.
                _Log.Error("[ExportFFEData]: " + ex.Message, ex);
            }

            // FileStreamResult copies the stream to the response and disposes it afterwards, so
            // the stream is not wrapped in a using block here.
            return new FileStreamResult(stream, exportContentType) { FileDownloadName = $"{fileName}.xlsx"  };
        }
    }
}
