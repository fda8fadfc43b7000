/*
 * Provides a generic read-only OData controller that serves any ODataModel type by reading the
 * table whose name equals the type's name from the project database tied to an access key.
 * Subclasses only supply the type argument, so a controller for Revisions reads the [Revisions]
 * table. Both actions validate the request, resolve the project through the access key, confirm
 * the table exists and then load rows, returning an empty result at any failed step. The
 * single-item action finds its key column by reflection from the property marked with
 * KeyAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Helpers;
using DalrafenReporting.Models;
using log4net;
using Microsoft.AspNet.OData;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// T's class name doubles as the table name, so renaming a model class changes which table is
    /// queried.
    /// </summary>
    public abstract class BaseController<T> : ODataController
        where T : ODataModel, new()
    {
        private ExternalAccessKeyService _externalAccessKeyService;
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public BaseController()
        {
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public virtual IQueryable<T> Get(string accessKey)
        {
            string tableName = typeof(T).Name;
            _Log.Info("Retrieving record from a Dalrafen " + tableName);

            var result = new List<T>();
            // RequestHelper.IsAValidRequest decides whether to go on; when it returns false the
            // action answers with an empty set without touching the database.
            if (!RequestHelper.IsAValidRequest(accessKey))
            {
                return result.AsQueryable();
            }

            // The key is fetched again even though the authorization filter already looked it up,
            // because the filter only sets the principal and does not hand the key record to the
            // action.
            var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
            ExternalKey externalAccessKey = new ExternalKey(accessKeyObj);
            Project project = externalAccessKey.Project;
            if (project == null)
            {
                _Log.Info("The selected project could not be found: " + accessKey);
                return result.AsQueryable();
            }

            _Log.Debug("Project successfully retrieved");
            // The [DatabaseName] placeholder is replaced with the project's database name, so each
            // project is read from its own database.
            var connectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
            bool tableExists = DatabaseHelper.CheckTableExists(connectionString, tableName);
            if (!tableExists)
            {
                _Log.Error("Project table " + tableName + " not available");
                return result.AsQueryable();
            }
            
            _Log.Debug("Project table " + tableName + " exists");
            SqlDataReaderHelper sqlHelper = new SqlDataReaderHelper();
            // Brackets around the table name let names that are SQL keywords or contain spaces
            // still parse; all rows are loaded, and EnableQuery then applies any OData options in
            // memory.
            result = sqlHelper.GetList<T>(DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM [" + tableName + "]", true));
            return result.AsQueryable();
        }

        /// <summary>
        /// EnableQuery hands the one row of the SingleResult to the OData serializer.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public virtual SingleResult<T> Get([FromODataUri] string key, string accessKey)
        {
            string tableName = typeof(T).Name;

            if (!RequestHelper.IsAValidRequest(accessKey))
            {
                return SingleResult.Create(new List<T>().AsQueryable());
            }

            var accessKeyObj = _externalAccessKeyService.GetExternalAccessKey(accessKey);
            ExternalKey externalAccessKey = new ExternalKey(accessKeyObj);
            Project project = externalAccessKey.Project;
            if (project == null)
            {
                _Log.Info("The selected project could not be found: " + accessKey);
                return SingleResult.Create(new List<T>().AsQueryable());
            }

            _Log.Info("Retrieving record from a Dalrafen " + tableName);
            var connectionString = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
            bool tableExists = DatabaseHelper.CheckTableExists(connectionString, tableName);
            if (!tableExists)
            {
                _Log.Error("Project table " + tableName + " not available");
                return SingleResult.Create(new List<T>().AsQueryable());
            }

            _Log.Debug("Project table " + tableName + " exists");
            // Reflection picks the first public property, in reflection order, that carries
            // KeyAttribute, including one declared on a base class; for a model keyed on UniqueId
            // the query becomes SELECT * FROM [Revisions] WHERE UniqueId = @key.
            var property = typeof(T).GetProperties().FirstOrDefault(x => x.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.KeyAttribute), true).Any());
            // Without a KeyAttribute property no key column is known, so the action returns an
            // empty SingleResult instead of querying.
            if (property == null)
            {
                _Log.Error("Project table " + tableName + " has no key attribute specified");
                return SingleResult.Create(new List<T>().AsQueryable());
            }

            SqlDataReaderHelper sqlHelper = new SqlDataReaderHelper();
            // The key column name comes from the model and is not bracketed, while the key value
            // is passed as the @key parameter.
            List<T> sideList = sqlHelper.GetList<T>(DatabaseHelper.ExecuteGetQuery(connectionString, "SELECT * FROM [" + tableName + "] WHERE " + property.Name + " = @key", true, new System.Collections.Generic.Dictionary<string, object> { { "@key", key } }));
            return SingleResult.Create(sideList.AsQueryable());
        }
    }
}
