/*
 * Tests the space planning repositories against the shared SpacePlanningDatabase fixture,
 * inserting rows and reading them back. The fixture's seeded project holds the program settings,
 * and it is used by the settings test and for the unmatched-catalog case. The other tests write
 * under their own project ids, such as 20, 30, 40, 50 and OtherProjectId, and use fresh NewId
 * external ids, so their rows do not mix. Most repositories take no connection.
 * RoomTypeFFERequirementRepository is given the global connection string and writes requirements
 * by FFE code alone, bypassing the catalog lookup.
 */
using System;
using System.Linq;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements;
using Xunit;
using static SpacePlanning.Tests.SpacePlanningDatabase;

namespace SpacePlanning.Tests
{
    /// <summary>Project setup: settings, parameters, levels, departments and room types with their FFE requirements.</summary>
    [Collection("SpacePlanning")]
    public class ProjectSetupTests
    {
        /// <summary>
        /// The setting category that the program settings are stored under.
        /// </summary>
        private const string ProjectSetup = "SpaceProgramSetup";
        private readonly SpacePlanningDatabase _database;

        public ProjectSetupTests(SpacePlanningDatabase database)
        {
            _database = database;
        }

        [Fact]
        public void ProjectSetupGivesTheProgramSettingsAndPointsTheProjectAtACatalog()
        {
            var settings = new ProjectSettingRepository();
            // The seeded settings for the fixture's project, sorted by name so the check does not
            // depend on the order they are returned in.
            Assert.Equal(new[] { "FFECatalog", "IsRoomRequirementOneToOne", "OnlyCoordinatorsAllowed", "RoomTypeAreaEnforcement", "Units" },
                settings.Get(SpacePlanningDatabase.ProjectId, ProjectSetup).Select(s => s.Name).OrderBy(n => n));
            Assert.Equal("Imperial", settings.Get("Units", SpacePlanningDatabase.ProjectId, ProjectSetup).Value);
            // Lookups are scoped by category too, so the same name under another category gives
            // null.
            Assert.Null(settings.Get("Units", SpacePlanningDatabase.ProjectId, "Another Category"));

            // The project's FFECatalog setting holds a catalog's ExternalId. GetActiveFFECatalog
            // resolves the catalog through that value.
            var catalog = new FFECatalog { ExternalId = NewId(), Name = "Project Catalog", IsActive = true };
            new FFECatalogRepository().Insert(catalog);
            var setting = settings.Get("FFECatalog", SpacePlanningDatabase.ProjectId, ProjectSetup);
            setting.Value = catalog.ExternalId;
            settings.Update(setting);

            Assert.Equal("Project Catalog", settings.GetActiveFFECatalog(SpacePlanningDatabase.ProjectId).Name);
        }

        [Fact]
        public void ParametersAndRoomTypeValuesAreKeptPerProject()
        {
            // Its own project id, so the parameter lists checked below hold only what this test
            // adds.
            const int projectId = 20;
            var parameters = new ParametersRepository();
            var roomTypes = new RoomTypeRepository();
            Assert.Contains(parameters.GetCategories(), c => c.Id == (int)ParametersCategory.RoomType && c.Name == "RoomType");

            var seats = new Parameter { ExternalId = NewId(), ProjectId = projectId, ParametersCategoryId = (int)ParametersCategory.RoomType, Name = "Seats", DataType = "Integer", Ordinal = 2 };
            var total = new Parameter { ExternalId = NewId(), ProjectId = projectId, ParametersCategoryId = (int)ParametersCategory.RoomType, Name = "Total", DataType = "Number", Ordinal = 1, IsCalculatedParameter = true, Formula = "[Seats] * 2" };
            parameters.InsertParameter(seats);
            parameters.InsertParameter(total);
            // Parameters are listed by Ordinal, not by insert order: Total (1) comes before Seats
            // (2).
            Assert.Equal(new[] { "Total", "Seats" }, parameters.GetParameters(projectId).Select(p => p.Name));
            // Element reports the name of the parameter's category.
            Assert.Equal("RoomType", parameters.GetParameterByExternalId(seats.ExternalId).Element);

            total.Formula = "[Seats] * 3";
            parameters.UpdateParameter(total);
            Assert.Equal("[Seats] * 3", parameters.GetParameter(total.Id).Formula);

            var office = new RoomType { ExternalId = NewId(), Name = "Office", ProjectId = projectId, Area = 120, GrossFactor = 1.2m, Occupancy = 1 };
            roomTypes.Insert(office);
            // No value exists for a room type and parameter pair until one is inserted.
            Assert.Null(parameters.GetRoomTypeParameter(office.Id, seats.Id));
            parameters.InsertRoomTypeParameter(office.Id, seats.Id, "4");
            // Update replaces the stored value, so 4 becomes 6.
            parameters.UpdateRoomTypeParameter(office.Id, seats.Id, "6");
            Assert.Equal("6", parameters.GetRoomTypeParameter(office.Id, seats.Id).Value);

            var forRoomType = parameters.GetParametersForRoomType(projectId, office.Id).ToList();
            Assert.Equal("6", forRoomType.Single(p => p.Name == "Seats").Value);
            // The calculated Total has no stored value for this room type, so its Value is null.
            Assert.Null(forRoomType.Single(p => p.Name == "Total").Value);
            // The room type repository's view of the parameters reads the same stored value.
            Assert.Equal("6", roomTypes.GetParameters(projectId).Single(p => p.Name == "Seats").Value);

            // The room type values are removed first, then the parameter itself.
            parameters.DeleteRoomTypeParameters(seats.Id);
            Assert.Null(parameters.GetRoomTypeParameter(office.Id, seats.Id));
            parameters.Delete(seats);
            Assert.Equal(new[] { "Total" }, parameters.GetParameters(projectId).Select(p => p.Name));
        }

        [Fact]
        public void LevelsAreListedInOrdinalOrder()
        {
            const int projectId = 30;
            var levels = new LevelRepository();
            var upper = new Level { ExternalId = NewId(), ProjectId = projectId, Name = "Level 2", Ordinal = 2, TotalArea = 900 };
            var ground = new Level { ExternalId = NewId(), ProjectId = projectId, Name = "Level 1", Ordinal = 1, TotalArea = 1000 };
            levels.InsertLevel(upper);
            levels.InsertLevel(ground);
            // Listed by Ordinal: Level 1 comes first even though Level 2 was inserted first.
            Assert.Equal(new[] { "Level 1", "Level 2" }, levels.GetLevels(projectId).Select(l => l.Name));

            upper.TotalArea = 950;
            levels.UpdateLevel(upper);
            // TotalArea is a decimal, hence 950m.
            Assert.Equal(950m, levels.GetLevel(upper.Id).TotalArea);

            levels.Delete(ground);
            Assert.Equal(new[] { "Level 2" }, levels.GetLevels(projectId).Select(l => l.Name));
        }

        [Fact]
        public void DepartmentsNestUnderTheirParent()
        {
            const int projectId = 40;
            var departments = new DepartmentRepository();
            var clinical = new Department { ExternalId = NewId(), ProjectId = projectId, Name = "Clinical", Color = "#FF0000", IsActive = true };
            departments.Insert(clinical);
            var imaging = new Department { ExternalId = NewId(), ProjectId = projectId, Name = "Imaging", Color = "#00FF00", IsActive = true, ParentId = clinical.Id, ParentExternalId = clinical.ExternalId };
            departments.Insert(imaging);

            var stored = departments.GetDepartments(projectId).ToList();
            // The parent is listed before its child.
            Assert.Equal(new[] { "Clinical", "Imaging" }, stored.Select(d => d.Name));
            Assert.Equal(clinical.Id, stored.Single(d => d.Name == "Imaging").ParentId);

            imaging.TargetArea = 500;
            imaging.IsTargetArea = true;
            departments.Update(imaging);
            Assert.Equal(500m, departments.GetByExternalId(imaging.ExternalId).TargetArea);

            // After the delete, a lookup by ExternalId gives null rather than throwing.
            departments.Delete(imaging);
            Assert.Null(departments.GetByExternalId(imaging.ExternalId));
        }

        [Fact]
        public void RoomTypeFFERequirementsComeFromTheProjectCatalog()
        {
            // A project apart from the seeded one, so the catalog chosen here leaves the main
            // project's FFECatalog setting alone.
            const int projectId = SpacePlanningDatabase.OtherProjectId;
            var roomTypes = new RoomTypeRepository();
            var items = new FFECatalogItemRepository();

            var catalog = new FFECatalog { ExternalId = NewId(), Name = "Clinic Catalog", IsActive = true };
            new FFECatalogRepository().Insert(catalog);
            var bed = new FFECatalogItem { ExternalId = NewId(), FFECatalogId = catalog.Id, Name = "Bed", Category = "Medical", Subcategory = "Beds", FFECode = "BED-50", ItemCode = "B1", Family = "Bed", IsModeled = true };
            items.Insert(bed);
            // Writes the project's FFECatalog setting straight into ProjectSetting, looking up the
            // category id by its name.
            _database.Execute("INSERT INTO ProjectSetting (ProjectId, CategoryId, Name, Value) SELECT @ProjectId, Id, 'FFECatalog', @Catalog FROM ProjectSettingCategory WHERE Name = 'SpaceProgramSetup'",
                new { ProjectId = projectId, Catalog = catalog.ExternalId });

            var ward = new RoomType { ExternalId = NewId(), Name = "Ward", ProjectId = projectId, Area = 30, Code = "WRD" };
            var bay = new RoomType { ExternalId = NewId(), Name = "Bay", ProjectId = projectId, Area = 20 };
            roomTypes.Insert(ward);
            roomTypes.Insert(bay);
            // Room types are listed by name: Bay comes before Ward.
            Assert.Equal(new[] { "Bay", "Ward" }, roomTypes.GetRoomTypes(projectId).Select(r => r.Name));
            Assert.Equal("WRD", roomTypes.GetByExternalId(ward.ExternalId).Code);

            // A requirement names its catalog item by ExternalId. The item's name, category and
            // FFE code are then read from the catalog.
            roomTypes.InsertFFERequirement(ward.ExternalId, new CreateRoomTypeFFERequirementRequestModel { FFEItemId = bed.ExternalId, Quantity = 2 });
            var requirement = roomTypes.GetFFERequirements(ward.ExternalId).Single();
            Assert.Equal(("Bed", "Medical", 2), (requirement.Item, requirement.Category, requirement.Quantity));
            Assert.Equal("BED-50", items.GetByRoomTypeId(ward.ExternalId).Single().FFECode);
            Assert.Equal(new[] { ("Ward", "BED-50", "No") }, roomTypes.GetRoomTypeFFEItems(projectId).Select(i => (i.RoomType, i.FFEItem, i.IsModeled)));

            // The requirement belongs to Ward, so a delete under Bay leaves it in place.
            roomTypes.DeleteRoomTypeFFEITem(bay.ExternalId, requirement.ExternalId);
            Assert.Single(roomTypes.GetFFERequirements(ward.ExternalId));
            roomTypes.DeleteRoomTypeFFEITem(ward.ExternalId, requirement.ExternalId);
            Assert.Empty(roomTypes.GetFFERequirements(ward.ExternalId));

            roomTypes.InsertFFERequirement(bay.ExternalId, new CreateRoomTypeFFERequirementRequestModel { FFEItemId = bed.ExternalId, Quantity = 1 });
            Assert.Equal(bay.Id, items.GetByProjectId(projectId).Single().RoomTypeId);
            // Clearing the seeded project's requirements leaves those of OtherProjectId.
            items.CleanRoomTypeFFERequirements(SpacePlanningDatabase.ProjectId);
            Assert.Single(items.GetByProjectId(projectId));
            items.CleanRoomTypeFFERequirements(projectId);
            Assert.Empty(items.GetByProjectId(projectId));
        }

        [Fact]
        public void ARequirementWhoseCodeHasNoCatalogItemIsStillFound()
        {
            var roomTypes = new RoomTypeRepository();
            // Project 50 has no catalog setting at all.
            var store = new RoomType { ExternalId = NewId(), Name = "Store", ProjectId = 50, Area = 8 };
            roomTypes.Insert(store);
            var shelf = new RoomTypeFFERequirement { ExternalId = NewId(), RoomTypeId = store.Id, FFECode = "SHELF-NONE", Quantity = 3 };
            // Stored by FFE code only, with no catalog item holding that code.
            new RoomTypeFFERequirementRepository(AdministratorConsole.Core.Globals.DatabaseConnectionStrings.DatabaseConnectionString).Insert(shelf);

            var found = roomTypes.GetFFERequirement(shelf.ExternalId);

            // The null-conditional reads make a missing requirement fail the check as (null, null)
            // rather than throw.
            Assert.Equal(("SHELF-NONE", 3), (found?.FFECode, found?.Quantity));
        }

        [Fact]
        public void ARequirementWhoseCodeIsOnlyInACatalogTheProjectDidNotSelectIsListedAsUnmatched()
        {
            var roomTypes = new RoomTypeRepository();
            var otherCatalog = new FFECatalog { ExternalId = NewId(), Name = "Unselected Catalog", IsActive = true };
            new FFECatalogRepository().Insert(otherCatalog);
            // The code DESK-60 exists only in a catalog that no project setting points to.
            new FFECatalogItemRepository().Insert(new FFECatalogItem { ExternalId = NewId(), FFECatalogId = otherCatalog.Id, Name = "Desk", Category = "Furniture", FFECode = "DESK-60" });
            var office = new RoomType { ExternalId = NewId(), Name = "Office", ProjectId = SpacePlanningDatabase.ProjectId, Area = 12 };
            roomTypes.Insert(office);
            new RoomTypeFFERequirementRepository(AdministratorConsole.Core.Globals.DatabaseConnectionStrings.DatabaseConnectionString)
                .Insert(new RoomTypeFFERequirement { ExternalId = NewId(), RoomTypeId = office.Id, FFECode = "DESK-60", Quantity = 2 });

            // A code not found in the project's selected catalog gives the item name "Unmatched".
            Assert.Equal(new[] { ("DESK-60", "Unmatched", 2) }, roomTypes.GetFFERequirements(office.ExternalId).Select(r => (r.FFECode, r.Item, r.Quantity)));
            // The same requirement read through the catalog item repository has an empty name.
            Assert.Equal(new[] { ("DESK-60", "", 2) }, new FFECatalogItemRepository().GetByRoomTypeId(office.ExternalId).Select(r => (r.FFECode, r.Name, r.Quantity)));
        }
    }
}
