/*
 * A request to create a general trigger with a tenant kind, a tenant id and a callback id.
 */
namespace IntegrationEventContracts.Request
{
    public class GeneralTriggerRequest
    {
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public Guid CallbackId { get; set; }
    }
}
