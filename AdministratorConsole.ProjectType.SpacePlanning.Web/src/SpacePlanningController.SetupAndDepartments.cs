/*
 * Serves a space-planning project's setup page and its department grid. Program settings are read
 * as named rows under one setup key, and on post each row is written back one at a time.
 * Terminology comes from a system-settings category. The department create, update, move and
 * delete actions find the project from the last path segment of the referring URL. Each then calls
 * GetDepartmentsPartial, so the response redraws the grid as it stands after the change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DevExpress.Web.Mvc;
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ServerSetup;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Setup;
using log4net;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        /// <summary>
        /// Returns an empty model when the category is missing. Otherwise each setting is keyed by
        /// its name with spaces removed, so "Room Type" becomes "RoomType".
        /// </summary>
        public TerminologySettingViewModel GetTerminologySettings()
        {
            TerminologySettingViewModel terminologySetting = new TerminologySettingViewModel();
            var category = SystemSettingsHelper.GetCategory(DatabaseConnectionStrings.DatabaseConnectionString,TERMINOLOGY_CATEGORY);
            
            if (category != null)
            {
                terminologySetting.Category = category.Description;
                SystemSettingsHelper.GetAll(DatabaseConnectionStrings.DatabaseConnectionString, TERMINOLOGY_CATEGORY).ForEach(s =>
                {
                    terminologySetting.Settings.Add(s.Name.Replace(" ",""), s);
                });
            }

            return terminologySetting;
        }

        /// <summary>
        /// First throws InvalidOperationException when Units, FFECatalog, OnlyCoordinatorsAllowed
        /// or RoomTypeAreaEnforcement is absent. IsRoomRequirementOneToOne is optional, and a
        /// missing or unparseable value leaves parsedFlag false.
        /// </summary>
        private ProgramSetupViewModel GetProjectSettings(string projectId)
        {
            var project = _projectDataAccess.GetProject(projectId);

            var settings =
                new ProjectSettingService(new ProjectSettingRepository()).Get(
                    project.Id, PROJECT_SETUP_SETTING);
            var units = settings.First(x => x.Name == "Units");
            var ffeCatalog = settings.First(x => x.Name == "FFECatalog");
            var coordinatorFlag = settings.First(x => x.Name == "OnlyCoordinatorsAllowed");
            var roomTypeAreaEnforcement = settings.First(x => x.Name=="RoomTypeAreaEnforcement");
            var isRoomRequirementOneToOne = settings.FirstOrDefault(x => x.Name == "IsRoomRequirementOneToOne");
            var parsedFlag = false;
            Boolean.TryParse(isRoomRequirementOneToOne?.Value, out parsedFlag);
            
            // Only active catalogs are listed, with a "(None)" entry put first whose ExternalId
            // keeps its default value.
            var catalogList = _ffeCatalogService.GetAll().Where(x => x.IsActive == true)
                .Select(x => new FFECatalogViewModel {ExternalId = x.ExternalId, Name = x.Name}).Prepend(new FFECatalogViewModel(){Name = "(None)"});
            
            // Boolean.Parse accepts "True" or "False" in any case and throws on null or other
            // text, so both flags must already be stored in that form.
            return new ProgramSetupViewModel
            {
                Units = units?.Value,
                FFECatalog = ffeCatalog?.Value,
                OnlyCoordinatorsAllowed = Boolean.Parse(coordinatorFlag?.Value),
                RoomTypeAreaEnforcement = Boolean.Parse(roomTypeAreaEnforcement?.Value),
                Catalog = catalogList,
                IsRoomRequirementOneToOne = parsedFlag
            };
        }

        [NoCache]
        [RequiresAuthenticationAttribute]
        public ActionResult Setup(string id)
        {
            // Layout parameters and the section name go into ViewBag for the shared project-setup
            // layout before the settings view renders.
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.Section = "Setup";
            return View("ProjectSetup/Setup/Index", GetProjectSettings(id));
        }

        [HttpPost]
        [RequiresAuthenticationAttribute]
        public ActionResult Setup([ModelBinder(typeof(DevExpressEditorsBinder))]
            PostProgramSetupViewModel programSetup)
        {
            // Each setting below is fetched by name, changed and updated on its own. A failure
            // partway leaves the earlier rows saved.
            string projectSetupKey = PROJECT_SETUP_SETTING;

            try
            {
                var project = _projectDataAccess.GetProject(programSetup.ExternalId);
                var projSetSvc =
                    new ProjectSettingService(new ProjectSettingRepository());

                var unit = projSetSvc.Get("Units", project.Id, projectSetupKey);
                unit.Value = programSetup.Units;
                projSetSvc.Update(unit);

                var ffeCatalog = projSetSvc.Get("FFECatalog", project.Id, projectSetupKey);
                ffeCatalog.Value = programSetup.FFECatalog;
                projSetSvc.Update(ffeCatalog);
                
                var coordinatorFlag = projSetSvc.Get("OnlyCoordinatorsAllowed", project.Id, projectSetupKey);
                coordinatorFlag.Value = programSetup.OnlyCoordinatorsAllowed.ToString();
                projSetSvc.Update(coordinatorFlag);
                
                var roomTypeAreaFlag = projSetSvc.Get("RoomTypeAreaEnforcement", project.Id, projectSetupKey);
                roomTypeAreaFlag.Value = programSetup.RoomTypeAreaEnforcement.ToString();
                projSetSvc.Update(roomTypeAreaFlag);
                
                var isRoomRequirementOneToOne = projSetSvc.Get("IsRoomRequirementOneToOne", project.Id, projectSetupKey);
                isRoomRequirementOneToOne.Value = programSetup.IsRoomRequirementOneToOne.ToString();
                projSetSvc.Update(isRoomRequirementOneToOne);
                
                // This runs after every save, whatever value IsRoomRequirementOneToOne was given.
                GetProgramServiceInstance(programSetup.ExternalId).UpdateNumberOfRoomsToOne();

                TempData["AlertMessage"] = "Program Settings successfully updated";
            }
            catch (Exception e)
            {
                // Any failure in the steps above is logged and reported through TempData instead
                // of being rethrown. The redirect below still runs, so the alert shows on the
                // reloaded GET page.
                _Log.Error("[Setup]: " + e.Message, e);
                TempData["AlertMessage"] = "An error occurred updating the Program Settings";
            }

            // Redirecting to the GET action after the post means a browser refresh reloads the
            // page instead of resubmitting the form.
            return RedirectToAction("Setup", new { id = programSetup.ExternalId });
        }

        public ActionResult Index()
        {
            return RedirectToAction("Terminology");
        }

        public ActionResult GetDepartmentsPartial()
        {
            // The grid callbacks carry no project id themselves, so it comes from the referring
            // page. For example, ".../Setup/ABC123" gives "ABC123". A request with no referrer
            // makes GetExternalProjectIdFromUri throw, and this method does not catch it.
            var uri = Request.UrlReferrer;
            var externalId = GetExternalProjectIdFromUri(uri);
            var departments = _projectSetupService.GetDepartmentsByExternalId(externalId);
            var departmentCodes = _departmentCodeService.GetDepartmentCodes();

            var model = new DepartmentViewModel
            {
                DepartmentCodes = departmentCodes,
                Departments = departments
            };
            
            return PartialView(VIEW_NAME, model);
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult CreateDepartmentPartial(Department departmentModel)
        {
            // An invalid model skips the save but still returns the grid, with the error text set
            // for the editor.
            if (!ModelState.IsValid) ViewBag.EditorError = "Please correct all errors.";
            else
            {
                try
                {
                    // GetProjectIdFromUri returns 0 when no project matches, and the department is
                    // then inserted with ProjectId 0.
                    var projectId = GetProjectIdFromUri(Request.UrlReferrer);

                    departmentModel.ProjectId = projectId;
                    departmentModel = RemoveDoulbeQuote(departmentModel);
                    _projectSetupService.InsertDepartment(departmentModel);
                }
                catch (Exception e)
                {
                    _Log.Error(e.Message);
                    ViewBag.EditorError = "Error trying to create the Grouping Department Details";
                }
            }
            return GetDepartmentsPartial();
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult UpdateDepartmentPartial(Department departmentModel)
        {
            if (!ModelState.IsValid) ViewBag.EditorError = "Please correct all errors.";
            else
            {
                try
                {
                    // Unlike create, update keeps the ProjectId that came with the posted model.
                    departmentModel = RemoveDoulbeQuote(departmentModel);
                    _projectSetupService.UpdateDepartment(departmentModel);
                }
                catch (Exception e)
                {
                    _Log.Error(e.Message);
                    ViewBag.EditorError = "Error trying to create the Grouping Department Details";
                }
            }
            return GetDepartmentsPartial();
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult MoveDepartmentPartial(Department departmentModel)
        {
            // Move neither checks ModelState nor strips quotes; only Id and ParentId are used.
            var message = $"MoveDepartmentPartial(Department) with Id:{departmentModel.Id} and ParentId:{departmentModel.ParentId}.";
            _Log.Info(message);
            try
            {
                _projectSetupService.ReparentDepartment(departmentModel);
            }
            catch (Exception e)
            {
                _Log.Error(message + ". Error message: " + e.Message,e);
                ViewBag.EditorError = "Error trying to move a department";
            }
            return GetDepartmentsPartial();
        }

        [HttpPost, ValidateInput(false)]
        public ActionResult DeleteDepartmentPartial(Department departmentModel)
        {
            try
            {
                var externalId = GetExternalProjectIdFromUri(Request.UrlReferrer);
                // Deletion goes through the grouping service, which is looked up by external id
                // and given a one-element list of department ids.
                GetProgramGroupingServiceInstance(externalId).DeleteDepartmentGrouping(new List<int>() { departmentModel.Id });
            }
            catch (Exception e)
            {
                _Log.Error(e.Message);
                ViewBag.EditorError = "Error trying to delete the Grouping Department Details";
            }

            return GetDepartmentsPartial();
        }

        private string GetExternalProjectIdFromUri(Uri uri)
        {
            // Segments keeps a trailing slash and leaves out the query string. So
            // "/Setup/ABC/?x=1" gives "ABC/".
            return uri.Segments.Last();
        }

        private int GetProjectIdFromUri(Uri uri)
        {
            var externalId = GetExternalProjectIdFromUri(uri);
            var project = _projectDataAccess.GetProject(externalId);
            if (project != null)
            {
                // The numeric database id is returned, not the external id taken from the URL.
                return project.Id;
            }

            return 0;
        }

        /// <summary>
        /// Each text field is assumed to arrive wrapped in one character on each side, so "\"Lab\""
        /// becomes "Lab". Name and Color must be non-null with at least two characters. Otherwise
        /// Substring throws NullReferenceException or ArgumentOutOfRangeException, which the
        /// callers catch as a save error. The same object is changed in place and returned.
        /// </summary>
        private Department RemoveDoulbeQuote(Department department)
        {
            department.Name = department.Name.Substring(1, department.Name.Length - 2);
            department.Color = department.Color.Substring(1, department.Color.Length - 2);
            // A null DepartmentCode stays null, but a one-character code makes Substring throw.
            department.DepartmentCode = department.DepartmentCode?.Substring(1, department.DepartmentCode.Length - 2);
            // A null, empty or whitespace-only number such as "  " becomes an empty string instead
            // of being trimmed.
            department.DepartmentNumber = string.IsNullOrWhiteSpace(department.DepartmentNumber) ? string.Empty : department.DepartmentNumber?.Substring(1, department.DepartmentNumber.Length - 2);
            department.FullDepartmentNumber = string.IsNullOrWhiteSpace(department.FullDepartmentNumber) ? string.Empty : department.FullDepartmentNumber.Substring(1, department.FullDepartmentNumber.Length - 2);
            return department;
        }

    }
}
