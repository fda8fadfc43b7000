/*
 * Holds string settings for one provider: hub, project, sourceFolder and extractRevitFiles.
 */
namespace Dalrafen.UnifiedSyncMigration.Models.Provider
{
    public class AccProvider
    {
        public string hub { get; set; }
        public string project { get; set; }
        public string sourceFolder { get; set; }
        public string extractRevitFiles { get; set; }

    }
}
