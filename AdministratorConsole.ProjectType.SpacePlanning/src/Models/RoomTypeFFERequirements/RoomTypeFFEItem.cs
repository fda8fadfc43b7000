/*
 * Room type and FFE item names with a quantity; IsModeled is held as text here, not as a bool.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements
{
    public class RoomTypeFFEItem
    {
        public string RoomType { get; set; }
        public string FFEItem { get; set; }
        public int Quantity { get; set; }
        public string IsModeled { get; set; }
    }
}
