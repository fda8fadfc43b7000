/*
 * Builds SELECT queries over a named database view, joining each room filter's Query text with
 * AND, and runs them through DatabaseHelper to get a DataTable. The project form also limits rows
 * to one project id, which is passed as a query parameter. The remaining classes are plain data
 * holders for room requirements, room types, selection lists and program parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services.Models.SpaceProgramming
{
    public static class ProgramDatabaseViewData
    {
        /// <summary>
        /// filters must not be null; an empty list produces "SELECT * FROM V" with no WHERE clause.
        /// For example, the filters "A=1" and "B=2" give "SELECT * FROM V WHERE A=1 AND B=2". The
        /// view name and filter text are inserted into the SQL as written.
        /// </summary>
        public static DataTable GetProjectData(string viewName, List<RoomFilter> filters, string connectionString)
        {
            var query = $"SELECT * FROM {viewName}";

            if (filters.Count > 0)
            {
                query = query + $" WHERE {String.Join(" AND ", filters.Select(rf => rf.Query))}";
            }

            return DatabaseHelper.ExecuteGetQuery(connectionString, query);
        }

        public static DataTable GetProjectRoomTypeData(string viewName, List<RoomFilter> filters, string projectId, string connectionString)
        {
            var query = $"SELECT * FROM {viewName} WHERE ProjectId = @ProjectId";

            if (filters.Count > 0)
            {
                query = query + $" AND {String.Join(" AND ", filters.Select(rf => rf.Query))}";
            }

            var parameters = new Dictionary<string, object> { { "@ProjectId", projectId } };
            return DatabaseHelper.ExecuteGetQuery(connectionString, query, true, parameters, false);
        }
    }

    public class RoomRequirement
    {
        public int ReqId { get; set; }
        public int NoRooms { get; set; }
        public decimal Area { get; set; }
        public RoomRequirementRelatedEntity Level { get; set; }
        public RoomRequirementRelatedEntity FunctionalArea { get; set; }
        public RoomRequirementRelatedEntity Department { get; set; }
        public RoomRequirementRelatedEntity RoomType { get; set; }
        public RoomRequirementRelatedEntity Scenario { get; set; }
    }

    public class RoomType
    {
        public string Name { get; set; }
        public decimal Area { get; set; }
        public decimal GrossFactor { get; set; }
        public int Occupancy { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// Each list starts empty, so a new instance has no null lists until a setter assigns one.
    /// </summary>
    public class ProgramSelections
    {
        public List<RoomRequirementRelatedEntity> Level { get; set; } = new List<RoomRequirementRelatedEntity>();
        public List<RoomRequirementRelatedEntity> FunctionalArea { get; set; } = new List<RoomRequirementRelatedEntity>();
        public List<RoomRequirementRelatedEntity> Department { get; set; } = new List<RoomRequirementRelatedEntity>();
        public List<RoomRequirementRelatedEntity> RoomType { get; set; } = new List<RoomRequirementRelatedEntity>();
        public List<RoomRequirementRelatedEntity> Scenario { get; set; } = new List<RoomRequirementRelatedEntity>();
    }

    /// <summary>
    /// An Id and display Value pair, used for the related entities of a room requirement and for
    /// the entries of each selection list.
    /// </summary>
    public class RoomRequirementRelatedEntity
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Every field besides Id is text, including DataType, Range and ParameterValue.
    /// </summary>
    public class ProgramParameter
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Description { get; set; }
        public string Range { get; set; }
        public string ParameterCategory { get; set; }
        public string ParameterValue { get; set; }
    }
}
