/*
 * Declares two repositories bound to the main database's shared connection string. Both are typed
 * to the Terminology entity and add no members beyond their constructors.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Dapper;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess
{
    public class TerminologyRepository : BaseRepository<Terminology>
    {
        public TerminologyRepository() : base(DatabaseConnectionStrings.DatabaseConnectionString)
        {

        }
    }

    public class TypeCodeRepository : BaseRepository<Terminology>
    {
        public TypeCodeRepository() : base(DatabaseConnectionStrings.DatabaseConnectionString)
        {

        }
    }
}
