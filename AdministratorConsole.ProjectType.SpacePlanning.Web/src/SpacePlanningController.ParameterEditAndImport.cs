/*
 * Handles the space-planning pages for editing parameters, checking calculated-parameter formulas,
 * importing parameters from a spreadsheet, and showing the program summary. Insert and formula
 * validation follow the same path: resolve the project from the posted ExternalId, point the setup
 * service's RequirementsRepository at that project's database, and map the form into a Parameter
 * with ConvertFormToParamater. The import wizard keeps its state in two places: the session entry
 * "ParameterUploadInfo", which survives across steps, and TempData "CurrentStep". Each step action
 * posts, sets the next step and redirects to ImportParameters, which renders the view for that
 * step. Step 2 runs the import and then deletes the uploaded file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.DataAccess;
using System.Web.Mvc;
using System.Web;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Spreadsheet;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Paremeters;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using DevExpress.Web.Mvc;
using DevExpress.Spreadsheet;
using DevExpress.Web;
using log4net;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Parameters;
using AdministratorConsole.ProjectType.SpacePlanning.Web.ParametersImport;
using Parameter = AdministratorConsole.ProjectType.SpacePlanning.Entities.Parameter;

using AdministratorConsole.ProjectType.SpacePlanning.Helpers;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web
{
    public partial class SpacePlanningController : Controller
    {
        #region Insert/Delete Parameter

        [HttpPost]
        [NoCache]
        [RequiresAuthenticationAttribute]
        public ActionResult InsertParameter(FormCollection formCollection)
        {
            // This is read before the try block so that the redirect at the end still has a
            // project id when anything inside the try fails.
            string externalId = formCollection["ExternalId"];

            try
            {
                var project = _projectDataAccess.GetProject(externalId);
                var dataBase = this.GetProjectDatabase(externalId);
                var parameterCategories = this._projectSetupService.GetParameterCategories();
                // The service's repository is replaced with one built on this project's database
                // before the update or insert calls below.
                _projectSetupService.RequirementsRepository = new RequirementsRepository(dataBase);

                var category = parameterCategories.FirstOrDefault(x => x.Name.Equals(formCollection["Element"]));

                Parameter parameter = ConvertFormToParamater(formCollection);
                parameter.ParametersCategoryId = category.Id;
                parameter.ProjectId = project.Id;

                // Id comes from the form through TryParse. For example, "12" updates parameter 12,
                // while a missing or non-numeric Id gives 0 and inserts a new parameter.
                if (parameter.Id > 0)
                {
                    _projectSetupService.UpdateParameter(parameter);
                    TempData["AlertMessage"] = "Parameter updated succesfully";
                }
                else
                {
                    parameter.Ordinal = 0;
                    _projectSetupService.InsertParameter(parameter);
                    TempData["AlertMessage"] = "Parameter added succesfully";
                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the user only sees a generic message.
                // TempData keeps that message across the redirect.
                string msg = "InsertParameter(FormCollection). Error message:" + ex.Message;
                _Log.Error(msg, ex);
                TempData["AlertMessage"] = "An error occurred adding the Parameter";
            }

            return RedirectToAction("Parameters", new { id = externalId });
        }
        
        [HttpPost]
        [NoCache]
        [RequiresAuthenticationAttribute]
        [ValidateInput(false)]
        public ActionResult DeleteParameter([ModelBinder(typeof(DevExpressEditorsBinder))]int Id  = -1)
        {
            // Request.Params looks in the query string, form, cookies and server variables.
            string externalId = Request.Params["ExternalId"];

            try
            {
                // Bad input is thrown into the same catch as delete failures, so both share one
                // logging path and one user message.
                if (string.IsNullOrEmpty(externalId))
                {
                    throw new ArgumentException("Wrong parameter for [ExternalId]");
                }
                if (Id <= 0)
                {
                    throw new ArgumentException("Wrong parameter for [ParameterId]");
                }
                _projectSetupService.Delete(Id);
                TempData["AlertMessage"] = "Parameter successfully deleted";
            }
            catch (Exception ex)
            {
                _Log.Error(ex.Message);
                TempData["AlertMessage"] = "An error occurred deleting the Parameter";
            }

            return RedirectToAction("Parameters", new { id = externalId });
        }

        #endregion

        #region Calculated Parameter

        [HttpPost]
        public JsonResult ValidateFormula(FormCollection formCollection)
        {
            // The response is only changed on failure. A successful check returns it with whatever
            // defaults the type sets.
            ValidateCalculatedParameterResponse validCalParamRsponse = new ValidateCalculatedParameterResponse();

            try
            {

                string externalId = formCollection["ExternalId"];
                var project = _projectDataAccess.GetProject(externalId);
                var dataBase = this.GetProjectDatabase(externalId);
                var parameterCategories = this._projectSetupService.GetParameterCategories();
                _projectSetupService.RequirementsRepository = new RequirementsRepository(dataBase);

                // As in InsertParameter, a missing category makes the next assignment throw, and
                // the catch turns that into a generic failure response.
                var category = parameterCategories.FirstOrDefault(x => x.Name.Equals(formCollection["Element"]));

                Parameter parameter = ConvertFormToParamater(formCollection);
                parameter.ParametersCategoryId = category.Id;
                parameter.ProjectId = project.Id;

                // A non-empty string marks the formula as invalid and carries the reason; null or
                // empty means the formula passed.
                string errorMessage = this._projectSetupService.ValidateFormulaForCalculatedParemeter(parameter);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    validCalParamRsponse.IsValid = false;
                    validCalParamRsponse.ErrorMessage = errorMessage;
                }
            }
            catch (Exception ex)
            {
                _Log.Error("ValidateFormula", ex);
                validCalParamRsponse.IsValid = false;
                validCalParamRsponse.ErrorMessage = "Unable to valid the formula.";
            }

            // AllowGet is passed even though the action only accepts POST.
            return Json(validCalParamRsponse, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Import Parameters

        [NoCache]
        [RequiresAuthenticationAttribute]
        public ActionResult DownloadParametersSampleTemplate()
        {
            // The stream is not disposed here, because FileStreamResult writes it to the response
            // after the action returns.
            MemoryStream stream = new MemoryStream();

            string filename = @"ParametersSampleTemplate";
            string contentType = @"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            
            try
            {
                using (SpreadsheetGenerator sGen = new SpreadsheetGenerator())
                {

                    // The workbook has one sheet named "Parameters" with a single
                    // default-constructed template row.
                    var workSheets = new List<WorksheetData>()
                    {
                        new WorksheetData(){
                            Name = "Parameters",
                            Data = new List<ParameterModelTemplate>(){
                               new ParameterModelTemplate()
                            }
                        }
                    };

                    sGen.GenerateWorkbook(workSheets).SaveDocument(stream, DocumentFormat.Xlsx);
                }
                // The stream is rewound after saving, because otherwise the result would start
                // reading at the end and send an empty file.
                stream.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                // On failure the error is only logged, so the empty or partly written stream is
                // still returned as the download.
                _Log.Error("[DownloadParametersSampleTemplate]: " + ex.Message, ex);
            }

            return new FileStreamResult(stream, contentType)
            {
                FileDownloadName = filename + ".xlsx"
            };
        }
        
        public ActionResult ImportParameters(string id)
        {

            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "Parameters";
            ViewBag.UploadControlHelper = FileUploadHelper.ValidationSettings;

            // This is null until an upload has stored it in the session, and a fresh
            // ParameterUploadInfo is then passed to the view instead.
            ParameterUploadInfo parameterUploadInfo = (ParameterUploadInfo)System.Web.HttpContext.Current.Session["ParameterUploadInfo"];

            // TempData carries the step set by the previous POST for one request. A first visit or
            // a page refresh finds nothing and falls back to "step1".
            ViewBag.CurrentStep = TempData["CurrentStep"] ?? "step1";
            return View("ProjectSetup/Parameters/ImportParameters", (parameterUploadInfo ?? new ParameterUploadInfo()));
        }

        /// <summary>
        /// Step-1: Upload the Parameter spreadsheet
        /// </summary>
        /// <returns></returns>
        [NoCache]
        [RequiresAuthenticationAttribute]
        [HttpPost]
        public ActionResult Step1UploadParametersSpreadsheet()
        {
            string externalId = Request.Params["ExternalId"];
            ParameterUploadInfo parameterUploadInfo = (ParameterUploadInfo)System.Web.HttpContext.Current.Session["ParameterUploadInfo"];

            // When nothing has been uploaded to the session yet, the wizard stays on step 1.
            if (parameterUploadInfo == null)
            {
                TempData["CurrentStep"] = "step1";
            }
            else
            {
                var project = _projectDataAccess.GetProject(externalId);
                // This is true only when TypeOfData is exactly "0"; a missing value or any other
                // value gives false.
                parameterUploadInfo.IsCleanUpload = !string.IsNullOrEmpty(Request.Params["TypeOfData"]) && Request.Params["TypeOfData"].Equals("0");
                
                var help = new SpreadsheetHelper(parameterUploadInfo.Spreadsheet.FilePath);
                var paramProcessor = new ParametersSpreadsheetProcessor(project.Id, _projectSetupService, parameterUploadInfo, help);
                // Validation runs before the move to step 2. Exceptions from it are not caught in
                // this action.
                paramProcessor.ValidateInputData();
                
                TempData["CurrentStep"] = "step2";
            }
            
            return RedirectToAction("ImportParameters", new { id = externalId });
        }

        [NoCache]
        [RequiresAuthenticationAttribute]
        public ActionResult UploadParameters([ModelBinder(typeof(ParametersUploadBinder))] IEnumerable<UploadedFile> ucParameterImport)
        {
            return null;
        }
        
        /// <summary>
        /// Step-2: Uploaded Spreadsheet Validation
        /// </summary>
        /// <returns></returns>
        [NoCache]
        [RequiresAuthenticationAttribute]
        [HttpPost]
        public ActionResult Step2UploadParameterSpreadsheetValidation()
        {
            string externalId = Request.Params["ExternalId"];
            
            // Only the submit button that was clicked posts its name, so a non-null value shows
            // which button was used. If neither is present, the wizard falls back to step 1.
            string step2back = Request.Params["step2back"];
            string step2next = Request.Params["step2next"];

            if (step2back != null)  // Step#2: Back Button
            {
                TempData["CurrentStep"] = "step1";
            }
            else
            {
                if (step2next != null)
                {
                    // The step is set before processing, so the results step is shown even when
                    // the import throws.
                    TempData["CurrentStep"] = "step3";

                    // Step#2: Next Button: Process Import Data
                    _Log.Debug("Perform the Validation and Present the Results (Warnings and/or Errors)");
                    try
                    {
                        var parameterUploadInfo = (ParameterUploadInfo)System.Web.HttpContext.Current.Session["ParameterUploadInfo"];

                        var spreadsheetHelper = new SpreadsheetHelper(parameterUploadInfo.Spreadsheet.FilePath);

                        _Log.Debug("Import Data");

                        // The project's numeric Id is looked up from the external id for this run.
                        var paramProcessor = new ParametersSpreadsheetProcessor(this._projectDataAccess.GetProject(externalId).Id, this._projectSetupService, parameterUploadInfo, spreadsheetHelper);
                        paramProcessor.ProcessImportedData();
                    }
                    catch (Exception uex)
                    {
                        _Log.Error(uex);
                    }
                    finally
                    {
                        // The session entry is read again with ?. so that a missing entry gives a
                        // null path, and File.Exists(null) returns false. The finally block
                        // removes the upload whether the import succeeded or failed.
                        string filePath = ((ParameterUploadInfo) System.Web.HttpContext.Current.Session["ParameterUploadInfo"])?.Spreadsheet.FilePath;

                        try
                        {
                            if (System.IO.File.Exists(filePath))
                            {
                                System.IO.File.Delete(filePath);
                            }
                        }
                        catch (Exception ifexx)
                        {
                            _Log.Error(ifexx.Message, ifexx);
                        }
                    }
                }
                else
                {
                    TempData["CurrentStep"] = "step1";
                }
            }

            return RedirectToAction("ImportParameters", new { id = externalId });
        }

        /// <summary>
        /// Step#3: Uploade Results
        /// </summary>
        /// <returns></returns>
        [NoCache]
        [RequiresAuthenticationAttribute]
        [HttpPost]
        public ActionResult Step3UploadParameterSpreadsheetUploadResults()
        {
            string externalId = Request.Params["ExternalId"];

            // Leaving the results step always sends the wizard back to step 1. The session upload
            // info is not cleared here.
            TempData["CurrentStep"] = "step1";

            return RedirectToAction("ImportParameters", new { id = externalId });
        }

        #endregion

        #region Shared Methods
        private Parameter ConvertFormToParamater(FormCollection formCollection)
        {
            string isCalcuatedParamtStr = formCollection["IsCalculatedParameter"];
            // The comparison ignores case, so "C" or "c" marks a calculated parameter, while any
            // other value or a missing field gives false.
            bool isCalcuatedParamt = string.Compare("C", isCalcuatedParamtStr, StringComparison.OrdinalIgnoreCase) == 0;
            
            // A missing or unparsable Id leaves dbId at 0, which InsertParameter treats as a new
            // parameter.
            int.TryParse(formCollection["Id"], out int dbId);
            // Description falls back to Name only when the field is absent; a posted empty
            // Description stays empty.
            return new Parameter
            {
                Id = dbId,
                Name = formCollection["Name"],
                DataType = formCollection["DataType"],
                Description = formCollection["Description"] ?? formCollection["Name"],
                Range = formCollection["Range"],
                Formula = formCollection["Formula"],
                IsCalculatedParameter = isCalcuatedParamt
            };
        }

        #endregion

        #region Summary

        [NoCache]
        [RequiresAuthenticationAttribute]
        public ActionResult Summary(string id)
        {
         
            ViewBag.ProjectSetupParameters = InitializeLayout(id);
            ViewBag.ProjectSetupParameters.Section = "Summary";

            // The program service is obtained for this project id and is used only to read the
            // active scenario.
            IProjectProgramService projectProgramService =
                AdministratorConsole.ProjectType.SpacePlanning.Helpers.ProjectProgramServiceHelper.GetProgramServiceInstance(id);
            
            ViewData["Title"] =
                "This summarizes the current program in a Pivot Grid. You may drag the columns to organize and summarize the data in different ways.";
            // When there is no active scenario, ?. leaves the view data null instead of throwing.
            ViewData["ActiveScenario"] = projectProgramService.GetActiveScenario()?.Name;

            return View("ProjectProgram/Summary/Index");
        }

        #endregion Summary
    }
}
