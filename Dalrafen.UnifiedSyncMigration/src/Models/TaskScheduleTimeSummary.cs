/*
 * Maps a per-target completion time row linked to a task by TaskScheduleId.
 */
namespace Dalrafen.UnifiedSyncMigration.Models
{
    public class TaskScheduleTimeSummary
    {
        public int Id { get; set; }
        public int TaskScheduleId { get; set; }
        public string Target { get; set; }
        public int TimeToComplete { get; set; }
    }
}
