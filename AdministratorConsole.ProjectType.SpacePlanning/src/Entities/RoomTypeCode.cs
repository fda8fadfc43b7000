namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    /// <summary>
    /// Row type for SpaceProgramRoomTypeCode, the server-wide room type code list.
    /// </summary>
    [Dapper.Contrib.Extensions.Table("SpaceProgramRoomTypeCode")]
    public class RoomTypeCode : TypeCode
    {
    }
}
