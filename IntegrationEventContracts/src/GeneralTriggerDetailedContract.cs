/*
 * A general trigger with the same six fields as the stored general contract, and no filter or
 * scope.
 */
namespace IntegrationEventContracts
{
    public class GeneralTriggerDetailedContract
    {
        public Guid ExternalId { get; set; }
        public TenantTypes TenantType { get; set; }
        public string TenantId { get; set; } = string.Empty;
        public DateTime CreatedDate { get; set; }
        public DateTime? LastFiredDate { get; set; }
        public Guid CallbackId { get; set; }
    }
}
