/*
 * Handles a project's floor levels and the first step of a spreadsheet import for space planning.
 * The level actions look up the project by its external id and call the project setup or program
 * grouping services. They store a result message in TempData and redirect back to the Levels page.
 * The import actions form a wizard. The current step is passed through TempData["CurrentStep"],
 * and the upload state is kept in the session under "ProgramUploadInfo". Step1UploadSpreadsheet
 * expects that session entry to exist already; if it is missing, the user is sent back to step
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using DevExpress.Utils;
using DevExpress.Web.Mvc;

using Level = AdministratorConsole.ProjectType.SpacePlanning.Entities.Level;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
	/// <summary>
	/// The space planning controller class.
	/// </summary>
	public partial class SpacePlanningController : Controller
	{
		#region Program Setup Actions

		/// <summary>
		/// Returns the levels grid partial. Any failure, including an empty id or an unknown
		/// project, is logged and sends the user to the project list rather than an error page.
		/// </summary>
		[NoCache]
		[RequiresAuthentication]
		public ActionResult LevelsPartial(string externalId)
		{
			try
			{
				if (string.IsNullOrEmpty(externalId)) throw new ArgumentException("Wrong parameter for [ExternalId]");

				var projectModel = _projectDataAccess.GetProject(externalId);

				if (projectModel == null) throw new ArgumentNullException("Project not available: " + externalId);

				var levelData = _projectSetupService.GetLevels(projectModel.Id);

				return PartialView("Partial/_LevelsPartial", new LevelsViewModel
				{
					ProjectId = projectModel.Id,
					ProjectExternalId = externalId,
					Levels = levelData
				});

			}
			catch (Exception exc)
			{
				_Log.Error("[LevelsPartial]: " + exc.Message, exc);
			}
			// The cast gives null when ViewData holds no "DalrafenUser" entry.
			return UserSettingHelper.RedirectToProjectList((RevitUser)ViewData["DalrafenUser"]);
		}

		/// <summary>
		/// Uses the same form partial as editing, filled with a new Level. ViewData carries the
		/// external id so the posted form can name its project.
		/// </summary>
		[NoCache]
		[RequiresAuthentication]
		public ActionResult GetAddLevelsForm(string id)
		{
			ViewData["ExternalId"] = id;
			return PartialView("Partial/_LevelsFormPartial", new Level());
		}

		[NoCache]
		[RequiresAuthentication]
		public ActionResult GetEditLevelsForm(int levelId, string projectId)
		{
			ViewData["ExternalId"] = projectId;
			var levelData = _projectSetupService.GetLevel(levelId);

			return PartialView("Partial/_LevelsFormPartial", levelData);
		}

		[HttpPost]
		[NoCache]
		[RequiresAuthentication]
		public ActionResult InsertLevel(FormCollection formCollection)
		{
			var externalId = formCollection["ExternalId"];
			try
			{
				var project = _projectDataAccess.GetProject(externalId);

				// A positive Id updates that level; zero or below inserts a new one for the
				// project. If Id is missing or not numeric, neither branch runs, no message is
				// set, and the user is just redirected.
				if (Int32.TryParse(formCollection["Id"], out var levelId))
				{
					if (levelId > 0)
					{
						var level = _projectSetupService.GetLevel(levelId);
						level.Name = formCollection["Name"];
						// Convert returns 0 for a null field but throws on non-numeric text. The
						// catch below handles that throw.
						level.NetSquareFeet = Convert.ToDecimal(formCollection["NetSquareFeet"]);
						level.RevitLevel = formCollection["RevitLevel"];
						level.Ordinal = Convert.ToInt32(formCollection["Ordinal"]);
						level.TotalArea = Convert.ToDecimal(formCollection["TotalArea"]);

						_projectSetupService.UpdateLevel(level);
						TempData["AlertMessage"] = "Level successfully updated";
					}
					else
					{
						_projectSetupService.InsertLevel(new Level
						{
							Name = formCollection["Name"],
							NetSquareFeet = Convert.ToDecimal(formCollection["NetSquareFeet"]),
							RevitLevel = formCollection["RevitLevel"],
							Ordinal = Convert.ToInt32(formCollection["Ordinal"]),
							TotalArea = Convert.ToDecimal(formCollection["TotalArea"]),
							ProjectId = project.Id
						});
						TempData["AlertMessage"] = "Level successfully added";
					}
				}
			}
			catch (Exception exc)
			{
				_Log.Error(exc.Message);
				// This same message is shown when an update fails, not only an insert.
				TempData["AlertMessage"] = "An error occurred adding the Level";
			}

			return RedirectToAction("Levels", new { id = externalId });
		}

		[HttpPost]
		[NoCache]
		[RequiresAuthentication]
		[ValidateInput(false)]
		public ActionResult DeleteLevel([ModelBinder(typeof(DevExpressEditorsBinder))] int Id = -1)
		{
			var externalId = Request.Params["ExternalId"];
			try
			{
				if (string.IsNullOrEmpty(externalId)) throw new ArgumentException("Wrong parameter for [ExternalId]");
				if (Id <= 0) throw new ArgumentException("Wrong parameter for [LevelId]");

				var programGroupingService = GetProgramGroupingServiceInstance(externalId);
				// Deletion goes through the project's program grouping service and passes a list
				// holding only this one id.
				programGroupingService.DeleteLevelGrouping(new List<int> { Id });

				TempData["AlertMessage"] = "Level successfully deleted";
			}
			catch (Exception exc)
			{
				_Log.Error("DeleteLevel: " + exc.Message, exc);
				TempData["AlertMessage"] = "An error occurred deleting the Level";
			}

			return RedirectToAction("Levels", new { id = externalId });
		}

		#endregion

		#region Import Export actions

		/// <summary>
		/// TempData lasts only until the next request. So a step set by a POST action applies to
		/// the GET that follows its redirect, and otherwise "step1" is used.
		/// </summary>
		[NoCache]
		[RequiresAuthentication]
		public ActionResult ImportExport(string id)
		{
			ViewBag.ProjectSetupParameters = InitializeLayout(id);
			ViewBag.ProjectSetupParameters.Section = "ImportExport";
			ViewBag.UploadControlHelper = FileUploadHelper.ValidationSettings;
			ViewBag.CurrentStep = (TempData["CurrentStep"] ?? "step1");

			// Without a session entry, a fresh upload model is created, named after the user or
			// "Import" when there is no user.
			var model = (ProgramUploadInfo)System.Web.HttpContext.Current.Session["ProgramUploadInfo"] ?? new ProgramUploadInfo { User = ((RevitUser)ViewData["DalrafenUser"])?.Name ?? "Import" };

			return View("ProjectSetup/ImportExport/Index", model);
		}

		[HttpPost]
		[NoCache]
		[RequiresAuthentication]
		public ActionResult Step1UploadSpreadsheet()
		{
			var externalId = Request.Params["ExternalId"];

			var uploadInfo = (ProgramUploadInfo)System.Web.HttpContext.Current.Session["ProgramUploadInfo"];

			if (uploadInfo == null)
			{
				TempData["CurrentStep"] = "step1";
			}
			else
			{
				// Structured data is chosen only when TypeOfData is exactly "0".
				uploadInfo.IsStructured = !string.IsNullOrEmpty(Request.Params["TypeOfData"]) && Request.Params["TypeOfData"].Equals("0");

				var spreadsheetHelper = new SpreadsheetHelper(uploadInfo.Spreadsheet.FilePath);
				// "N/A" always comes first, followed by worksheet names and then defined ranges.
				uploadInfo.AvailableDataRange = new List<string> { "N/A" };
				uploadInfo.AvailableDataRange.AddRange(spreadsheetHelper.GetWorksheets());
				uploadInfo.AvailableDataRange.AddRange(spreadsheetHelper.GetRanges());
				TempData["CurrentStep"] = "step2";
			}

			return RedirectToAction("ImportExport", new { id = externalId });
		}

		/// <summary>
		/// Matching ignores case and looks for the text anywhere in the string, so "Named Range:
		/// Totals" gives DefinedName. Any other text, including "N/A", falls back to Sheet. A null
		/// source throws.
		/// </summary>
		private SpreadsheetDataRangeSourceType GetDataRangeSourceType(string source)
		{
			if (source.ToLower().Contains("sheet:")) return SpreadsheetDataRangeSourceType.Sheet;
			if (source.ToLower().Contains("named range:")) return SpreadsheetDataRangeSourceType.DefinedName;
			return SpreadsheetDataRangeSourceType.Sheet;
		}
		#endregion
	}
}
