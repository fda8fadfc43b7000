/*
 * Empty model with only a parameterless constructor and no members.
 */
namespace Dalrafen.UnifiedSyncMigration.Models
{
    public class Project
    {

        public Project()
        {
        }


    }
}
