/*
 * Plain project record with an integer Id and an ExternalId. It has no Table attribute and no
 * BaseEntity base.
 */
using Newtonsoft.Json;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    public class Project
    {
        public string ExternalId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
