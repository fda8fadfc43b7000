/*
 * Reads and writes space-program parameters, their categories and per-room-type values. It does
 * this with Dapper SQL run inside delegates handed to the base repository's Get and Execute.
 * Parameter reads join each parameter to its category so that the category name fills Element.
 * Room-type values live in a separate table keyed by room type and parameter. An update there
 * matches on both keys and changes no row when none exists, so a value is first written with
 * InsertRoomTypeParameter. Whole parameters go through the base Insert and Update after their
 * timestamp is set.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    using AdministratorConsole.ProjectType.SpacePlanning.Entities;
    using AdministratorConsole.Core.Globals;
    using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
    using System;
    using System.Collections.Generic;
    using Dapper;

    public class ParametersRepository : BaseRepository<Parameter>, IParametersRepository
    {

        /// <summary>
        /// Takes the shared connection string from DatabaseConnectionStrings rather than one passed
        /// in by the caller.
        /// </summary>
        public ParametersRepository()
            : base(DatabaseConnectionStrings.DatabaseConnectionString)
        {

        }

        /// <summary>
        /// Loads one parameter by its numeric Id. Dapper's QueryFirst throws when no row matches.
        /// The inner join also drops a parameter whose category row is missing, so that case throws
        /// too.
        /// </summary>
        public Parameter GetParameter(int parameterId)
        {
            return Get(conn =>
            {
                var query = $@"
                SELECT p.Id
                        , p.ExternalId
                        , c.Name AS Element
                        , p.Name
                        , p.ParametersCategoryId
                        , p.Description
                        , p.DataType
                        , p.Range
                        , p.ProjectId 
                        , p.Ordinal
                        , p.IsCalculatedParameter
                        , p.Formula
                        , p.HasError
                        , p.Error
                        , p.LastModifiedUtc
                FROM SpaceProgramParameter p 
                INNER JOIN SpaceProgramParameterCategory c ON p.ParametersCategoryId = c.Id 
                WHERE p.Id = @ParameterId";

                return conn.QueryFirst<Parameter>(query, new { ParameterId = parameterId });
            });
        }
        /// <summary>
        /// Uses the same column list as GetParameter but keys on ExternalId. QueryFirst throws when
        /// nothing matches and takes only the first row if several share the ExternalId.
        /// </summary>
        public Parameter GetParameterByExternalId(string externalId)
        {
            return Get(conn =>
            {
                var query = $@"
                SELECT p.Id
                        , p.ExternalId
                        , c.Name AS Element
                        , p.Name
                        , p.ParametersCategoryId
                        , p.Description
                        , p.DataType
                        , p.Range
                        , p.ProjectId 
                        , p.Ordinal
                        , p.IsCalculatedParameter
                        , p.Formula
                        , p.HasError
                        , p.Error
                        , p.LastModifiedUtc
                FROM SpaceProgramParameter p 
                INNER JOIN SpaceProgramParameterCategory c ON p.ParametersCategoryId = c.Id 
                WHERE p.ExternalId = @ExternalId";

                return conn.QueryFirst<Parameter>(query, new { ExternalId = externalId });
            });
        }

        /// <summary>
        /// Returns all parameters of one project sorted by Ordinal, or an empty sequence when the
        /// project has none. The category name is aliased to Element so that it maps onto that
        /// property.
        /// </summary>
        public IEnumerable<Parameter> GetParameters(int projectId)
        {
            return Get(c => c.Query<Parameter>(@"
SELECT p.Id
, p.ExternalId
, c.Name AS Element
, p.Name
, p.ParametersCategoryId
, p.Description
, p.DataType
, p.Range
, p.ProjectId 
, p.Ordinal
, p.IsCalculatedParameter
, p.Formula
, p.HasError
, p.Error
, p.LastModifiedUtc
FROM SpaceProgramParameter p 
INNER JOIN SpaceProgramParameterCategory c ON p.ParametersCategoryId = c.Id 
WHERE p.ProjectId = @ProjectId
ORDER BY p.Ordinal
", new
            {
                ProjectId = projectId
            }));
        }

        /// <summary>
        /// Removes every stored room-type value for the given parameter across all room types,
        /// leaving the parameter row itself in place.
        /// </summary>
        public void DeleteRoomTypeParameters(int parameterId)
        {
            Execute(c =>
            {
                var query = $@"
                DELETE FROM SpaceProgramRoomTypeParameter 
                WHERE ParameterId = @ParameterId";

                // The DELETE returns no rows, so the result of Query is not used.
                c.Query(query, new { ParameterId = parameterId });

            });
        }

        /// <summary>
        /// Lists the project's parameters in the room-type category, each with its value for the
        /// given room type. The category filter uses the integer value of
        /// ParametersCategory.RoomType. The RoomTypeId test sits in the LEFT JOIN condition rather
        /// than the WHERE clause, so parameters without a stored value still appear. For example, a
        /// parameter with no SpaceProgramRoomTypeParameter row for room type 5 comes back with
        /// Value null.
        /// </summary>
        public IEnumerable<Parameter> GetParametersForRoomType(int projectId, int roomTypeId)
        {
            return Get(c => c.Query<Parameter>(@"
SELECT 
p.Id
, p.ExternalId
, p.ProjectId
, c.Id AS ParametersCategoryId
, p.Name
, p.DataType
, p.Description
, p.Range
, p.Ordinal
, p.IsCalculatedParameter
, p.Formula
, p.HasError
, p.Error
, p.LastModifiedUtc
, c.Name AS Element
, tp.Value
FROM SpaceProgramParameter p
INNER JOIN SpaceProgramParameterCategory c ON p.ParametersCategoryId = c.Id
LEFT JOIN SpaceProgramRoomTypeParameter tp ON p.Id = tp.ParameterId AND tp.RoomTypeId = @RoomTypeId
WHERE p.ProjectId = @ProjectId AND c.Id = @RoomTypeCategory
ORDER BY p.Ordinal
", new
            {
                ProjectId = projectId,
                RoomTypeId = roomTypeId,
                RoomTypeCategory = (int)ParametersCategory.RoomType
            }));
        }

        /// <summary>
        /// Stamps LastModifiedUtc with the current UTC time on the caller's own object before the
        /// base Insert, so the stored row carries the write time.
        /// </summary>
        public void InsertParameter(Parameter projectSetupParameters)
        {
            projectSetupParameters.LastModifiedUtc = DateTime.UtcNow;

            Insert(projectSetupParameters);
        }

        /// <summary>
        /// Applies the same timestamp as InsertParameter, then hands the object to the base Update.
        /// </summary>
        public void UpdateParameter(Parameter projectSetupParameters)
        {
            projectSetupParameters.LastModifiedUtc = DateTime.UtcNow;

            Update(projectSetupParameters);
        }

        /// <summary>
        /// Returns the stored value row for one room type and parameter pair. QueryFirstOrDefault
        /// gives null when no such row exists.
        /// </summary>
        public RoomTypeParameter GetRoomTypeParameter(int roomTypeId, int parameterId)
        {
            return Get(c => c.QueryFirstOrDefault<RoomTypeParameter>(@"
                SELECT
                        RoomTypeId
                        , ParameterId
                        , Value
                FROM SpaceProgramRoomTypeParameter
                WHERE RoomTypeId = @RoomTypeId AND ParameterId = @ParameterId
            ", new
            {
                RoomTypeId = roomTypeId,
                ParameterId = parameterId,
            }));
        }

        /// <summary>
        /// Adds the value row for a room type and parameter pair; all three values are sent as SQL
        /// parameters.
        /// </summary>
        public void InsertRoomTypeParameter(int roomTypeId, int parameterId, string value)
        {
            Execute(c =>
            {
                var query = $@"
                    INSERT INTO SpaceProgramRoomTypeParameter 
                        (RoomTypeId, ParameterId, Value) 
                    VALUES (@RoomTypeId, @ParameterId, @Value) ";

                c.Execute(query, new
                {
                    RoomTypeId = roomTypeId,
                    ParameterId = parameterId,
                    Value = value
                });

            });
        }

        /// <summary>
        /// Overwrites the value of an existing pair. When no row matches, the UPDATE affects
        /// nothing, and the affected count is not checked here.
        /// </summary>
        public void UpdateRoomTypeParameter(int roomTypeId, int parameterId, string value)
        {
            Execute(c =>
            {
                var query = $@"
                    UPDATE SpaceProgramRoomTypeParameter 
                        SET Value = @Value
                    WHERE RoomTypeId = @RoomTypeId AND ParameterId = @ParameterId ";

                c.Execute(query, new
                {
                    RoomTypeId = roomTypeId,
                    ParameterId = parameterId,
                    Value = value
                });

            });
        }
        /// <summary>
        /// Returns every category with its Id, Name and Value, unfiltered and in no set order.
        /// </summary>
        public IEnumerable<ParameterCategory> GetCategories()
        {
            return Get(c => c.Query<ParameterCategory>($@"SELECT Id, Name, Value FROM SpaceProgramParameterCategory"));
        }
    }
}
