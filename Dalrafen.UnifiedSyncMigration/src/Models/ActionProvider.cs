/*
 * Pairs a JSON text with a type string for one action.
 */
namespace Dalrafen.UnifiedSyncMigration.Models
{
    public class ActionProvider
    {
        public string json { get; set; }
        public string type { get; set; }
    }
}
