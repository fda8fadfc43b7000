/*
 * Extends FFECatalogItem with the item's string id and a requested quantity.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements
{
    public class RoomTypeFFEItemModel : FFECatalogItem
    {
        public string FFEItemId { get; set; }
        public int Quantity { get; set; }
    }
}
