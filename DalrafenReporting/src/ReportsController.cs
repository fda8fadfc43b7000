/*
 * Returns the rows of a saved grid or form report for a single project, chosen by an access key
 * whose resource is "GridReport" or "FormReport". Get checks the key, resolves its project and
 * report name, and builds a ReportQuery from a per-project path under ReportQueryLocation plus the
 * reporting server settings. Grid keys read rows through ReportDetails, and form keys read
 * filtered rows through ReportDataEditor. Both kinds are mapped into ODataReport items stamped
 * with the report name and the project's external id. Each failed check logs a message and returns
 * an empty queryable.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Services.Models;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using Microsoft.AspNet.OData;
using std = System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Web.Http;
using System.Data;

namespace DalrafenReporting.Controllers
{
    public class ReportsController : ODataController
    {
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        public ReportsController()
        {
            _projectService = new ProjectService( DatabaseConnectionStrings.DatabaseConnectionString,  DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService( DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Only the access key is checked here; no claims identity is read.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<ODataReport> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen report");
            if (!string.IsNullOrEmpty(accessKey))
            {
                var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // Two resource names are accepted, with case ignored; the same name is tested
                    // again below to choose the reader.
                    if (externalAccessKey.ResourceName.Equals("GridReport", std.StringComparison.OrdinalIgnoreCase) || externalAccessKey.ResourceName.Equals("FormReport", std.StringComparison.OrdinalIgnoreCase))
                    {
                        var externalKey = new ExternalKey(externalAccessKey);

                        var project = externalKey.Project;
                        if (project != null)
                        {
                            // The key must name both a project and a report, otherwise the result
                            // is empty.
                            if (externalKey.Report != null)
                            {
                                _Log.Debug("Project successfully retrieved");

                                // The report path is folder + project ExternalId + "\" + report
                                // name. For example, "D:\Reports\", "P-100" and "Budget" give
                                // "D:\Reports\P-100\Budget". The reporting server name and
                                // credentials come from the application settings.
                                var reportQuery = new ReportQuery(project, ReportQueryLocation + project.ExternalId + "\\" + externalKey.Report, DatabaseConnectionStrings.DatabaseConnectionString,  DatabaseConnectionStrings.ProjectConnectionString, Properties.Settings.Default.ReportingDbServer, Properties.Settings.Default.ReportingDbServerUsername, Properties.Settings.Default.ReportingDbServerPassword);

                                var sqlDataReaderHelper = new SqlDataReaderHelper();

                                // The list starts empty, but the resource name was already limited
                                // to the two values, so one of the branches below always replaces
                                // it.
                                var response = new List<ODataReport>();
                                if (externalAccessKey.ResourceName.Equals("GridReport", std.StringComparison.OrdinalIgnoreCase))
                                {
                                    _Log.Debug("Retrieving data for a grid report");
                                    var reportDetails = new ReportDetails(project, reportQuery, Properties.Settings.Default.ReportingDbServer, Properties.Settings.Default.ReportingDbServerUsername, Properties.Settings.Default.ReportingDbServerPassword);
                                    // Grid reports pass the report's column list together with
                                    // every row from ReportData.Select().
                                    response = sqlDataReaderHelper.GetList<ODataReport>(reportDetails.Columns, reportDetails.ReportData.Select());
                                }
                                else if (externalAccessKey.ResourceName.Equals("FormReport", std.StringComparison.OrdinalIgnoreCase))
                                {
                                    _Log.Debug("Retrieving data for a form report");
                                    var reportDataEditor = new ReportDataEditor(project, reportQuery, DatabaseConnectionStrings.DatabaseConnectionString,  DatabaseConnectionStrings.ProjectConnectionString);
                                    // Form reports pass the editor's columns with the rows
                                    // returned by GetFilteredReportRows.
                                    response = sqlDataReaderHelper.GetList<ODataReport>(reportDataEditor.Columns, reportDataEditor.GetFilteredReportRows());
                                }

                                _Log.Debug("Retrieved report data for " + externalKey.Report + ", populating required data");
                                // Each key names one project, so every row gets the same report
                                // name and the same external project id.
                                foreach (var item in response)
                                {
                                    item.Report = externalKey.Report;
                                    item.ProjectId = project.ExternalId;
                                }

                                _Log.Debug("Sending back report data");
                                return response.AsQueryable();
                            }
                            else
                            {
                                _Log.Info("The selected reoprt could not be found");
                                return new List<ODataReport>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found");
                            return new List<ODataReport>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                        return new List<ODataReport>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return new List<ODataReport>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return new List<ODataReport>().AsQueryable();
            }
        }

        /// <summary>
        /// Caches the folder for this controller instance; it stays null until the property is
        /// first read.
        /// </summary>
        private string _reportQueryLocation;
        public string ReportQueryLocation
        {
            get
            {
                if (_reportQueryLocation == null)
                {
                    // The trailing backslash matters because the path is built by plain
                    // concatenation. Without it, "D:\Reports" and "P-100" would run together as
                    // "D:\ReportsP-100".
                    _reportQueryLocation = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Report Query Location").TrimEnd('\\') + "\\";
                }
                return _reportQueryLocation;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base controller's disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
