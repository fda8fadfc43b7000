/*
 * Pairs a room type id with a parameter id and the string value set for it.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    public class RoomTypeParameter
    {
        public int RoomTypeId { get; set; }
        public int ParameterId { get; set; }
        public string Value { get; set; }
    }
}
