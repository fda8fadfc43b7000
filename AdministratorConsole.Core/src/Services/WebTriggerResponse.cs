/*
 * Plain holder pairing an external identifier with a trigger type string.
 */
namespace AdministratorConsole.Core.Services
{
    public class WebTriggerResponse
    {
        public string ExternalId { get; set; }

        public string TriggerType { get; set; }
    }
}
