/*
 * Scenario keyed by external id, with name, description and active flag.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class ScenarioModel
    {
        public string ExternalId { get; set; }  
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }
}
