/*
 * Holds a single folder setting kept as a string.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class EgnyteProvider
    {
        public string egnyteFolder { get; set; }
    }
}
