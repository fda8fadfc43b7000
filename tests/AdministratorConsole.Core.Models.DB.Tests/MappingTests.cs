/*
 * Builds the LINQ to SQL mapping of RevitDataContext without a server and checks each table that
 * IRevitDataContext exposes. Every table must have a primary key, and every association must have
 * a target type with matching key counts on both ends.
 */
using System.Data.Linq;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace AdministratorConsole.Core.Models.DB.Tests
{
    public class MappingTests
    {
        // Every table of IRevitDataContext must carry a mapping that LINQ to SQL accepts: columns,
        // keys and both ends of each association. No server is needed to build the model.
        [Fact]
        public void EveryTableOfTheContextHasAValidMapping()
        {
            // The connection string is never opened, because building the mapping does not touch
            // the server.
            using (var context = new RevitDataContext("Data Source=127.0.0.1;Initial Catalog=SelvaTia;Integrated Security=false;User ID=sa;Password=x"))
            {
                // Tables are found by reflection as the interface's ITable<> properties.
                var tableProperties = typeof(IRevitDataContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ITable<>)).ToList();
                // This count must be raised whenever a table is added to the interface.
                Assert.Equal(123, tableProperties.Count);
                foreach (var property in tableProperties)
                {
                    var table = (ITable)property.GetValue(context);
                    var metaTable = context.Mapping.GetTable(table.ElementType);
                    Assert.True(metaTable.RowType.IdentityMembers.Count > 0, metaTable.TableName + " has no primary key");
                    foreach (var association in metaTable.RowType.Associations)
                    {
                        Assert.NotNull(association.OtherType);
                        // Each association needs as many keys on this side as on the other, or
                        // joins cannot pair them.
                        Assert.Equal(association.ThisKey.Count, association.OtherKey.Count);
                    }
                }
                // The mapping holds exactly the interface's tables and no others.
                Assert.Equal(123, context.Mapping.GetTables().Count());
            }
        }
    }
}
