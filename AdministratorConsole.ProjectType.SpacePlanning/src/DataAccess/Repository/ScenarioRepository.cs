/*
 * Reads, lists, deletes and deactivates scenarios in the database whose connection string the
 * caller supplies. It uses Dapper SQL inside delegates given to the base repository's Get and
 * Execute. Single scenarios are addressed by their string ExternalId. The list query joins
 * requirements on the numeric Id to count them per scenario.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
    using AdministratorConsole.ProjectType.SpacePlanning.Entities;
    using AdministratorConsole.ProjectType.SpacePlanning.Models.Scenarios;
    using Dapper;
    using System.Collections.Generic;

    public class ScenarioRepository : BaseRepository<Scenario>, IScenarioRepository
    {
        /// <summary>
        /// The connection string comes from the caller, so each instance targets whichever project
        /// database it is given.
        /// </summary>
        public ScenarioRepository(string projectDatabase) 
            : base(projectDatabase) {  }

        /// <summary>
        /// Deletes by ExternalId; a scenarioId that matches no row deletes nothing.
        /// </summary>
        public void Delete(string scenarioId)
        {
            Execute(c =>
            {
                var query = $@"DELETE FROM SpaceProgramScenario WHERE ExternalId = @ExternalId";

                c.Execute(query, new { ExternalId = scenarioId });
            });

        }

        /// <summary>
        /// Returns every scenario, with no filter or ordering.
        /// </summary>
        public IEnumerable<Scenario> GetAll()
        {
            return Get(c =>
            {
                var query = $@"
                SELECT
                        s.Id
                        , s.ExternalId
                        , s.Name
                        , s.IsActive
                        , s.CreatedBy
                        , s.CreatedDate
                        , s.Description
                FROM SpaceProgramScenario s
            ";

                return c.Query<Scenario>(query);
            });
        }

        /// <summary>
        /// Returns null when no scenario has the given ExternalId.
        /// </summary>
        public Scenario GetById(string scenarioId)
        {
            return Get<Scenario>(c =>
            {
                var query = $@"
                SELECT
                        s.Id
                        , s.ExternalId
                        , s.Name
                        , s.IsActive
                        , s.CreatedBy
                        , s.CreatedDate
                        , s.Description
                FROM SpaceProgramScenario s
                WHERE s.ExternalId = @ScenarioExternalId
            ";

                return c.QueryFirstOrDefault<Scenario>(query, new { ScenarioExternalId = scenarioId });
            });
        }

        /// <summary>
        /// Adds NoReqs, each scenario's requirement count. The subquery groups requirements by
        /// ScenarioId and skips requirements with no scenario. The LEFT JOIN keeps scenarios that
        /// have no requirements, and ISNULL turns their missing count into 0. For example, a
        /// scenario with three requirements gets 3, and one with none gets 0.
        /// </summary>
        public IEnumerable<ScenariosModel> GetScenariosList()
        {
            return Get<IEnumerable<ScenariosModel>>(c =>
            {
                var query = $@"
                SELECT
                        s.Id
                        , s.ExternalId
                        , s.Name
                        , s.IsActive
                        , s.CreatedBy
                        , s.CreatedDate
                        , s.Description
		                , ISNULL(r.NoRequirements, 0) AS NoReqs
                FROM SpaceProgramScenario s
                LEFT JOIN (
	                SELECT r.ScenarioId
			                , COUNT(*) AS NoRequirements
	                FROM SpaceProgramRequirement r
	                WHERE r.ScenarioId IS NOT NULL
	                GROUP BY r.ScenarioId					
                ) r ON s.Id = r.ScenarioId
            ";

                return c.Query<ScenariosModel>(query);
            });
        }

        /// <summary>
        /// Clears IsActive on every scenario, because the UPDATE has no WHERE clause.
        /// </summary>
        public void SetScenariosInactive()
        {
            Execute(c =>
            {
                var query = $@"UPDATE SpaceProgramScenario SET IsActive = 0";
                c.Execute(query);
            });
        }
    }
}
