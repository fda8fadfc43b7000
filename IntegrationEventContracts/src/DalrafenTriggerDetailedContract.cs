/*
 * A Dalrafen trigger with its trigger type, scope fields and filter list. It has no CallbackId,
 * which the stored Dalrafen contract carries.
 */
using IntegrationEventContracts.Request;

namespace IntegrationEventContracts
{
    /// <summary>
    /// Detailed Dalrafen trigger, with the scope fields and the filter list that the stored contract
    /// lacks.
    /// </summary>
    public class DalrafenTriggerDetailedContract
    {
        public Guid ExternalId { get; set; }
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public DateTime CreatedDate { get; set; }
        public DateTime? LastFiredDate { get; set; }
        public TriggerTypes TriggerType { get; set; }
        public LogicalOperator FilterLogicalOperator { get; set; }
        public bool IsProjectSpecific { get; set; }
        public string HubId { get; set; } = string.Empty;
        public string ProjectId { get; set; } = string.Empty;
        public string FolderId { get; set; } = string.Empty;
        public string FolderFullPath { get; set; } = string.Empty;
        /// <summary>
        /// This list has no initializer, so it stays null unless it is set. The request contracts
        /// instead start with an empty list, so callers should check for null before iterating.
        /// </summary>
        public List<DalrafenTriggerRequestFilter> TriggerFilter { get; set; }
    }
}
