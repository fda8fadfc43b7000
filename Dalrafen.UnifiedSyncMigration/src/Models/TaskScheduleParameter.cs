/*
 * Maps one named parameter value of a task, linked to it by TaskScheduleId.
 */
namespace Dalrafen.UnifiedSyncMigration.Models
{
    public class TaskScheduleParameter
    {
        public int Id { get; set; }
        public int TaskScheduleId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsCustomizable { get; set; }
    }
}
