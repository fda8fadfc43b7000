/*
 * Id and Name pair that lists a scenario in program views.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram
{
    public class ScenarioViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
