/*
 * Input holding a new scenario's name, description and active flag.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class CreateScenarioModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }
}
