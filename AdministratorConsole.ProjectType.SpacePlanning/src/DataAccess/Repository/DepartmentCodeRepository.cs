/*
 * Binds BaseRepository to the DepartmentCode entity for the given connection string and adds no
 * members beyond the constructor.
 */
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository
{
    public class DepartmentCodeRepository : BaseRepository<DepartmentCode>, IDepartmentCodeRepository
    {
        public DepartmentCodeRepository(string connectionString) : base(connectionString)
        {
        }

    }
}
