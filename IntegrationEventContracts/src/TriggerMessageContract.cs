/*
 * Messages sent when a trigger fires: a base record holding type, trigger id and fire time. Two
 * subclasses set the type in their constructors and add a payload, which is typed for
 * BIM360Modified and a raw string for Generic.
 */
using System.Text.Json.Serialization;

namespace IntegrationEventContracts
{
    [Serializable]
    public class TriggerMessageContract
    {
        public TriggerTypes Type { get; set; }

        public Guid TriggerId { get; set; }

        public DateTime FireDate { get; set; }
    }

    /// <summary>
    /// The aliases reuse values, so General equals Generic (0) and Forge equals BIM360Modified (1).
    /// Inserting members before them would shift these values.
    /// </summary>
    public enum TriggerTypes
    {
        Generic,
        BIM360Modified,
        Hello,
        ProjectModelUpdate,
        ProjectDocumentUpdate,
        ManualReport,

        // The names the processor uses for the same messages.
        General = Generic,
        Forge = BIM360Modified
    }

    [Serializable]
    public class ForgeTriggerMessageContract : TriggerMessageContract
    {
        public ForgeTriggerMessageContract()
        {
            Type = TriggerTypes.BIM360Modified;
        }

        public ForgeWebhookPayload? Payload { get; set; }
    }

    [Serializable]
    public class GenericTriggerMessageContract : TriggerMessageContract
    {
        public GenericTriggerMessageContract()
        {
            Type = TriggerTypes.Generic;
        }

        public string? Payload { get; set; }
    }
}
