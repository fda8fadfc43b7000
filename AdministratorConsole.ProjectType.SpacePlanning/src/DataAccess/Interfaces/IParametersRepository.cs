/*
 * Parameter definitions and their values per room type. Parameters are read by Id, external id,
 * project, or project and room type, and their categories come as a list. A room type value is
 * keyed by the pair of room type id and parameter id. Separate insert and update calls exist for
 * it, and GetRoomTypeParameter reads the pair's current row.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IParametersRepository : IRepository<Parameter>
    {
        Parameter GetParameter(int parameterId);
        Parameter GetParameterByExternalId(string externalId);
        IEnumerable<Parameter> GetParameters(int projectId);
        /// <summary>
        /// Takes a parameter id, whereas IRoomTypeRepository.DeleteRoomTypeParameters takes a room
        /// type id.
        /// </summary>
        void DeleteRoomTypeParameters(int parameterId);
        IEnumerable<Parameter> GetParametersForRoomType(int projectId, int roomTypeId);
        void InsertParameter(Parameter projectSetupParameters);
        void UpdateParameter(Parameter projectSetupParameters);
        RoomTypeParameter GetRoomTypeParameter(int roomTypeId, int parameterId);
        void InsertRoomTypeParameter(int roomTypeId, int parameterId, string value);
        void UpdateRoomTypeParameter(int roomTypeId, int parameterId, string value);
        IEnumerable<ParameterCategory> GetCategories();
    }
}
