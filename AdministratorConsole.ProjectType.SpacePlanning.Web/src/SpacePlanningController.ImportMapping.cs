/*
 * Handles the second and third steps of a spreadsheet import wizard for a project program, each as
 * a POST action that saves its outcome in the session and redirects back to the ImportExport
 * action. The step-two action reads which catalog tables the user ticked and the sheet range
 * chosen for each. It records a ProgramDataRange per ticked table in a ProgramUploadInfo kept in
 * the session, and gathers the column headers found there. The step-three action reads that same
 * session object, attaches requirements when a Program range exists, and runs input validation.
 * TempData["CurrentStep"] carries the next step to show, so each action only decides which step
 * follows.
 */
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram;
using DevExpress.Web.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using Project = AdministratorConsole.Core.Models.DB.Project;
using AdministratorConsole.ProjectType.SpacePlanning.Service;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        #region Step 2 - Mapping tables

        /// <summary>
        /// Runs on the step-two form post. The ticked catalogs and their ranges arrive as request
        /// parameters, and the result is saved to the session ProgramUploadInfo rather than
        /// returned.
        /// </summary>
        [HttpPost]
        [NoCache, RequiresAuthentication]
        public ActionResult Step2MappingTables()
        {
            // ExternalId identifies the project and is echoed into the redirect. step2back and
            // step2next are submit-button names, so only the clicked one is non-null.
            string externalId = Request.Params["ExternalId"];
            string step2back = Request.Params["step2back"];
            string step2next = Request.Params["step2next"];

            // Back is checked first, so if both button values were posted, Back wins and nothing
            // in the session changes.
            if (step2back != null)
            {
                TempData["CurrentStep"] = "step1";
            }
            else if (step2next != null)
            {
                // The session must already hold a ProgramUploadInfo with a spreadsheet file path.
                // It is cast directly, so a missing entry fails with an exception instead of a
                // redirect.
                ProgramUploadInfo programUploadInfo = (ProgramUploadInfo)HttpContext.Session["ProgramUploadInfo"];
                // A fresh configuration is built on every Next, so a table that was ticked on an
                // earlier submit but not on this one loses its range.
                programUploadInfo.DataRangeConfiguration = new DataRangeConfiguration();
                SpreadsheetHelper spreadsheetHelper = new SpreadsheetHelper(programUploadInfo.Spreadsheet.FilePath);

                // Collects header display texts from every configured range. It decides whether
                // step three is reachable and becomes the header list offered for mapping.
                List<string> mappedHeaders = new List<string>();

                Dictionary<string, string> controls = new Dictionary<string, string>
                {
                    { "cbProgram", "Program" },
                    { "cbRoomType", "RoomType" },
                    { "cbScenarios", "RoomType" },
                    { "cbLevels", "Level" },
                    { "cbFunctionalArea", "FunctionalArea" },
                    { "cbDepartment", "Department" }
                };

                List<string> catalogTables = new List<string>
                {
                    "Program",
                    "RoomType",
                    "Scenario",
                    "Level",
                    "FunctionalArea",
                    "Department"
                };

                // A table is included only when its checkbox parameter equals "C" in any case. Its
                // range then comes from a second parameter named after the table.
                if (!string.IsNullOrEmpty(Request.Params["cbProgram"]) && Request.Params["cbProgram"].Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    string selectedRange = Request.Params["Program"];
                    // An empty value or the literal "N/A" means no range was picked. That case is
                    // only logged, and the table's range is left unset.
                    if (IsDatasheetRangeSelected(selectedRange))
                    {
                        // The range value must contain a colon. The text between the first and any
                        // second colon, trimmed, becomes the data source name, so "X: Rooms" gives
                        // "Rooms". A value with no colon throws here.
                        string dalrafenDataSource = selectedRange.Split(':')[1].Trim();
                        // The source type is worked out from the whole selected value, not just
                        // the trimmed name, and is passed with the name to GetHeaders.
                        SpreadsheetDataRangeSourceType dataSourceType = GetDataRangeSourceType(selectedRange);

                        // Program and RoomType are the only branches that look up the project,
                        // because only their ranges carry custom parameters.
                        Project project = _projectDataAccess.GetProject(externalId);
                        // Keeps only the project's parameters whose Element equals the Program
                        // category name, copying each one into a ProgramCustomParameter on the
                        // range.
                        var parameters = _projectSetupService.GetParameters(project.Id).Where(x => x.Element == CustomParameterCategoryEnum.Program.ToString());
                        programUploadInfo.DataRangeConfiguration.Program = new ProgramDataRange
                        {
                            DalrafenDataSource = dalrafenDataSource,
                            Source = ProgramDataType.Program,
                            Type = dataSourceType,
                            AvailableHeaders = spreadsheetHelper.GetHeaders(dalrafenDataSource, dataSourceType).ToList(),
                            CustomParameters = parameters.Select(x => new ProgramCustomParameter()
                            {
                                ParameterId = x.Id,
                                Name = x.Name,
                                Value = x.Value,
                                DataType = x.DataType,
                                Description = x.Description,
                                Range = x.Range,
                                IsCalculatedParameter = x.IsCalculatedParameter
                            }).ToList()
                        };
                        // Headers from all ranges are appended in table order, so duplicates
                        // across tables remain until the final Distinct.
                        mappedHeaders.AddRange(programUploadInfo.DataRangeConfiguration.Program.AvailableHeaders.Select(x => x.DisplayText));
                    }
                    else
                    {
                        _Log.Debug("[Step2MappingTables]: Program was marked for selection but no range was provided.");
                    }

                }

                // Same steps as Program, but custom parameters are filtered by the RoomType
                // category and the range is stored in RoomTypes.
                if (!string.IsNullOrEmpty(Request.Params["cbRoomType"]) && Request.Params["cbRoomType"].Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    string selectedRange = Request.Params["RoomType"];
                    if (IsDatasheetRangeSelected(selectedRange))
                    {
                        string dalrafenDataSource = selectedRange.Split(':')[1].Trim();
                        SpreadsheetDataRangeSourceType dataSourceType = GetDataRangeSourceType(selectedRange);

                        Project project = _projectDataAccess.GetProject(externalId);

                        var parameters = _projectSetupService.GetParameters(project.Id).Where(x => x.Element == CustomParameterCategoryEnum.RoomType.ToString());

                        programUploadInfo.DataRangeConfiguration.RoomTypes = new ProgramDataRange
                        {
                            DalrafenDataSource = dalrafenDataSource,
                            Source = ProgramDataType.RoomType,
                            Type = dataSourceType,
                            AvailableHeaders = spreadsheetHelper.GetHeaders(dalrafenDataSource, dataSourceType).ToList(),
                            CustomParameters = parameters.Select(x => new ProgramCustomParameter()
                            {
                                ParameterId = x.Id,
                                Name = x.Name,
                                Value = x.Value,
                                DataType = x.DataType,
                                Description = x.Description,
                                Range = x.Range,
                                IsCalculatedParameter = x.IsCalculatedParameter
                            }).ToList()

                        };
                        mappedHeaders.AddRange(programUploadInfo.DataRangeConfiguration.RoomTypes.AvailableHeaders.Select(x => x.DisplayText));
                    }
                    else
                    {
                        _Log.Debug("[Step2MappingTables]: RoomType was marked for selection but no range was provided.");
                    }
                }

                // Scenario, Level, FunctionalArea and Department follow the same steps without
                // custom parameters, so these branches never load the project. This one reads the
                // checkbox parameter cbScenario and the range parameter Scenario.
                if (!string.IsNullOrEmpty(Request.Params["cbScenario"]) && Request.Params["cbScenario"].Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    string selectedRange = Request.Params["Scenario"];
                    if (IsDatasheetRangeSelected(selectedRange))
                    {
                        string dalrafenDataSource = selectedRange.Split(':')[1].Trim();
                        SpreadsheetDataRangeSourceType dataSourceType = GetDataRangeSourceType(selectedRange);
                        programUploadInfo.DataRangeConfiguration.Scenarios = new ProgramDataRange
                        {
                            DalrafenDataSource = dalrafenDataSource,
                            Source = ProgramDataType.Scenarios,
                            Type = dataSourceType,
                            AvailableHeaders = spreadsheetHelper.GetHeaders(dalrafenDataSource, dataSourceType).ToList()
                        };

                        mappedHeaders.AddRange(programUploadInfo.DataRangeConfiguration.Scenarios.AvailableHeaders.Select(x => x.DisplayText));
                    }
                    else
                    {
                        _Log.Debug("[Step2MappingTables]: Scenario was marked for selection but no range was provided.");
                    }
                }

                // Reads cbLevels and the range parameter Level, and stores the result in Levels.
                if (!string.IsNullOrEmpty(Request.Params["cbLevels"]) && Request.Params["cbLevels"].Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    string selectedRange = Request.Params["Level"];
                    if (IsDatasheetRangeSelected(selectedRange))
                    {
                        string dalrafenDataSource = selectedRange.Split(':')[1].Trim();
                        SpreadsheetDataRangeSourceType dataSourceType = GetDataRangeSourceType(selectedRange);

                        programUploadInfo.DataRangeConfiguration.Levels = new ProgramDataRange
                        {
                            DalrafenDataSource = dalrafenDataSource,
                            Source = ProgramDataType.Levels,
                            Type = dataSourceType,
                            AvailableHeaders = spreadsheetHelper.GetHeaders(dalrafenDataSource, dataSourceType).ToList()
                        };

                        mappedHeaders.AddRange(programUploadInfo.DataRangeConfiguration.Levels.AvailableHeaders.Select(x => x.DisplayText));
                    }
                    else
                    {
                        _Log.Debug("[Step2MappingTables]: Level was marked for selection but no range was provided.");
                    }
                }

                // Reads cbFunctionalArea and the range parameter FunctionalArea, and stores the
                // result in FunctionalAreas.
                if (!string.IsNullOrEmpty(Request.Params["cbFunctionalArea"]) && Request.Params["cbFunctionalArea"].Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    string selectedRange = Request.Params["FunctionalArea"];
                    if (IsDatasheetRangeSelected(selectedRange))
                    {
                        string dalrafenDataSource = selectedRange.Split(':')[1].Trim();
                        SpreadsheetDataRangeSourceType dataSourceType = GetDataRangeSourceType(selectedRange);

                        programUploadInfo.DataRangeConfiguration.FunctionalAreas = new ProgramDataRange
                        {
                            DalrafenDataSource = dalrafenDataSource,
                            Source = ProgramDataType.FunctionalAreas,
                            Type = dataSourceType,
                            AvailableHeaders = spreadsheetHelper.GetHeaders(dalrafenDataSource, dataSourceType).ToList()
                        };

                        mappedHeaders.AddRange(programUploadInfo.DataRangeConfiguration.FunctionalAreas.AvailableHeaders.Select(x => x.DisplayText));
                    }
                    else
                    {
                        _Log.Debug("[Step2MappingTables]: FunctionalArea was marked for selection but no range was provided.");
                    }
                }

                // Reads cbDepartment and the range parameter Department, and stores the result in
                // Departments.
                if (!string.IsNullOrEmpty(Request.Params["cbDepartment"]) && Request.Params["cbDepartment"].Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    string selectedRange = Request.Params["Department"];
                    if (IsDatasheetRangeSelected(selectedRange))
                    {
                        string dalrafenDataSource = selectedRange.Split(':')[1].Trim();
                        SpreadsheetDataRangeSourceType dataSourceType = GetDataRangeSourceType(selectedRange);

                        programUploadInfo.DataRangeConfiguration.Departments = new ProgramDataRange
                        {
                            DalrafenDataSource = dalrafenDataSource,
                            Source = ProgramDataType.Departments,
                            Type = dataSourceType,
                            AvailableHeaders = spreadsheetHelper.GetHeaders(dalrafenDataSource, dataSourceType).ToList()
                        };

                        mappedHeaders.AddRange(programUploadInfo.DataRangeConfiguration.Departments.AvailableHeaders.Select(x => x.DisplayText));
                    }
                    else
                    {
                        _Log.Debug("[Step2MappingTables]: Department was marked for selection but no range was provided.");
                    }
                }

                // Emptiness is tested before "N/A" headers are removed. Ranges whose only headers
                // are "N/A" therefore still advance to step three, with an empty mapping list.
                if (mappedHeaders.Any())
                {
                    // Drops "N/A" entries and repeats while keeping first-seen order. For example,
                    // Program headers Name, Area and RoomType headers Name, N/A give Name, Area.
                    programUploadInfo.AvailableHeadersForMapping = mappedHeaders.Where(x => !x.Equals("N/A")).Distinct().ToList();
                    TempData["CurrentStep"] = "step3";
                }
                else
                {
                    _Log.Info("[Spreadsheet Data Range]: No Range Selected");
                    TempData["AlertMessage"] = "Spreadsheet Data Range not selected";
                    // Stays on step two with an alert. The reset DataRangeConfiguration remains in
                    // the session with no ranges set.
                    TempData["CurrentStep"] = "step2";
                }
            }
            else
            {
                // if Back or Next are not there, go back to step 1 as default.
                TempData["CurrentStep"] = "step1";
            }

            // Every path ends in this redirect. The step chosen above travels in TempData, which
            // survives the redirect to the next request.
            return RedirectToAction("ImportExport", new { id = externalId });
        }

        /// <summary>
        /// True for any non-empty value other than exactly "N/A". The comparison is case-sensitive,
        /// so "n/a" or a blank string of spaces counts as a selection.
        /// </summary>
        private bool IsDatasheetRangeSelected(string selectedRange)
        {
            return !string.IsNullOrEmpty(selectedRange) && !selectedRange.Equals("N/A");
        }
        #endregion

        #region Step 3 - Mapping data

        /// <summary>
        /// Runs on the step-three form post and relies on the DataRangeConfiguration built by step
        /// two being in the session.
        /// </summary>
        [HttpPost]
        [NoCache, RequiresAuthentication]
        public ActionResult Step3MappingData([ModelBinder(typeof(DevExpressEditorsBinder))] object modelObject)
        {
            // Same button convention as step two: only the clicked button's name is posted, and
            // ExternalId is echoed into the redirect.
            string externalId = Request.Params["ExternalId"];
            string step3back = Request.Params["step3back"];
            string step3next = Request.Params["step3next"];

            // Back returns to step two without touching the session, so the ranges chosen there
            // are kept.
            if (step3back != null)
            {
                TempData["CurrentStep"] = "step2";
            }
            else if (step3next != null)
            {
                // Reads the session object that step two filled. DataRangeConfiguration is used
                // without a null check, so step two must have run its Next branch first.
                ProgramUploadInfo programUploadInfo = (ProgramUploadInfo)HttpContext.Session["ProgramUploadInfo"];
                // A new helper is opened on the uploaded file's path and handed to
                // ValidateInputData together with the upload info.
                SpreadsheetHelper spreadsheetHelper = new SpreadsheetHelper(programUploadInfo.Spreadsheet.FilePath);
                //get all requirements, this is the first thing that is needed always.
                if (programUploadInfo.DataRangeConfiguration.Program != null)
                {
                    // Requirements are fetched only when a Program range was configured, and kept
                    // on that range (this user's upload), the only one checked against them.
                    programUploadInfo.DataRangeConfiguration.Program.Requirements = GetProgramServiceInstance(externalId).GetRequirements().ToList();
                }
                //add the validations independently of cbProgram state (for calculated parameters).
                ValidateInputData(programUploadInfo, spreadsheetHelper);
                // Nothing here branches on a validation result, so the move to step four happens
                // whatever ValidateInputData finds, unless it throws.
                TempData["CurrentStep"] = "step4";
            }
            else
            {
                // if Back or Next are not there, go back to step 1 as default.
                TempData["CurrentStep"] = "step1";
            }

            // Same redirect as step two, passing the project's external id as the route value id.
            return RedirectToAction("ImportExport", new { id = externalId });
        }
        #endregion
    }
}
