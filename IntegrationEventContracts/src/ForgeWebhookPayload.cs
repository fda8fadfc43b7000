namespace IntegrationEventContracts
{
    /// <summary>
    /// Body of a Forge webhook callback; property names follow the JSON field names directly.
    /// payload is the event's own object, kept as it came.
    /// </summary>
    public class ForgeWebhookPayload
    {
        public string? version { get; set; }
        public string? resourceUrn { get; set; }
        public Hook? hook { get; set; }
        public object? payload { get; set; }
    }
}
