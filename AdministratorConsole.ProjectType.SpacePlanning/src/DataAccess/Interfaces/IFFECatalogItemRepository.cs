/*
 * Catalog items beyond IRepository: read one item by string id or a catalog's items, and delete
 * one item or all of a catalog's items. It also reads room type FFE requirements by project or by
 * room type, and clears a project's requirements by integer project id.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IFFECatalogItemRepository : IRepository<FFECatalogItem>
    {
        void CleanRoomTypeFFERequirements(int projectId);
        void Delete(string id);
        void DeleteItemsByCatalogId(string catalogId);
        FFECatalogItem GetById(string ffeCatalogItemId);
        IEnumerable<RoomTypeFFERequirement> GetByProjectId(int projectId);
        IEnumerable<RoomTypeFFEItemModel> GetByRoomTypeId(string roomTypeId);
        IEnumerable<FFECatalogItem> GetItemsByCatalogId(string catalogId);
    }
}
