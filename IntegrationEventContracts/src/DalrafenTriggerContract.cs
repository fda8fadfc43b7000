using IntegrationEventContracts.Request;

namespace IntegrationEventContracts
{
    /// <summary>
    /// Stored Dalrafen trigger; the filter list is held as one string, unlike the list on the
    /// request and detailed contracts.
    /// </summary>
    public class DalrafenTriggerContract
    {   
        public Guid ExternalId { get; set; }
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public DateTime CreatedDate { get; set; }
        public DateTime? LastFiredDate { get; set; }
        public TriggerTypes TriggerType { get; set; }
        public LogicalOperator FilterLogicalOperator { get; set; }
        public string TriggerFilter { get; set; } = string.Empty;
        /// <summary>
        /// Nullable here, while the general trigger requires a callback.
        /// </summary>
        public Guid? CallbackId { get; set; }

    }
}
