/*
 * A stored general trigger: its id, tenant, creation and last-fired times, and a required callback
 * id.
 */
namespace IntegrationEventContracts
{
    public class GeneralTriggerContract
    {
        public Guid ExternalId { get; set; }
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public DateTime CreatedDate { get; set; }
        public DateTime? LastFiredDate { get; set; }
        public Guid CallbackId { get; set; }
    }
}
