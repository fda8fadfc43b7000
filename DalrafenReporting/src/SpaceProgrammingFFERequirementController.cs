/*
 * Serves the FFE requirements of a project's room types over OData, joined with their items from
 * the catalog the project has chosen. After the access key is checked for the ProjectDatabase
 * resource and resolved to a project, the project's FFECatalog setting is read from
 * ProjectSetting. FFECatalogId then turns that setting into a catalog Id. Both the setting and the
 * catalog must be found, or an empty result is returned. All queries run against the main database
 * given by DatabaseConnectionString and limit rows by project Id. One action returns all of the
 * project's requirements, the other returns one requirement picked by ExternalId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using Microsoft.AspNet.OData;

namespace DalrafenReporting.Controllers
{
    public class SpaceProgrammingFFERequirementController : ODataController
    {
        /// <summary>
        /// One logger is shared by all instances of this controller and is named after the
        /// declaring type found by reflection.
        /// </summary>
        private readonly static log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        /// <summary>
        /// Resolves the caller's access key to its stored record; both Get actions depend on it.
        /// </summary>
        private ExternalAccessKeyService _externalAccessKeyService;

        /// <summary>
        /// Web API creates a controller for each request, so the services are rebuilt for each
        /// request from the connection strings in DatabaseConnectionStrings.
        /// </summary>
        public SpaceProgrammingFFERequirementController()
        {
            _projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            _externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// EnableQuery applies OData options such as $filter or $top to the returned queryable
        /// after this method returns, in memory, since the rows are already in a list.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgFFERequirement> Get(string accessKey)
        {
            _Log.Info($"Retrieving record from a Dalrafen SpaceProgFFERequirement");

            // A null or empty key ends the request at once with an empty set, logged at error
            // level.
            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey dbAccesskey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (dbAccesskey != null)
                {
                    _Log.Debug($"Retrieved ExternalAccessKey");

                    // Only keys for the "ProjectDatabase" resource are accepted here and in the
                    // by-key Get, matched without regard to case.
                    if (dbAccesskey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        //build an ExternalKey Model with the original access key and the external access key
                        ExternalKey externalKey = new ExternalKey(dbAccesskey);

                        //get teh project from the externalkey model
                        Project project = externalKey.Project;

                        // A null project means the key resolved to no project; the caller gets an
                        // empty set rather than an error.
                        if (project != null)
                        {
                            _Log.Debug($"Project successfully retrieved");

                            var helper = new SqlDataReaderHelper();

                            // Get FFE Catalog off Project Setting
                            var ffeSetting = DatabaseHelper.ExecuteSingleGetQuery(DatabaseConnectionStrings.DatabaseConnectionString,
                                "SELECT [Name],[Value] FROM ProjectSetting WHERE [Name]='FFECatalog' AND ProjectId=@p1", true,
                                new Dictionary<string, object>() { { "p1", project.Id } });

                            // Three cases count as no catalog: no row, a null entry, or a database
                            // NULL in Value. Each one returns an empty set rather than an error.
                            if (ffeSetting == null || ffeSetting["Value"] == null || ffeSetting["Value"] == DBNull.Value)
                            {
                                _Log.Info("NOTE: Project " + project.Name + " does not have an FFE Catalog set.");
                                return (new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>();
                            }

                            // The cast expects Value to hold text. The text is looked up as a
                            // catalog ExternalId, and a failed lookup also counts as no catalog,
                            // logged with the same message.
                            int? ffeCatalogId = FFECatalogId((string)ffeSetting["Value"]);
                            if (ffeCatalogId == null)
                            {
                                _Log.Info("NOTE: Project " + project.Name + " does not have an FFE Catalog set.");
                                return (new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>();
                            }

                            // The subquery keeps only room types of this project, and the INNER
                            // JOIN drops requirements whose room type row is missing. Because the
                            // WHERE clause tests CAT.FFECatalogId, a requirement with no item in
                            // the chosen catalog is left out even though CAT is joined with LEFT
                            // JOIN. RoomTypeId in the result is the room type's ExternalId, not
                            // its numeric Id.
                            string query = "SELECT REQ.[ExternalId],RT.[ExternalId] as [RoomTypeId],REQ.FFECode,REQ.Quantity as RequiredQuantity, REQ.IsModeled AS RequirementModeled, CAT.Category, CAT.Subcategory, CAT.ItemCode, CAT.Name, CAT.IsModeled AS CatalogModeled FROM [SpaceProgramRoomTypeFFERequirement] REQ INNER JOIN SpaceProgramRoomType RT ON RT.Id = REQ.RoomTypeId LEFT JOIN SpaceProgramFFECatalogItem CAT ON CAT.FFECode = REQ.FFECode WHERE [REQ].[RoomTypeID] IN (SELECT ID FROM SpaceProgramRoomType WHERE ProjectId = @p1) AND CAT.FFECatalogId = @p2";

                            // The project Id and the catalog Id go in as parameter values p1 and
                            // p2. The whole result is read into a list before OData options filter
                            // it.
                            var dbResult = helper.GetList<SpaceProgFFERequirement>(DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, query, true, new Dictionary<string, object>() { { "p1", project.Id }, { "p2", ffeCatalogId } }));
                            return dbResult.AsQueryable<SpaceProgFFERequirement>();
                        }
                        else
                        {
                            _Log.Info($"The selected project could not be found: " + accessKey);
                            return (new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>();
                        }
                    }
                    else
                    {
                        _Log.Info($"The selected resource type is not valid: " + dbAccesskey.ResourceName);
                        return (new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>();
                    }
                }
                else
                {
                    _Log.Info($"A valid access accessKey was not provided for SpaceProgFFERequirement oData");
                    return (new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>();
                }
            }
            else
            {
                _Log.Error("An accessKey was not provided for SpaceProgFFERequirement OData");
                return (new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>();
            }

        }

        // Retrieve by External Id
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgFFERequirement> Get([FromODataUri] string key, string accessKey)
        {
            // The URI key is a requirement's ExternalId. The same key, resource, project and
            // catalog checks as the collection action run first, and each failure gives an empty
            // SingleResult.
            _Log.Info($"Retrieving record from a Dalrafen SpaceProgFFERequirement");
            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey dbAccesskey = _externalAccessKeyService.GetExternalAccessKey(accessKey);

                if (dbAccesskey != null)
                {
                    _Log.Debug($"Retrieved ExternalAccessKey");
                    if (dbAccesskey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase))
                    {
                        ExternalKey externalKey = new ExternalKey(dbAccesskey);
                        Project project = externalKey.Project;
                        if (project != null)
                        {
                            _Log.Debug($"Project successfully retrieved");
                            if (project != null)
                            {
                                _Log.Debug($"Project successfully retrieved");

                                // Get FFE Catalog off Project Setting
                                var ffeSetting = DatabaseHelper.ExecuteSingleGetQuery(DatabaseConnectionStrings.DatabaseConnectionString,
                                    "SELECT [Name],[Value] FROM ProjectSetting WHERE [Name]='FFECatalog' AND ProjectId=@p1", true,
                                    new Dictionary<string, object>() { { "p1", project.Id } });

                                // Treats the same three no-catalog cases as the collection action,
                                // and each one gives an empty SingleResult.
                                if (ffeSetting == null || ffeSetting["Value"] == null || ffeSetting["Value"] == DBNull.Value)
                                {
                                    _Log.Info("NOTE: Project " + project.Name + " does not have an FFE Catalog set.");
                                    return SingleResult.Create((new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>());
                                }

                                // A setting whose text matches no catalog ExternalId also ends
                                // with an empty SingleResult.
                                int? ffeCatalogId = FFECatalogId((string)ffeSetting["Value"]);
                                if (ffeCatalogId == null)
                                {
                                    _Log.Info("NOTE: Project " + project.Name + " does not have an FFE Catalog set.");
                                    return SingleResult.Create((new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>());
                                }

                                // TOP 1 keeps the result to a single row, as SingleResult needs,
                                // even if an ExternalId matched several catalog rows. This query
                                // limits by the room type's project but returns fewer columns than the
                                // collection query, so the modeled flags are left unset.
                                string query = "SELECT TOP 1 REQ.[ExternalId],RT.[ExternalId] as [RoomTypeId],REQ.FFECode,REQ.Quantity as RequiredQuantity, CAT.Category, CAT.Subcategory, CAT.ItemCode, CAT.Name FROM [SpaceProgramRoomTypeFFERequirement] REQ INNER JOIN SpaceProgramRoomType RT ON RT.Id = REQ.RoomTypeId LEFT JOIN SpaceProgramFFECatalogItem CAT ON CAT.FFECode = REQ.FFECode WHERE REQ.[ExternalId] = @p1 AND CAT.FFECatalogId = @p2 AND RT.ProjectId = @p3";
                                // The parameter names differ from the collection action: here p1
                                // is the requirement ExternalId, p2 the catalog Id and p3 the
                                // project Id.
                                var helper = new SqlDataReaderHelper();
                                var dbResult = helper.GetList<SpaceProgFFERequirement>(DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString, query, true, new Dictionary<string, object>() { { "p1", key }, { "p2", ffeCatalogId }, { "p3", project.Id } }));

                                // An empty list leaves the SingleResult empty, which the OData
                                // layer answers with Not Found.
                                return SingleResult.Create(dbResult.AsQueryable());

                            }
                            else
                            {
                                _Log.Error("Project table SpaceProgFFERequirement not available");
                                return SingleResult.Create((new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>());
                            }
                        }
                        else
                        {
                            _Log.Info($"The selected project could not be found: " + accessKey);
                            return SingleResult.Create((new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>());
                        }
                    }
                    else
                    {
                        _Log.Info($"The selected report type is not valid: " + dbAccesskey.ResourceName);
                        return SingleResult.Create((new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>());
                    }
                }
                else
                {
                    _Log.Info($"A valid access accessKey was not provided");
                    return SingleResult.Create((new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>());
                }
            }
            else
            {
                _Log.Info("An accessKey was not provided");
                return SingleResult.Create((new List<SpaceProgFFERequirement>()).AsQueryable<SpaceProgFFERequirement>());
            }
        }

        /// <summary>
        /// The Id of the catalog that the project's FFECatalog setting names: the setting's text is
        /// the catalog's ExternalId, as the SpacePlanning setup saves it; '' (no catalog set) finds none.
        /// </summary>
        private static int? FFECatalogId(string externalId)
        {
            // Looks up the catalog in the main database, passing the setting text as a parameter
            // value rather than as SQL.
            var ffeCatalog = DatabaseHelper.ExecuteSingleGetQuery(DatabaseConnectionStrings.DatabaseConnectionString,
                "SELECT Id FROM SpaceProgramFFECatalog WHERE ExternalId=@p1", true,
                new Dictionary<string, object>() { { "p1", externalId } });
            // A null result gives null, which both Get actions treat as no catalog. Otherwise Id
            // is unboxed straight to int, so the column must come back as an int. For example,
            // text "CAT-7" matching a catalog row whose Id is 12 returns 12.
            return ffeCatalog == null ? (int?)null : (int)ffeCatalog["Id"];
        }

        /// <summary>
        /// Passes disposal straight to the ODataController base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
