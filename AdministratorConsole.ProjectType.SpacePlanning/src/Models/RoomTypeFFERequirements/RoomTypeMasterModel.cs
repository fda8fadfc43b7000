/*
 * Room type keyed by integer and external id, with its name and FFE catalog.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements
{
    public class RoomTypeMasterModel
    {
        public int RoomTypeId { get; set; }
        public string RoomTypeExternalId { get; set; }
        public string RoomTypeName { get; set; }
        public string FFECatalog { get; set; }

    }
}
