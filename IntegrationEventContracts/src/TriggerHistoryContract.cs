/*
 * One history entry for a trigger: its id, a date, and an optional message and status text.
 */
namespace IntegrationEventContracts
{
    public class TriggerHistoryContract
    {
        public Guid TriggerId { get; set; }
        public DateTime Date { get; set; }
        public string? Message { get; set; }
        public string? Status { get; set; }
    }
}
