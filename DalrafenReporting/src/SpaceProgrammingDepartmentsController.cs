/*
 * Serves OData reads of space programming departments for one project, gated by an external access
 * key. Both Get overloads run the same chain: reject a missing key, look it up through
 * ExternalAccessKeyService, require its resource name to be "ProjectDatabase", resolve the project
 * through ExternalKey, then run a parameterized SQL query scoped to that project's Id and map the
 * rows with SqlDataReaderHelper. Each failed check is logged and returns an empty result rather
 * than throwing. EnableQuery then applies the request's OData query options to what is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

using log4net;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Models;
using Microsoft.AspNet.OData;
using AdministratorConsole.Core.Models.DB;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// Supports Rest Query requests for project locations of type departments.
    /// </summary>
    public class SpaceProgrammingDepartmentsController : ODataController
    {
        private readonly ProjectService _projectService;
        private readonly ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// The logger is resolved once per type through reflection, so log entries carry this
        /// controller's type name.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The default controller constructor
        /// </summary>
        public SpaceProgrammingDepartmentsController()
        {
            // Each controller instance builds its own services from the shared static connection
            // strings.
            _projectService = new ProjectService(
                DatabaseConnectionStrings.DatabaseConnectionString,
                DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }


        /// <summary>
        /// Get mapped items for a reporting type of type location department
        /// </summary>
        /// <param name="accessKey">The external access key GUID</param>
        /// <returns>An IQueryable of space programming departments</returns>
        [EnableQuery]
        [Filters.HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgDepartment> Get(string accessKey)
        {
            _Log.Info($@"Retrieving record from a Dalrafen SpaceProgramming Level");


            // An empty string is treated like null. The caller gets an empty collection, not an
            // authorization error, so a bad request looks the same as a project with no
            // departments.
            if (string.IsNullOrEmpty(accessKey))
            {
                _Log.Error($@"An accessKey was not provided for SpaceProgDepartment OData");
                return new List<SpaceProgDepartment>().AsQueryable();
            }

            // Looks the key up by its raw string, and null means no stored key matched. Every
            // later step depends on this record.
            var extKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
            if (extKeyObj == null)
            {
                _Log.Info($@"A valid access accessKey was not provided for SpaceProgDepartment oData");
                return new List<SpaceProgDepartment>().AsQueryable();
            }

            _Log.Debug($@"Retrieved ExternalAccessKey");

            // Keys issued for any other resource are rejected, and the offending resource name is
            // written to the log.
            if (!extKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
            {
                _Log.Info($@"The selected resource type is not valid: " + extKeyObj.ResourceName);
                return new List<SpaceProgDepartment>().AsQueryable();
            }


            // ExternalKey wraps the key record and exposes its project. A null project means the
            // key points at nothing that can be resolved.
            var extKey = new ExternalKey(extKeyObj);

            var projObj = extKey.Project;
            if (projObj == null)
            {
                _Log.Info($@"The selected project could not be found for the provided access key");
                return new List<SpaceProgDepartment>().AsQueryable();
            }
            _Log.Debug($@"Project successfully retrieved");

            var reader = new SqlDataReaderHelper();

            // The aliases map DepartmentCode to Code and IsTargetArea to HasTargetArea, so the
            // columns match the SpaceProgDepartment properties that GetList fills. The project Id
            // goes in as @pid, not as concatenated text.
            var results = reader.GetList<SpaceProgDepartment>(
                DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString,
                    @"SELECT [ExternalId],[Name],[DepartmentCode] as [Code],[Color],[IsActive],[IsTargetArea] as [HasTargetArea],[TargetArea] FROM [SpaceProgramDepartment] WHERE ProjectId =@pid", true,
                    new Dictionary<string, object> { { "pid", projObj.Id } }));

            // The list is already fully loaded. Any OData filter, order or paging therefore runs
            // in memory over every department of the project.
            return results.AsQueryable();
        }

        /// <summary>
        /// Get mapped items for a reporting type of type location department
        /// </summary>
        /// <param name="key">SpaceProgDepartment ExternalId</param>
        /// <param name="accessKey">The external access key GUID</param>
        /// <returns>A single result of space programming department</returns>
        [EnableQuery]
        [Filters.HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgDepartment> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info($@"Retrieving record from a Dalrafen SpaceProgDepartment");


            if (string.IsNullOrEmpty(accessKey))
            {
                _Log.Info($@"An accessKey was not provided");
                return SingleResult.Create(new List<SpaceProgDepartment>().AsQueryable());
            }

            // Same key lookup as the collection route, and a null result ends the request here.
            var extKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
            if (extKeyObj == null)
            {
                _Log.Info($@"A valid access accessKey was not provided");
                return SingleResult.Create(new List<SpaceProgDepartment>().AsQueryable());
            }

            _Log.Debug($@"Retrieved ExternalAccessKey");

            // This overload, like the collection Get, accepts only "ProjectDatabase" keys,
            // compared case-insensitively, so one key serves both routes.
            if (!extKeyObj.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
            {
                _Log.Info($@"The selected report type is not valid: " + extKeyObj.ResourceName);
                return SingleResult.Create(new List<SpaceProgDepartment>().AsQueryable());
            }


            var extKey = new ExternalKey(extKeyObj);

            var projObj = extKey.Project;
            if (projObj == null)
            {
                _Log.Info($@"The selected project could not be found for the provided access key");
                return SingleResult.Create(new List<SpaceProgDepartment>().AsQueryable());
            }
            _Log.Debug($@"Project successfully retrieved");

            _Log.Debug($@"Project successfully retrieved");
            var reader = new SqlDataReaderHelper();

            // ExternalId comes from the OData key segment, and ProjectId still limits the match. A
            // department of another project is not returned even if its ExternalId is known.
            var results =
                reader.GetList<SpaceProgDepartment>(DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString,
                    @"SELECT TOP 1 [ExternalId],[Name],[DepartmentCode] as [Code],[Color],[IsActive],[IsTargetArea] as [HasTargetArea],[TargetArea] FROM [SpaceProgramDepartment] WHERE ProjectId =@pid AND ExternalId=@eid", true,
                    new Dictionary<string, object> { { "pid", projObj.Id }, { "eid", key } }));

            // Wraps zero or one row. Web API OData answers an empty SingleResult with 404 Not
            // Found, so every early return in this overload surfaces that way.
            return SingleResult.Create(results.AsQueryable());
        }


        /// <summary>
        /// Passes disposal straight to the base controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
