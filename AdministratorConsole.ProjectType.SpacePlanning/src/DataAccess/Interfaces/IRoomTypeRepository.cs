/*
 * Room types of a project and the data attached to them: parameter values, FFE requirements and
 * FFE items. Keys are mixed. GetRoomTypes, GetParameters, GetRoomTypeFFEItems and the two bulk
 * deletes take integer ids, while GetByExternalId, the FFE requirement methods and
 * DeleteRoomTypeFFEITem take string ids.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IRoomTypeRepository : IRepository<RoomType>
    {
        IEnumerable<RoomType> GetRoomTypes(int projectId);
        IEnumerable<RoomTypeParameterModel> GetParameters(int projectId);
        void DeleteRoomTypeParameters(int roomTypeId);
        void DeleteRoomTypeFFERequirements(int roomTypeId);
        RoomType GetByExternalId(string externalId);
        IEnumerable<RoomTypeFFERequirementModel> GetFFERequirements(string roomTypeId);
        /// <summary>
        /// Takes the room type's string id and a request model rather than a RoomTypeFFERequirement
        /// entity.
        /// </summary>
        void InsertFFERequirement(string roomTypeId, CreateRoomTypeFFERequirementRequestModel req);
        RoomTypeFFERequirement GetFFERequirement(string ffeRequirementId);
        void DeleteRoomTypeFFEITem(string roomTypeId, string ffeItemId);
        IEnumerable<RoomTypeFFEItem> GetRoomTypeFFEItems(int projectId);
    }
}
