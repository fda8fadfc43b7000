/*
 * Scenario selection state: the active scenario and the scenarios offered. Neither property is
 * initialized, so both stay null until they are assigned.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Scenarios
{
    public class ScenariosViewModel
    {
        public ScenarioViewModel ActiveScenario { get; set; }

        public List<ScenarioViewModel> AvailableScenarios { get; set; }
    }
}
