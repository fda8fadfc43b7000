/*
 * Room type id and name used in lists and pickers.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    public class RoomTypeViewModel
    {
        public int RoomTypeId { get; set; }
        public string Name { get; set; }
    }
}
