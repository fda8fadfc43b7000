namespace IntegrationEventContracts.Request
{
    /// <summary>
    /// Request to create a Dalrafen trigger, scoped by hub, project and folder with a filter list.
    /// </summary>
    public class DalrafenTriggerRequest
    {
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public TriggerTypes TriggerType { get; set; }
        public LogicalOperator FilterLogicalOperator { get; set; }
        public bool IsProjectSpecific { get; set; }
        public string HubId { get; set; } = string.Empty;
        public string ProjectId { get; set; } = string.Empty;
        public string FolderId { get; set; } = string.Empty;
        public string FolderFullPath { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list, so a request without filters still has a usable list.
        /// </summary>
        public List<DalrafenTriggerRequestFilter> TriggerFilter { get; set; } = new List<DalrafenTriggerRequestFilter>();
    }

    /// <summary>
    /// Decides how the filters in a trigger's list are combined.
    /// </summary>
    public enum LogicalOperator
    {
        OR,
        AND
    }
}
