/*
 * Project record deserialized from the project list; ArchiveProject uses only its Id.
 */
namespace DalrafenAdmin.Models
{
    public class DalrafenProject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Database { get; set; }
    }
    
}
