/*
 * Maps one action parameter row, a name and value pair, tied to a task by TaskScheduleId.
 */
namespace Dalrafen.UnifiedSyncMigration.Models
{
    public class TaskActionParameter
    {
        public int Id { get; set; }
        public int TaskScheduleId { get; set; }
        public string ActionType { get; set; }
        public string ParameterName { get; set; }
        public string ParameterValue { get; set; }
    }
}
