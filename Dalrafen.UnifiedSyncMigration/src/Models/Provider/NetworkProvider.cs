/*
 * Holds a single network path setting as a string.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class NetworkProvider
    {
        public string networkPath { get; set; }

    }
}
