using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Models.DB.Tests
{
    /// <summary>
    /// The SelvaTia database made as the sites make it (SelvaTiaSetup.CreateDatabase: the model's
    /// tables, then SelvaTia.sql); the test fixtures that need the central database share it.
    /// </summary>
    public static class SelvaTiaSchema
    {
        public static void Create(string connectionString)
        {
            SelvaTiaSetup.CreateDatabase(connectionString);
        }
    }
}
