/*
 * Exercises the space-planning repositories against the shared test database. One test takes an
 * FFE catalog and its items through insert, read, update and delete, and the other does the same
 * for room type and department codes. Both run in the "SpacePlanning" collection, so they share
 * the database that SpacePlanningDatabase builds once. Each record gets a fresh GUID-based id, so
 * repeated runs do not collide.
 */
using System;
using System.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Xunit;
using static SpacePlanning.Tests.SpacePlanningDatabase;

namespace SpacePlanning.Tests
{
    /// <summary>Server setup: FFE catalogs with their items, and the room type and department code lists.</summary>
    [Collection("SpacePlanning")]
    public class ServerSetupTests
    {
        [Fact]
        public void FFECatalogWithItemsIsCreatedReadUpdatedAndDeleted()
        {
            // The catalog repositories are built without a connection string, unlike the code
            // repositories in the second test, which are handed the static main-database string.
            var catalogs = new FFECatalogRepository();
            var items = new FFECatalogItemRepository();
            var catalog = new FFECatalog { ExternalId = NewId(), Name = "Furniture", IsActive = true };
            catalogs.Insert(catalog);
            // Items link to catalog.Id as it stands after Insert, while every lookup below goes by
            // ExternalId.
            var chair = new FFECatalogItem { ExternalId = NewId(), FFECatalogId = catalog.Id, Name = "Chair", Category = "Seating", Subcategory = "Task", FFECode = "CH-1", ItemCode = "1001", Family = "Chair-Task", IsModeled = true };
            var desk = new FFECatalogItem { ExternalId = NewId(), FFECatalogId = catalog.Id, Name = "Desk", Category = "Tables", Subcategory = "Work", FFECode = "DK-1", ItemCode = "2001", Family = "Desk", IsModeled = false };
            items.Insert(chair);
            items.Insert(desk);

            Assert.Equal("Furniture", catalogs.GetById(catalog.ExternalId).Name);
            // The codes are sorted before comparing, so the check does not depend on the order in
            // which GetItemsByCatalogId returns rows.
            Assert.Equal(new[] { "CH-1", "DK-1" }, items.GetItemsByCatalogId(catalog.ExternalId).Select(i => i.FFECode).OrderBy(c => c));
            // The categories are expected as the two Category values of the inserted items,
            // Seating then Tables, compared in the returned order with no sorting.
            Assert.Equal(new[] { "Seating", "Tables" }, catalogs.GetCategories(catalog.ExternalId).Select(c => c.Name));

            desk.Name = "Standing Desk";
            items.Update(desk);
            Assert.Equal("Standing Desk", items.GetById(desk.ExternalId).Name);

            items.Delete(chair.ExternalId);
            Assert.Null(items.GetById(chair.ExternalId));
            Assert.Single(items.GetItemsByCatalogId(catalog.ExternalId));

            // Deleting the items by catalog must leave the catalog itself in place, which is
            // checked before the catalog is deleted.
            items.DeleteItemsByCatalogId(catalog.ExternalId);
            Assert.Empty(items.GetItemsByCatalogId(catalog.ExternalId));
            Assert.NotNull(catalogs.GetById(catalog.ExternalId));
            catalogs.Delete(catalog.ExternalId);
            Assert.Null(catalogs.GetById(catalog.ExternalId));
        }

        [Fact]
        public void TypeCodesAreCreatedListedUpdatedAndDeleted()
        {
            var roomTypeCodes = new RoomTypeCodeRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            var departmentCodes = new DepartmentCodeRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            // A random suffix keeps Code from repeating across runs against the shared database.
            var office = new RoomTypeCode { Code = "OFF-" + NewId(), Description = "Office" };
            var admin = new DepartmentCode { Code = "ADM-" + NewId(), Description = "Administration" };
            roomTypeCodes.Insert(office);
            departmentCodes.Insert(admin);

            Assert.Contains(roomTypeCodes.GetAll(), c => c.Code == office.Code && c.Description == "Office");
            // Room type and department codes are kept apart, so a code inserted as a room type
            // must not appear among the departments.
            Assert.DoesNotContain(departmentCodes.GetAll(), c => c.Code == office.Code);

            admin.Description = "Admin";
            departmentCodes.Update(admin);
            Assert.Equal("Admin", departmentCodes.GetById(admin.Id).Description);

            // Delete here takes the entity, whereas the catalog repositories above delete by
            // ExternalId.
            roomTypeCodes.Delete(office);
            departmentCodes.Delete(admin);
            Assert.Null(roomTypeCodes.GetById(office.Id));
            Assert.Null(departmentCodes.GetById(admin.Id));
        }
    }
}
