/*
 * Serves building levels over OData from the project database that a caller's access key points
 * to. Both Get overloads look up the key through ExternalAccessKeyService, require its resource to
 * be ProjectDatabase, and take the project from an ExternalKey wrapper. They then build that
 * project's connection string and check that a Levels table exists there. Each failed check logs
 * and ends in an empty result. The collection overload reads the whole table, while the single
 * overload matches one row by UniqueId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Web.Http;
using System.Linq.Expressions;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using log4net;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using Level = AdministratorConsole.Core.Models.DB.Reporting.Level;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
// ReSharper disable PossibleNullReferenceException
// ReSharper disable UnusedVariable

namespace DalrafenReporting.Controllers
{
    public class LevelsController : ODataController
    {
        /// <summary>
        /// Logger named after this controller through its type initializer and shared across
        /// instances.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// Services are created for each controller instance from the connection strings in
        /// DatabaseConnectionStrings.
        /// </summary>
        public LevelsController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// Returns all rows of the project's Levels table. Any OData query options are applied by
        /// EnableQuery to the loaded list afterwards, so the table is read in full first.
        /// </summary>
        [DalrafenReporting.Filters.HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        [EnableQuery]
        public IQueryable<Level> Get(string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen Level");

            if (!String.IsNullOrEmpty(accessKey))
            {
                var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // Keys issued for any other resource stop here. The match ignores case, so
                    // projectdatabase is accepted as well.
                    if (externalAccessKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var externalKey = new ExternalKey(externalAccessKey);
                        var project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Every [DatabaseName] token in the template is replaced by the
                            // project's database name. For example, a template containing Initial
                            // Catalog=[DatabaseName] with ProjectDatabase Site42 gives Initial
                            // Catalog=Site42. A template with no token is used unchanged.
                            string connectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                            // The existence check runs against the project database, so a project
                            // whose database has no Levels table returns an empty set rather than
                            // a SQL error.
                            if (DatabaseHelper.CheckTableExists(connectionString, "Levels"))
                            {
                                _Log.Debug("Project table Levels exists");

                                var helper = new SqlDataReaderHelper();
                                // No project filter is applied in the SQL; scoping comes entirely
                                // from which database the connection string names.
                                var list = helper.GetList<Level>(DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM Levels", true));

                                return list.AsQueryable();
                            }
                            else
                            {
                                _Log.Error("Project table Levels not available");
                                return new List<Level>().AsQueryable();
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided accessKey");
                            return new List<Level>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                        return new List<Level>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return new List<Level>().AsQueryable();
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return new List<Level>().AsQueryable();
            }
        }

        [DalrafenReporting.Filters.HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        [EnableQuery]
        public SingleResult<Level> Get([FromODataUriAttribute] string key, string accessKey)
        {
            _Log.Info("Retrieving record from a Dalrafen Level");

            if (!String.IsNullOrEmpty(accessKey))
            {
                var externalAccessKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (externalAccessKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    if (externalAccessKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        var externalKey = new ExternalKey(externalAccessKey);
                        var project = externalKey.Project;

                        if (project != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Built the same way as in the collection overload, so both overloads
                            // read from the same project database.
                            string connectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                            if (DatabaseHelper.CheckTableExists(connectionString, "Levels"))
                            {
                                _Log.Debug("Project table Levels exists");

                                var helper = new SqlDataReaderHelper();
                                // An unknown UniqueId leaves the list empty, and the SingleResult
                                // built from it turns into a not-found reply.
                                var list = helper.GetList<Level>(DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM Levels WHERE UniqueId = @UniqueId", true, new Dictionary<string, object> { { "@UniqueId", key } }));

                                return SingleResult.Create(list.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table Levels not available");
                                return SingleResult.Create(new List<Level>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info("The selected project could not be found for the provided accessKey");
                            return SingleResult.Create(new List<Level>().AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
                        return SingleResult.Create(new List<Level>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info("A valid access accessKey was not provided");
                    return SingleResult.Create(new List<Level>().AsQueryable());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create(new List<Level>().AsQueryable());
            }
        }

        /// <summary>
        /// Only forwards to the base controller; the services created in the constructor are not
        /// disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
