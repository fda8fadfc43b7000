/*
 * A stored BIM360 trigger: its id, tenant, creation and last-fired times, and filters kept as one
 * string that are combined by a logical operator.
 */
using IntegrationEventContracts.Request;

namespace IntegrationEventContracts
{
    public class BIM360TriggerContract
    {
        public Guid ExternalId { get; set; }
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public DateTime CreatedDate { get; set; }
        public DateTime? LastFiredDate { get; set; }
        public LogicalOperator FilterLogicalOperator { get; set; }
        public string TriggerFilter { get; set; } = string.Empty;
    }
}
