namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    /// <summary>
    /// Row type for SpaceProgramRoomTypeFFERequirement: how many of an FFE item a room type needs.
    /// </summary>
    [Dapper.Contrib.Extensions.Table("SpaceProgramRoomTypeFFERequirement")]
    public class RoomTypeFFERequirement : BaseEntity
    {
        public string ExternalId { get; set; }
        public int RoomTypeId { get; set; }
        public string FFECode { get; set; }
        public int Quantity { get; set; }
        public bool IsModeled { get; set; }
    }
}
