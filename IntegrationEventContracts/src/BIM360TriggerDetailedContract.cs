/*
 * A BIM360 trigger with hub, project and folder scope fields and its filters as a list. It has the
 * same fields as the stored BIM360 contract apart from the filter.
 */
using IntegrationEventContracts.Request;

namespace IntegrationEventContracts
{
    /// <summary>
    /// Detailed BIM360 trigger; unlike the Dalrafen one, it has no IsProjectSpecific flag or
    /// TriggerType.
    /// </summary>
    public class BIM360TriggerDetailedContract
    {
        public Guid ExternalId { get; set; }
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public DateTime CreatedDate { get; set; }
        public DateTime? LastFiredDate { get; set; }
        public LogicalOperator FilterLogicalOperator { get; set; }
        public string HubId { get; set; } = string.Empty;
        public string ProjectId { get; set; } = string.Empty;
        public string FolderId { get; set; } = string.Empty;
        public string FolderFullPath { get; set; } = string.Empty;
        /// <summary>
        /// This list has no initializer, so it is null unless assigned. The request types, by
        /// contrast, start with an empty list.
        /// </summary>
        public List<DalrafenTriggerRequestFilter> TriggerFilter { get; set; }
    }
}
