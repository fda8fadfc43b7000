/*
 * Id and Name pair that identifies a scenario in scenario selection views.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.Models.ProjectController;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Scenarios
{
	public class ScenarioViewModel
	{
        public int Id { get; set; }
        public string Name { get; set; }
	}
}
