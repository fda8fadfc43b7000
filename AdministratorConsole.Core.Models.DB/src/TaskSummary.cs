namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// Per-type tally of finished tasks; TotalCount counts only finished outcomes, so new or
    /// in-progress tasks never appear in it.
    /// </summary>
    public class TaskSummary
    {
        public string TypeName { get; set; }
        public int CompletedCount { get; set; }
        public int CompletedWithErrorsCount { get; set; }
        public int ErroredCount { get; set; }
        public int KilledCount { get; set; }
        public int TotalCount
        {
            get
            {
                return CompletedCount + CompletedWithErrorsCount + ErroredCount + KilledCount;
            }
        }
    }
}
