namespace IntegrationEventContracts.Request
{
    /// <summary>
    /// One filter condition of a trigger; PreviousValue keeps the earlier value next to Value.
    /// </summary>
    public class DalrafenTriggerRequestFilter
    {
        public FilterType FilterType { get; set; }
        public string AttributeId { get; set; } = string.Empty;
        public string AttributeName { get; set; } = string.Empty;
        public Operator Operator { get; set; }
        public string Value { get; set; } = string.Empty;
        public string PreviousValue { get; set; } = string.Empty;
    }
}
