/*
 * Serves room types of a project's space program as an OData entity set, where each room type
 * carries its fixed columns plus project-defined custom parameters. Both Get actions check the
 * access key the same way: it must be non-empty, it must exist, its resource must be
 * "ProjectDatabase", and it must resolve to a Project. The actions then read room types from the
 * main database filtered by the project Id. A second query fetches parameter name and value rows
 * in the "RoomTypes" category. Those rows are merged into each room type's DynamicProperties,
 * matched on its ExternalId.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Models.DB.Reporting;
using AdministratorConsole.Core.Services;
using DalrafenReporting.Filters;
using DalrafenReporting.Models;
using Microsoft.AspNet.OData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.Http;

namespace DalrafenReporting.Controllers
{
    /// <summary>
    /// OData controller whose two Get overloads return all room types of the key's project, or the
    /// single room type whose ExternalId equals the route key.
    /// </summary>
    public class SpaceProgrammingRoomTypesController : ODataController
    {
        #region Class Variables
        /// <summary>
        /// The logger is static and keyed to this controller type, so all instances share it.
        /// </summary>
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ProjectService _projectService;
        private ExternalAccessKeyService _externalAccessKeyService;
        #endregion

        #region Class Methods
        /// <summary>
        /// The services are built per controller instance from the static connection strings, with
        /// nothing cached across requests.
        /// </summary>
        public SpaceProgrammingRoomTypesController() {
            this._projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, 
                DatabaseConnectionStrings.ProjectConnectionString);
            this._externalAccessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);
        }

        /// <summary>
        /// EnableQuery applies $filter, $select and similar options to the returned in-memory list
        /// after all of the project's room types and their parameters have been loaded and merged.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public IQueryable<SpaceProgRoomType> Get(string accessKey)
        {
            _Log.Info($"Retrieving record from a Dalrafen SpaceProgramming RoomType");
            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey externalKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (externalKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    // The list action and the single-record action further down only accept
                    // keys whose resource is "ProjectDatabase", compared case-insensitively.
                    if(externalKey.ResourceName.Equals("ProjectDatabase", System.StringComparison.OrdinalIgnoreCase))
                        {
                        ExternalKey reportKey = new ExternalKey(externalKey);
                        Project proj = reportKey.Project;
                        if (proj != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            // Unlike the Sheets controller, this reads from the main database,
                            // with the project's Id as @pid, and performs no table existence check
                            // first.
                            SqlDataReaderHelper sqlReader = new SqlDataReaderHelper();
                            List<SpaceProgRoomType> output = sqlReader.GetList<SpaceProgRoomType>(DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString,
                               $@"SELECT ExternalId,Name,Area,GrossFactor,Occupancy,Code FROM SpaceProgramRoomType WHERE ProjectId=@pid",true,new Dictionary<string, object> { {"pid", proj.Id } } ));

                            // Each row pairs a room type's ExternalId, aliased as RoomTypeId, with
                            // one parameter name and its value. Only parameters of this project
                            // whose category is named 'RoomTypes' are included, and that alias is
                            // the key used to match rows back to room types below.
                            string roomSql = $@"SELECT [SpaceProgramRoomType].ExternalId as [RoomTypeId],[SpaceProgramParameter].[Name],[SpaceProgramRoomTypeParameter].[Value] as [Value] FROM [SelvaTia].[dbo].[SpaceProgramParameter] INNER JOIN [SpaceProgramRoomTypeParameter] ON [SpaceProgramRoomTypeParameter].ParameterId = SpaceProgramParameter.Id INNER JOIN [SpaceProgramRoomType] ON [SpaceProgramRoomType].Id = [SpaceProgramRoomTypeParameter].RoomTypeId WHERE [SpaceProgramParameter].ProjectId = @projectId AND ParametersCategoryId = (SELECT Id FROM SpaceProgramParameterCategory Where [Name] = 'RoomTypes')";

                            DataTable roomParamTable = DatabaseHelper.ExecuteGetQuery(
                                DatabaseConnectionStrings.DatabaseConnectionString,
                                roomSql,
                                true,
                                new Dictionary<string, object> { { "projectId", proj.Id } }
                            );

                            // When the query yields no rows or a null table, the room types are
                            // returned with DynamicProperties left as the mapping produced them.
                            if (roomParamTable != null && roomParamTable.Rows.Count > 0)
                            {
                                _Log.Info($"Found {roomParamTable.Rows.Count} custom param values for Room Types");
                                // Room types are indexed by ExternalId so each parameter row finds
                                // its room in one lookup, and a repeated ExternalId keeps only the
                                // last room type in the index.
                                Dictionary<string, SpaceProgRoomType> roomDict = new Dictionary<string, SpaceProgRoomType>();
                                foreach (var room in output)
                                {
                                    roomDict[room.ExternalId] = room;
                                }
                                // A row whose RoomTypeId matches no loaded room type is skipped.
                                // If a room has two rows with the same parameter name, the later
                                // one wins. For example, rows ("RT-1", "Finish", "Carpet") and
                                // ("RT-1", "Finish", "Tile") leave Finish = "Tile".
                                foreach (System.Data.DataRow row in roomParamTable.Rows)
                                {
                                    string roomId = row["RoomTypeId"].ToString();
                                    if (roomDict.ContainsKey(roomId))
                                    {
                                        SpaceProgRoomType room = roomDict[roomId];
                                        if (room.DynamicProperties == null)
                                            room.DynamicProperties = new Dictionary<string, object>();
                                        // The value is stored as the raw column object, so an SQL
                                        // NULL arrives as DBNull.Value rather than null.
                                        room.DynamicProperties[row["Name"].ToString()] = row["Value"];
                                    }
                                }
                                // Logs, for diagnostics only, how many custom properties each room
                                // type received and their names. Room types without any are
                                // skipped.
                                foreach (var kv in roomDict)
                                {
                                    if (kv.Value.DynamicProperties != null)
                                    {
                                        _Log.Info($"RT: {kv.Key} has {kv.Value.DynamicProperties.Count}DPs");
                                        _Log.Info($" => " + string.Join(",",kv.Value.DynamicProperties.Keys.ToList()));
                                    }
                                }
                            }
                            else
                            {
                                _Log.Info("No custom parameters found for SpaceProgramRoomTypes");
                            }

                            // Room types with no matching parameter rows are still returned, with
                            // only their fixed columns.
                            return output.AsQueryable();
                        }
                        else
                        {
                            _Log.Info($"The selected project could not be found");
                            return new List<SpaceProgRoomType>().AsQueryable();
                        }
                    }
                    else
                    {
                        _Log.Info($"The selected resource type is not valid: {externalKey.ResourceName}");
                        return new List<SpaceProgRoomType>().AsQueryable();
                    }
                }
                else
                {
                    _Log.Info($"A valid access accessKey was not provided for SpaceProgRoomType oData");
                    return new List<SpaceProgRoomType>().AsQueryable();
                }
            }
            else
            {
                _Log.Error($"An accessKey was not provided for SpaceProgRoomType OData");
                return new List<SpaceProgRoomType>().AsQueryable();
            }
        }

        /// <summary>
        /// Follows the same key checks as the collection action, with both queries narrowed to the
        /// ExternalId given as the route key.
        /// </summary>
        [EnableQuery]
        [HttpBasicAuthorize(AccessKeyParameter = "accessKey")]
        public SingleResult<SpaceProgRoomType> Get([FromODataUri] string key, string accessKey)
        {
            _Log.Info($"Retrieving record from a Dalrafen SpaceProgRoomType");
            if (!string.IsNullOrEmpty(accessKey))
            {
                ExternalAccessKey externalKey = _externalAccessKeyService.GetExternalAccessKey(accessKey);
                if (externalKey != null)
                {
                    _Log.Debug("Retrieved ExternalAccessKey");
                    if (externalKey.ResourceName.Equals("ProjectDatabase", System.StringComparison.OrdinalIgnoreCase))
                        {
                        ExternalKey reportKey = new ExternalKey(externalKey);
                        Project proj = reportKey.Project;
                        if (proj != null)
                        {
                            _Log.Debug("Project successfully retrieved");
                            if (proj != null)
                            {
                                _Log.Debug("Project successfully retrieved");
                                SqlDataReaderHelper sqlReader = new SqlDataReaderHelper();
                                // The route key is bound as @eid next to @pid, so a room type is
                                // found only inside the key's own project.
                                List<SpaceProgRoomType> output = sqlReader.GetList<SpaceProgRoomType>(DatabaseHelper.ExecuteGetQuery(DatabaseConnectionStrings.DatabaseConnectionString,
                                   $@"SELECT ExternalId,Name,Area,GrossFactor,Occupancy,Code FROM SpaceProgramRoomType WHERE ProjectId=@pid AND ExternalId=@eid",
                                   true, new Dictionary<string, object> { { "pid", proj.Id }, { "eid", key } }));

                                // Same parameter query as the collection action, with an added
                                // ExternalId filter so only the requested room type's parameters
                                // are fetched.
                                string roomSql = $@"SELECT [SpaceProgramRoomType].ExternalId as [RoomTypeId],[SpaceProgramParameter].[Name],[SpaceProgramRoomTypeParameter].[Value] as [Value] FROM [SelvaTia].[dbo].[SpaceProgramParameter] INNER JOIN [SpaceProgramRoomTypeParameter] ON [SpaceProgramRoomTypeParameter].ParameterId = SpaceProgramParameter.Id INNER JOIN [SpaceProgramRoomType] ON [SpaceProgramRoomType].Id = [SpaceProgramRoomTypeParameter].RoomTypeId WHERE [SpaceProgramParameter].ProjectId = @projectId AND [SpaceProgramRoomType].ExternalId = @eid AND ParametersCategoryId = (SELECT Id FROM SpaceProgramParameterCategory Where [Name] = 'RoomTypes')";

                                DataTable roomParamTable = DatabaseHelper.ExecuteGetQuery(
                                    DatabaseConnectionStrings.DatabaseConnectionString,
                                    roomSql,
                                    true,
                                    new Dictionary<string, object> { { "projectId", proj.Id }, {"eid", key } }
                                );

                                // The merge matches the collection action, minus the per-room
                                // diagnostic logging.
                                if (roomParamTable != null && roomParamTable.Rows.Count > 0)
                                {
                                    Dictionary<string, SpaceProgRoomType> roomDict = new Dictionary<string, SpaceProgRoomType>();
                                    foreach (var room in output)
                                    {
                                        roomDict[room.ExternalId] = room;
                                    }
                                    foreach (System.Data.DataRow row in roomParamTable.Rows)
                                    {
                                        string roomId = row["RoomTypeId"].ToString();
                                        if (roomDict.ContainsKey(roomId))
                                        {
                                            SpaceProgRoomType room = roomDict[roomId];
                                            if (room.DynamicProperties == null)
                                                room.DynamicProperties = new Dictionary<string, object>();
                                            room.DynamicProperties[row["Name"].ToString()] = row["Value"];
                                        }
                                    }
                                }

                                // SingleResult hands the matched room type, or an empty set when
                                // none matched, to EnableQuery as a single entity.
                                return SingleResult.Create(output.AsQueryable());
                            }
                            else
                            {
                                _Log.Error("Project table SpaceProgramRoomTypes not available");
                                return SingleResult.Create(new List<SpaceProgRoomType>().AsQueryable());
                            }
                        }
                        else
                        {
                            _Log.Info($"The selected project could not be found");
                            return SingleResult.Create(new List<SpaceProgRoomType>().AsQueryable());
                        }
                    }
                    else
                    {
                        _Log.Info($"The selected report type is not valid: {externalKey.ResourceName}");
                        return SingleResult.Create(new List<SpaceProgRoomType>().AsQueryable());
                    }
                }
                else
                {
                    _Log.Info($"A valid access accessKey was not provided");
                    return SingleResult.Create(new List<SpaceProgRoomType>().AsQueryable());
                }
            }
            else
            {
                _Log.Info($"An accessKey was not provided");
                return SingleResult.Create(new List<SpaceProgRoomType>().AsQueryable());
            }
        }

        /// <summary>
        /// Only the base controller's disposal runs, and the two services are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }
}
