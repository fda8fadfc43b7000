/*
 * Holds company, project and folder settings for one provider as strings.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class ProcoreProvider
    {
        public string procoreCompany { get; set; }
        public string procoreProject { get; set; }
        public string procoreFolder { get; set; }

    }
}
