/*
 * Serves the space-planning pages for a project: importing FFE catalog items, downloading a blank
 * Excel template, the program history chart, the introduction statistics page and the project
 * parameter setup. Each full-page action calls InitializeLayout(id), stores the result in
 * ViewBag.ProjectSetupParameters and tags it with a Section name that is copied to
 * ViewBag.Section. History turns request parameters holding display labels into enum values
 * through two small lookup dictionaries before asking the program service for data. The parameter
 * grid is a partial view that applies a pending drag-and-drop reorder before it reloads the list,
 * while the add and edit forms share one partial.
 */
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Models.Shared;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Spreadsheet;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.History;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using DevExpress.Spreadsheet;
using DevExpress.Web;
using DevExpress.Web.Mvc;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using System.Web.UI.HtmlControls;
using AdministratorConsole.ProjectType.SpacePlanning.Models.History;
using AdministratorConsole.ProjectType.SpacePlanning.Models.FFECatalog;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        #region FFE Catalog

        [NoCache]
        [RequiresAuthentication]
        public ActionResult ImportFFEData(String catalogId)
        {
            // The upload validation settings go to the view through ViewBag so the upload control
            // on the import page can apply them; the catalog found by catalogId becomes the view's
            // model.
            ViewBag.UploadControlHelper = FileUploadHelper.ValidationSettings;
            var catalogItems = _ffeCatalogService.GetCatalogById(catalogId);
            return View("ServerSetup/FFECatalog/FFECatalogItemImport", catalogItems);
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult DownloadFFEItemSampleTemplate()
        {
            // The stream is not disposed here because FileStreamResult owns it and disposes it
            // once it has written the response.
            MemoryStream requirementsTemplateStream = new MemoryStream();
            String sampleTemplateFilename = "FFEItemsTemplate";

            String requirementsTemplateContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

            //generate the speadsheet
            try
            {
                using (var currentGenerator = new SpreadsheetGenerator())
                {
                    // The workbook has one sheet, "FFE Items", built from a list holding a single
                    // default-constructed FFECatalogItemModel, so the generator takes the sheet's
                    // layout from that model type.
                    currentGenerator.GenerateWorkbook(
                        new List<WorksheetData>{
                            new WorksheetData(){
                                Name = "FFE Items",
                                Data = new List<FFECatalogItemModel>(){
                                new FFECatalogItemModel()
                                }
                            }
                        })
                    .SaveDocument(requirementsTemplateStream, DocumentFormat.Xlsx);
                }

                // SaveDocument leaves the position at the end of the stream, so it is rewound
                // here; without this the download would contain no bytes.
                requirementsTemplateStream.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception e)
            {
                _Log.Error($"[DownloadFFEItemSampleTemplate]: {e.Message}", e);
            }

            // The MIME type is the standard xlsx type, and the download name becomes
            // "FFEItemsTemplate.xlsx".
            FileStreamResult f = new FileStreamResult(requirementsTemplateStream, requirementsTemplateContentType);
            f.FileDownloadName = $"{sampleTemplateFilename}.xlsx";
            return f;
        }

        /// <summary>
        /// The uploaded files are bound through FEERequirementsUploadBinder, and the action body
        /// never reads ucFFEImport.
        /// </summary>
        [NoCache]
        [RequiresAuthentication]
        public ActionResult UploadFFERequirements([ModelBinder(typeof(FEERequirementsUploadBinder))] IEnumerable<UploadedFile> ucFFEImport)
        {
            //Just return a null here as we only need the attached files for the data importing
            return null;
        }

        #endregion

        #region History

        [NoCache]
        [RequiresAuthentication]
        public ActionResult History(string id)
        {
            // The chained assignment sets Section on the layout object and on ViewBag.Section in
            // one step.
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.Section = ViewBag.ProjectSetupParameters.Section = "History";
            Dictionary<string, HistoryCategoryEnum> historyCategories = GetHistoryCategories();
            Dictionary<string, HistoryChartDataViewTypeEnum> dataviewTypes = GetDataViewTypes();
            if (!string.IsNullOrEmpty(Request.Params["HistoryCategory"])) historyCategories[Request.Params["HistoryCategory"]].ToString();
            HistoryChartTypeEnum historyType = HistoryChartTypeEnum.Program;

            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a HistoryChartTypeEnum member.
            if (!string.IsNullOrEmpty(Request.Params["HistoryType"]))
                historyType = (HistoryChartTypeEnum)Enum.Parse(typeof(HistoryChartTypeEnum), Request.Params["HistoryType"]);

            if (!string.IsNullOrEmpty(Request.Params["HistoryChartDataView"]))
                dataviewTypes[Request.Params["HistoryChartDataView"]].ToString();

            ViewBag.Title = "This shows the history of program and actual data on any day that changes were made.";
            // Each missing parameter falls back to a default: the first category the dictionary
            // enumerates, the Program chart type, and the "Total Area" data view.
            var category = !string.IsNullOrEmpty(Request.Params["HistoryCategory"]) ? Request.Params["HistoryCategory"] : historyCategories.First().Key;
            var chartType = !string.IsNullOrEmpty(Request.Params["HistoryType"]) ? Request.Params["HistoryType"] : HistoryChartTypeEnum.Program.ToString();
            var dataViewType = !string.IsNullOrEmpty(Request.Params["HistoryChartDataView"]) ? Request.Params["HistoryChartDataView"] : "Total Area";

            // The labels are turned into enums through the dictionaries, so a label that is not a
            // key throws KeyNotFoundException. For example, HistoryCategory="By Department" with
            // no other parameters gives Area, Departments and Program.
            var data = GetProgramServiceInstance(id).GetProgramHistory(dataviewTypes[dataViewType], historyCategories[category], historyType);
            var currentProject = _projectDataAccess.GetProject(id);
            // The unit is looked up by the project's numeric Id, not by the id string from the
            // route.
            ViewData["Unit"] =  GetProgramSetupUnit(currentProject.Id);

            return View("ProjectProgram/History/Index", new HistoryControlModel
            {
                HistoryChartDataViewType = dataViewType,
                HistoryCategory = category,
                HistoryType = chartType,
                Data = data
            });

        }

        /// <summary>
        /// Keys are the labels shown to the user and the same strings that arrive in the
        /// HistoryCategory parameter; a new dictionary is built on every call.
        /// </summary>
        private static Dictionary<string, HistoryCategoryEnum> GetHistoryCategories()
        {
            var categories = new Dictionary<string, HistoryCategoryEnum>
            {
                { "By Level", HistoryCategoryEnum.Levels },
                { "By Department", HistoryCategoryEnum.Departments },
                { "By Functional Area", HistoryCategoryEnum.FunctionalAreas },
                { "By Room Type", HistoryCategoryEnum.RoomTypes }
            };
            return categories;
        }

        /// <summary>Gets the data view types.</summary>
        private static Dictionary<string, HistoryChartDataViewTypeEnum> GetDataViewTypes()
        {
            // "# of Rooms" selects room counts and "Total Area" selects area; History falls back
            // to the "Total Area" key when no view is given.
            var result = new Dictionary<string, HistoryChartDataViewTypeEnum>
            {
                { "# of Rooms", HistoryChartDataViewTypeEnum.Total },
                { "Total Area", HistoryChartDataViewTypeEnum.Area }
            };
            return result;
        }
        #endregion

        /// <summary>Gets the current user.</summary>
        private RevitUser GetCurrentUser()
        {
            // A direct cast gives null when the ViewData entry is null and throws
            // InvalidCastException if the entry holds another type.
            return (RevitUser)ViewData["DalrafenUser"];
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult Introduction(string id)
        {
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            // Section is set on the layout object and on ViewBag in one chained assignment, as in
            // History.
            ViewBag.Section = ViewBag.ProjectSetupParameters.Section = "Introduction";

            var programSetupService = GetProgramServiceInstance(id);

            var noOfRooms = programSetupService.GetNoActualSpaces();
            var noOfReq = programSetupService.GetNoRequirements();
            
            var reqRooms = programSetupService.GetRoomRequirements();
            // Totals are weighted by room count. For example, two requirements with Area 20 and
            // NoRooms 3 and with Area 10 and NoRooms 1 give NoReqRooms 4 and RequirementTotalArea
            // 70. Status is InProgress when any actual room or any requirement exists, and New
            // otherwise.
            ViewBag.ProgramStats = new SpaceProgramStatsViewModel
            {
                NoActualRooms = noOfRooms,
                NoRequirements = noOfReq,
                NoReqRooms = reqRooms.Sum(x => x.NoRooms),
                NoScenarios = programSetupService.GetNoScenarios(),
                RequirementTotalArea = reqRooms.Sum(r => r.Area * r.NoRooms),
                Status = noOfRooms > 0 || noOfReq > 0 ? ProgramStatusEnum.InProgress : ProgramStatusEnum.New
            };
            //get project unit
            var currentProject = _projectDataAccess.GetProject(id);
            ViewData["Unit"] = GetProgramSetupUnit(currentProject.Id);

            var user = ViewData["DalrafenUser"] as RevitUser;
            var plugins = ViewData["ProjectPlugins"] as List<ProjectPlugin>;
            // TryParse leaves the flag false when the setting is missing or is not "true" or
            // "false" (in any case).
            Boolean.TryParse(SystemSettingsHelper.GetSystemSetting("Enable Modeling Activity Tracking"), out bool useModelingActivityTracking);


            // ShowSpacePlanning is true when any project plugin is named "space planning",
            // compared without regard to case.
            var model = new AdministratorConsole.Models.Shared.MenuNavigation.MenuNavigationModel
            {
                TopMenu = "Server",
                ActiveMenu = "SpacePlanning",
                User = user,
                LicenseType = (LicenseType)ViewData["LicenseType"],
                ShowSpacePlanning = plugins.Any(x => string.Compare(x.Name, "space planning", true) == 0),
                ShowModelingActivity = useModelingActivityTracking
            };

            // The view gets no model; the statistics and the unit reach it through ViewBag and
            // ViewData.
            return View("ProjectProgram/Introduction/Index");
        }

        #region Project Setup
        [NoCache]
        [RequiresAuthentication]
        public ActionResult Parameters(String id)
        {
            // Only the page shell is rendered here; the parameter grid itself comes from
            // ParametersPartial.
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.Section = ViewBag.ProjectSetupParameters.Section = "Parameters";
            return View("ProjectSetup/Parameters/Index");
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult ParametersPartial(int projectId, String projectExternalId, int? draggingIndex, int? targetIndex, String command)
        {
            // A reorder happens only when the command equals "DRAGROW" (case-insensitive) and both
            // indices are present, and it runs before the read below, so the returned grid already
            // shows the new order.
            if (!string.IsNullOrEmpty(command) && command.Equals("DRAGROW", System.StringComparison.OrdinalIgnoreCase) && draggingIndex.HasValue && targetIndex.HasValue)
            {
                _projectSetupService.UpdateParametersDisplayOrder(projectId, draggingIndex.Value, targetIndex.Value);
            }

            var parameters = _projectSetupService.GetParameters(projectId);
            return PartialView("Partial/_ParametersPartial", new AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ParametersViewModel {
                ProjectId = projectId,
                ProjectExternalId = projectExternalId,
                Parameters = parameters
            });
        }

      
        [NoCache]
        [RequiresAuthentication]
        public ActionResult GetAddParametersForm(String id)
        {
            #region Set view data
            // The project's external id and the category list go through ViewData, because the
            // form's model is the Parameter itself.
            ViewData["ExternalId"] = id;
            ViewData["ParameterCategories"] = _projectSetupService.GetParameterCategories();

            #endregion
            // A new, empty Parameter makes the shared form work in add mode; GetEditParametersForm
            // passes an existing one to the same partial.
            return PartialView("Partial/_ParametersFormPartial", new Parameter());
        }

        [NoCache]
        [RequiresAuthentication]
        public ActionResult GetEditParametersForm(int parameterId, String projectId)
        {
            ViewData["ExternalId"] = projectId;
            ViewData["ParameterCategories"] = _projectSetupService.GetParameterCategories();

            // The parameter is fetched by its numeric id, while projectId here is the external id
            // string that the form receives.
            var currentParameter = _projectSetupService.GetParameter(parameterId);

            return PartialView("Partial/_ParametersFormPartial", currentParameter);
        }
        #endregion
    }
}
