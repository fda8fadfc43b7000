/*
 * Plain input for creating a room type: name, code, area, gross factor and occupancy.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class CreateRoomTypeModel
    {
        public string Name { get; set; }
        public decimal Area { get; set; }
        public decimal GrossFactor { get; set; }
        public int Occupancy { get; set; }
        public string Code { get; set; }
    }
}
