/*
 * Holds a single folder setting kept as a string.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class DropBoxProvider
    {
        public string dropboxFolder { get; set; }
    }
}
