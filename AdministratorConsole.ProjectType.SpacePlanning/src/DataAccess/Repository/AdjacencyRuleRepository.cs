/*
 * Binds BaseRepository to the AdjacencyRule entity for the given connection string and adds no
 * members beyond the constructor.
 */
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class AdjacencyRuleRepository : BaseRepository<AdjacencyRule>, IAdjacencyRuleRepository
    {
        public AdjacencyRuleRepository(string connectionString) : base(connectionString)
        {
        }

    }
}
