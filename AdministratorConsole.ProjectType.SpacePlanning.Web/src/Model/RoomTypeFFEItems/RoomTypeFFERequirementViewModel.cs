/*
 * One room type FFE requirement for editing: record Id, FFE code, integer quantity and whether the
 * item is modeled.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems
{
    public class RoomTypeFFERequirementViewModel
    {
        public int Id { get; set; }
        public string FFECode { get; set; }
        public int Quantity { get; set; }
        public bool IsModeled { get; set; }
    }
}
