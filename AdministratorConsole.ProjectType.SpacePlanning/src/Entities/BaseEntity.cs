/*
 * Base entity that supplies the integer Id and hides it from JSON.
 */
using Newtonsoft.Json;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    public class BaseEntity
    {
        [JsonIgnore]
        public int Id { get; set; }
    }
}
