/*
 * Parameter attached to a room type through a string RoomTypeId, implementing IParameterModel,
 * with an integer Ordinal.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class RoomTypeParameterModel : IParameterModel
    {
        public string RoomTypeId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
        public string DataType { get; set; }

        public string Value { get; set; }

        public string ExternalId { get; set; }

        public int Ordinal { get; set; }
    }
}
