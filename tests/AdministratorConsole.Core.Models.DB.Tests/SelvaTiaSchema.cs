using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Models.DB.Tests
{
    /// <summary>
    /// The SelvaTia database made from the model itself (RevitDataContext.CreateDatabase); the test
    /// fixtures that need the central database share it.
    /// </summary>
    public static class SelvaTiaSchema
    {
        public static void Create(string connectionString)
        {
            using (var context = new RevitDataContext(connectionString))
            {
                // Reading each table property enters its table in the model CreateDatabase builds.
                TablesOf(context);
                context.CreateDatabase();
            }
        }

        public static List<ITable> TablesOf(RevitDataContext context)
        {
            return typeof(IRevitDataContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ITable<>))
                .Select(p => (ITable)p.GetValue(context)).ToList();
        }
    }
}
