/*
 * Handles the space planning screens for project setup, reports and room type FFE requirements:
 * batch grid edits of functional areas, a departments partial, a report picker with four report
 * partials, and the FFE requirement pages and grid. The constructor builds every service from
 * concrete repositories and the shared connection strings, and the actions below use those fields.
 * Most actions identify the project by an external id taken from the route or from Request.Params.
 * The FFE requirement update and delete actions end by calling FFERequirementsGridPartial, which
 * returns the refreshed grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.Controllers;
using DevExpress.Web.Mvc;
using log4net;
using System.ComponentModel.Composition;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems;
using AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements;

using AdministratorConsole.ProjectType.SpacePlanning.Helpers;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    #region Space Planning Controller

    public partial class SpacePlanningController : Controller
    {
        #region Constructors

        /// <summary>
        /// Every service field is built here with new repository instances, so each controller
        /// instance gets its own set of services and repositories.
        /// </summary>
        public SpacePlanningController()
        {
            _projectSetupService = new ProjectSetupService(new ParametersRepository(), new LevelRepository(), new FunctionalAreaRepository(), new DepartmentRepository(), new RoomTypeRepository(), new ProjectSettingRepository(), new FFECatalogItemRepository());
            // The project repository and the project service take both the main database
            // connection string and the project connection string. The other repositories shown
            // take only the main one.
            _projectDataAccess = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _projectSettingsDataAccess = new ProjectSettingsDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _spacePlanningService = new SetupService();
            _departmentCodeService = new DepartmentCodeService(new DataAccess.Repository.DepartmentCodeRepository(DatabaseConnectionStrings.DatabaseConnectionString));
            _roomTypeCodeService = new RoomTypeCodeService(new RoomTypeRepository(),new RoomTypeCodeRepository(DatabaseConnectionStrings.DatabaseConnectionString), new RoomTypeFFERequirementRepository(DatabaseConnectionStrings.DatabaseConnectionString));
            _ffeCatalogService = new FFECatalogService(new FFECatalogRepository(), new FFECatalogItemRepository());

        }
        #endregion Constructors

        #region Setup

        #region Setup Functional Areas

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this post, so grid values
        /// that contain markup-like text are not rejected before binding.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult BatchEditingFunctionalAreas([ModelBinder(typeof(DevExpressEditorsBinder))] MVCxGridViewBatchUpdateValues<GroupingViewModel, int> updateValues)
        {
            // ExternalId and ProjectId come from the raw request rather than the bound grid
            // values. If ProjectId is missing or not an integer, TryParse leaves projectId at 0,
            // and new functional areas are saved with ProjectId 0.
            var externalId = Request.Params["ExternalId"];
            var projectId = 0;
            int.TryParse(Request.Params["ProjectId"], out projectId);

            // Inserts run first, then updates, then deletes. The return inside the lambda skips
            // only the current row, so invalid rows are passed over and the rest are still
            // processed.
            updateValues.Insert.ForEach(g =>
            {
                if (!updateValues.IsValid(g))
                    return;

                // The try sits inside each row, so a failure on one row is logged and shown as
                // that row's error text without stopping the others.
                try
                {
                    var functionalArea = new FunctionalArea
                    {

                        Name = g.GroupingName,
                        ProjectId = projectId,
                        IsActive = true
                    };
                    _projectSetupService.InsertFunctionalArea(functionalArea);

                }
                catch (Exception ex)
                {
                    _Log.Error(ex.Message);
                    updateValues.SetErrorText(g, $"Error trying to create the Grouping Functional Area Details");
                }
            });

            updateValues.Update.ForEach(g =>
            {
                if (!updateValues.IsValid(g))
                    return;

                try
                {
                    // The stored functional area is loaded and only its Name is changed, so
                    // ProjectId, IsActive and any other fields keep their saved values.
                    var fa = _projectSetupService.GetFunctionalArea(g.Id);
                    fa.Name = g.GroupingName;

                    _projectSetupService.UpdateFunctionalArea(fa);

                }
                catch (Exception ex)
                {
                    _Log.Error(ex.Message);
                    updateValues.SetErrorText(g, $"Error trying to update the Grouping Functional Area details");
                }
            });

            // All deleted keys go to the grouping service in one call, resolved from the external
            // id. A failure here is only logged and sets no error text on the grid.
            if (updateValues.DeleteKeys.Any())
            {
                try
                {
                    var programGroupingService = GetProgramGroupingServiceInstance(externalId);
                    programGroupingService.DeleteFunctionalAreaGrouping(updateValues.DeleteKeys);
                }
                catch (Exception ex)
                {
                    _Log.Error(ex.Message);
                }
            }

            // The redirect happens whether or not any row failed, so the page reloads from stored
            // data after every batch.
            return RedirectToAction("FunctionalArea", new { id = externalId });
        }


        #endregion

        #region Setup Departments

        /// <summary>
        /// Builds the departments partial from the project's departments plus the full list of
        /// department codes, which the view can use for code choices.
        /// </summary>
        public ActionResult DepartmentsPartial(int projectId,string projectExternalId)
        {
            var view = VIEW_NAME;
            var departments = _projectSetupService.GetDepartments(projectId);
            var departmentCodes = _departmentCodeService.GetDepartmentCodes();
            
            var departmentView = new DepartmentViewModel { 
                DepartmentCodes = departmentCodes,
                Departments = departments
            };

            return PartialView(view, departmentView);
        }

        #endregion

     
        #endregion Setup
        #region Project Program

        [NoCache, RequiresAuthentication]
        public ActionResult Reports(string id)
        {
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.Section = "Reports";

            // The dictionary maps each report query key to a report name. Its keys act as the
            // allowed values for the report parameter.
            var Reports = new Dictionary<string, string> {
                {"actual_program", "ActualVsProgram"},
                {"actual_details", "ActualSpaceDetails"},
                {"ffeactual_program", "FFEActualVsProgram"},
                {"revitmodels_actuals", "RevitModelsActuals" }
            };

            // SelectedReport is set only for a known key. For example, ?report=actual_details sets
            // it to "actual_details", while an unknown or empty value leaves it unset.
            if (!String.IsNullOrEmpty(Request.Params["report"])
                && Reports.ContainsKey(Request.Params["report"]))
            {
                ViewBag.SelectedReport = Request.Params["report"];
            }

            var programService = ProjectProgramServiceHelper.GetProgramServiceInstance(id);

            ViewBag.Title = "Choose a Report";

            // The null-conditional means that when there is no active scenario, ActiveScenario is
            // null instead of throwing.
            ViewBag.ActiveScenario = programService.GetActiveScenario()?.Name;

            return View("ProjectProgram/Reports/Index");
        }

        /// <summary>
        /// The four report actions share one pattern: store the external id in ViewData for the
        /// partial, ask the program service for that project for the report data, and render the
        /// matching partial.
        /// </summary>
        [NoCache, RequiresAuthentication]
        public ActionResult ActualVsProgramReport(string ExternalId)
        {
            ViewData["ExternalId"] = ExternalId;

            var model = ProjectProgramServiceHelper.GetProgramServiceInstance(ExternalId).GetActualVsProgramData();

            return PartialView("ProjectProgram/Reports/Partial/_ActualvsProgramPartial", model);
        }

        [NoCache, RequiresAuthentication]
        public ActionResult ActualSpaceDetailsReport(string ExternalId)
        {
            ViewData["ExternalId"] = ExternalId;

            var model = ProjectProgramServiceHelper.GetProgramServiceInstance(ExternalId).GetActualSpaceDetails();

            return PartialView("ProjectProgram/Reports/Partial/_ActualSpaceDetailsPartial", model);
        }


        [NoCache, RequiresAuthentication]
        public ActionResult FFEActualVsProgramReport(string ExternalId)
        {
            ViewData["ExternalId"] = ExternalId;

            var model = ProjectProgramServiceHelper.GetProgramServiceInstance(ExternalId).FFEActualVsProgram();

            return PartialView("ProjectProgram/Reports/Partial/_FFEActualvsProgramPartial", model);
        }

        [NoCache, RequiresAuthentication]
        public ActionResult RevitModelsActuals(string ExternalId)
        {
            ViewData["ExternalId"] = ExternalId;

            var model = ProjectProgramServiceHelper.GetProgramServiceInstance(ExternalId).RevitModelsActuals();

            return PartialView("ProjectProgram/Reports/Partial/_RevitModelsActualsPartial", model);
        }


        /// <summary>
        /// An exception anywhere in the lookup is logged and falls through to the redirect to Setup
        /// after the catch, so the user never sees an error page from this action.
        /// </summary>
        [NoCache, RequiresAuthentication]
		public ActionResult ManageFFERequirements(string projectId, int id)
		{
			try
			{
                var project = _projectDataAccess.GetProject(projectId);
                
                // When the project is not found, the user goes back to their project list instead
                // of Setup, because there is no project to set up.
                if (project is null) 
                {
                    _Log.Info("[ManageFFERequirements]: Project not found"); 
                    return UserSettingHelper.RedirectToProjectList( (RevitUser) ViewData["DalrafenUser"]);
                }

                var projectSetting = GetProjectSettings(projectId);
                var ffeCatalog = projectSetting?.FFECatalog;

                // Without a configured FFE catalog there is nothing to choose requirements from,
                // so the user is sent to Setup with the alert HasFFECatalogSetup placed in
                // TempData.
                if (!HasFFECatalogSetup(projectId, ffeCatalog))
                {
                    return RedirectToAction("Setup", new { id = projectId });
                }

                ViewBag.ProjectSetupParameters = InitializeLayout(projectId);
				ViewBag.Section = "RoomTypes";

				var roomType = _projectSetupService.GetRoomType(id);
				// If the catalog id no longer resolves, ffeCatalogObject is null and the model's
				// FFECatalog name is null instead of throwing.
				var ffeCatalogObject = _ffeCatalogService.Get(ffeCatalog);

				var model = new RoomTypeMasterModel
				{
					RoomTypeId = roomType.Id,
					RoomTypeName = roomType.Name,
					RoomTypeExternalId = roomType.ExternalId,
					FFECatalog = ffeCatalogObject?.Name
				};

				return View("ProjectSetup/RoomTypes/ManageFFERequirements", model);
			}
			catch (Exception ex)
			{
				_Log.Error($"[ManageFFERequirements]: {ex.Message}", ex);
			}
			return RedirectToAction("Setup", new { id = projectId });
		}

		/// <summary>
		/// Returns false for a null or empty catalog id. In that case it also logs the reason and
		/// puts it in TempData["AlertMessage"], which survives the redirect that follows.
		/// </summary>
		private bool HasFFECatalogSetup(string projectId, string ffeCatalog)
		{
			if (string.IsNullOrEmpty(ffeCatalog))
			{
				var message = "Project does not have an FFE Catalog configured";
				_Log.Info($"ManageFFERequirements({projectId}): {message}");
				TempData["AlertMessage"] = message;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Resolves room type, then project, then project settings, then catalog, so the grid gets
		/// both the room type's requirements and the catalog items it can use. Because of ?.,
		/// FFEItems is null when there are no settings or the catalog is not found.
		/// </summary>
		[NoCache, RequiresAuthentication]
		public ActionResult FFERequirementsGridPartial(string roomTypeId)
		{
			var requirements = _projectSetupService.GetFFERequirements(roomTypeId);

			var roomType = _projectSetupService.GetRoomType(roomTypeId);
			var projectId = roomType.ProjectId;
			var project = _projectService.GetProjectById(projectId);

			var projectSetting = GetProjectSettings(project.ExternalId);
			var ffeCatalog = projectSetting?.FFECatalog;
			var items = _ffeCatalogService.GetCatalogById(ffeCatalog)?.CatalogItems;

			return 
                PartialView(
                    "ProjectSetup/RoomTypes/Partial/_FFERequirementsGridPartial", 
				        new FFERequirementsGridViewModel
				        {
					        RoomTypeId = roomTypeId,
					        FFERequirements = requirements,
					        FFEItems = items
				        });
		}

		/// <summary>
		/// All three grid callback actions below end here and redirect to the RoomTypes page for
		/// the project external id taken from the request.
		/// </summary>
		private ActionResult RoomTypeFFERequirementsDefaultAction(string projectId)
		{

			return RedirectToAction("RoomTypes", new { id = projectId });

		}

		/// <summary>
		/// Only reads ExternalId and redirects, and the two actions that follow do the same. No
		/// requirement is changed by them.
		/// </summary>
		public ActionResult RoomTypeFFERequirementsUpdatePartial()
		{

			var externalId = Request.Params["ExternalId"];

			return RoomTypeFFERequirementsDefaultAction(externalId);

		}

		public ActionResult RoomTypeFFERequirementsDeletePartial()
		{

			var externalId = Request.Params["ExternalId"];

			return RoomTypeFFERequirementsDefaultAction(externalId);

		}

		public ActionResult RoomTypeFFERequirementsAddNewPartial()
		{

			var externalId = Request.Params["ExternalId"];

			return RoomTypeFFERequirementsDefaultAction(externalId);

		}

		[HttpPost, ValidateInput(false)]
		public ActionResult FFERequirementsUpdatePartial(string roomTypeId, [ModelBinder(typeof(DevExpressEditorsBinder))] RoomTypeFFERequirementViewModel ffeRequirement)
		{
			// On a valid model the stored requirement is loaded and only FFECode, Quantity and
			// IsModeled are overwritten. On an invalid model EditError is set instead. Both paths
			// re-render the grid.
			if (ModelState.IsValid)
			{
				ExecuteProcess(() =>
				{
					var requirement = _roomTypeCodeService.GetFFERequirement(ffeRequirement.Id);
					requirement.FFECode = ffeRequirement.FFECode;
					requirement.Quantity = ffeRequirement.Quantity;
					requirement.IsModeled = ffeRequirement.IsModeled;

					_roomTypeCodeService.UpdateFFERequirement(requirement);
				});
			}
			else
				ViewData["EditError"] = "Please review the errors";

			return FFERequirementsGridPartial(roomTypeId);
		}

		/// <summary>
		/// id defaults to -1 when no key is bound, and only positive ids are deleted. For example,
		/// a post without an id skips the delete and just returns the current grid.
		/// </summary>
		[HttpPost, ValidateInput(false)]
		public ActionResult FFERequirementsDeletePartial(string roomTypeId, [ModelBinder(typeof(DevExpressEditorsBinder))] int id = -1)
		{
			if (id > 0)
			{
				ExecuteProcess(() =>
				{
					_roomTypeCodeService.DeleteFFERequirement(id);
				});
			}

			return FFERequirementsGridPartial(roomTypeId);
		}

		#endregion Project Program

	}

    #endregion Space Planning Controller
}
