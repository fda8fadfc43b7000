/*
 * Scenario entity extended with an integer NoReqs count.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models.Scenarios
{
    public class ScenariosModel : AdministratorConsole.ProjectType.SpacePlanning.Entities.Scenario
    {
        public int NoReqs { get; set; }
    }
}
