/*
 * Shared columns of a pivot summary row. TotalArea is stored as given beside Area and NoRooms, not
 * computed here.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class DefaultRoomRequirementPivotSummaryModel
    {
        public string RoomType { get; set; }
        public decimal Area { get; set; }
        public int NoRooms { get; set; }
        public decimal TotalArea { get; set; }
        public string Level { get; set; }
        public string FunctionalArea { get; set; }
        public string Department { get; set; }
    }
}
