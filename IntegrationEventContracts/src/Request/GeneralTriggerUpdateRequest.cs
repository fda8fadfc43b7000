/*
 * An update body for a general trigger that carries only its callback id.
 */
namespace IntegrationEventContracts.Request
{
    public class GeneralTriggerUpdateRequest
    {
        public Guid CallbackId { get; set; }
    }
}
