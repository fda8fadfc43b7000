/*
 * Scenarios: fetch or delete one by string id, list them as ScenariosModel, and
 * SetScenariosInactive, which takes no id or project argument.
 */
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.Scenarios;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    public interface IScenarioRepository : IRepository<Scenario>
    {
        void Delete(string scenarioId);
        Scenario GetById(string scenarioId);
        IEnumerable<ScenariosModel> GetScenariosList();
        void SetScenariosInactive();
    }
}
