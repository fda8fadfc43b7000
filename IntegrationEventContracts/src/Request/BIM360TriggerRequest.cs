namespace IntegrationEventContracts.Request
{
    /// <summary>
    /// Request to create a BIM360 trigger; the same shape as the Dalrafen request but without a
    /// trigger type.
    /// </summary>
    public class BIM360TriggerRequest
    {
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public LogicalOperator FilterLogicalOperator { get; set; }
        public bool IsProjectSpecific { get; set; }
        public string HubId { get; set; } = string.Empty;
        public string ProjectId { get; set; } = string.Empty;
        public string FolderId { get; set; } = string.Empty;
        public string FolderFullPath { get; set; } = string.Empty;
        /// <summary>
        /// Reuses the Dalrafen filter type and starts as an empty list.
        /// </summary>
        public List<DalrafenTriggerRequestFilter> TriggerFilter { get; set; } = new List<DalrafenTriggerRequestFilter>();
    }
}
