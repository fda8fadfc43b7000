/*
 * Returns every row of one named table or view from a project's own database, chosen by a
 * "ProjectDatabase" access key. Get first rejects table names containing "." or ";". It then
 * resolves the key to its single project, builds that project's connection string from a template,
 * checks that the table or view exists, and reads it with SELECT *. Each failed step logs a
 * message and returns an empty queryable for OData to query.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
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
using System.Data.SqlClient;

namespace DalrafenReporting.Controllers
{
    public class ProjectTablesController : ODataController
    {
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        public ProjectTablesController()
        {
            _projectService = new ProjectService( DatabaseConnectionStrings.DatabaseConnectionString,  DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService( DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Only the access key is checked here; no claims identity is read. The table name comes
        /// from the request alongside the key.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<ODataTable> Get(string accessKey, string table)
        {
            _Log.Info("Retrieving record from a Dalrafen project");
            // Names containing a dot or semicolon are refused before any database call, so a
            // schema-qualified name such as "dbo.Rooms" returns an empty result.
            if (!table.Contains(".") && !table.Contains(";"))
            {
                if (!string.IsNullOrEmpty(accessKey))
                {
                    var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                    if (externalAccessKey != null)
                    {
                        _Log.Debug("Retrieved ExternalAccessKey");
                        // Only keys issued for ProjectDatabase are accepted, with case ignored.
                        if (externalAccessKey.ResourceName.Equals("ProjectDatabase", std.StringComparison.OrdinalIgnoreCase))
                        {
                            var externalKey = new ExternalKey(externalAccessKey);

                            var project = externalKey.Project;
                            if (project != null)
                            {
                                _Log.Debug("Project successfully retrieved");

                                // The template connection string holds a "[DatabaseName]"
                                // placeholder. It is replaced with the project's database name, so
                                // a ProjectDatabase of "Proj_12" points the connection at that
                                // database.
                                var projectConnectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);

                                // Existence is checked in the project's database, so a name that
                                // is not a table or view there returns an empty result.
                                if (DatabaseHelper.CheckTableOrViewExists(projectConnectionString, table))
                                {
                                    _Log.Debug("Project table " + table + " exists");
                                    var sqlDataReaderHelper = new SqlDataReaderHelper();
                                    // The name is wrapped in brackets with each "]" doubled, so
                                    // "Room]List" becomes "SELECT * FROM [Room]]List]" and cannot
                                    // close the identifier early.
                                    var tableBody = "SELECT * FROM [" + table.Replace("]", "]]") + "]";
                                    var tableData = DatabaseHelper.ExecuteGetQuery(projectConnectionString, tableBody, true);
                                    // Each row read from the result becomes one ODataTable item.
                                    var response = sqlDataReaderHelper.GetList<ODataTable>(tableData);
                                    return response.AsQueryable();
                                }
                                else
                                {
                                    _Log.Error("Project table " + table + " not available");
                                    return new List<ODataTable>().AsQueryable();
                                }
                            }
                            else
                            {
                                _Log.Info("The selected project could not be found");
                                return new List<ODataTable>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                            return new List<ODataTable>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("A valid access accessKey was not provided");
                        return new List<ODataTable>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("An accessKey was not provided");
                    return new List<ODataTable>().AsQueryable();
                }
            }
            else
            {
                _Log.Error("Invalid character in the table name: " + table);
                return new List<ODataTable>().AsQueryable();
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
