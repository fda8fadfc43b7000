/*
 * Pivot summary row that also carries the integer ReqId.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class RoomRequirementPivotSummaryDetailModel : DefaultRoomRequirementPivotSummaryModel
    {
        public int ReqId { get; set; }
    }
}
