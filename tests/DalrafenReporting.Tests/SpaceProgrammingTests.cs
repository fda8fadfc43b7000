using System.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Tests;
using DalrafenReporting.Controllers;
using Xunit;

namespace DalrafenReporting.Tests
{
    /// <summary>
    /// B5 from behind the licence check: the licence manager refuses, so ODataConfig leaves the
    /// SpaceProgramming sets out of the project model and no route reaches them; their controllers
    /// are called as the licensed route would call them, over the fixture's databases.
    /// </summary>
    [Collection("Reporting site")]
    public class SpaceProgrammingTests
    {
        private readonly ReportingSite _site;

        public SpaceProgrammingTests(ReportingSite site)
        {
            _site = site;
        }

        // The measured spaces are read from the project's own database, with their model's name.
        [Fact]
        public void ActualsFeedServesTheSpacesOfTheProjectDatabase()
        {
            CoreDatabase.Execute(_site.Database.ProjectConnectionString,
                "INSERT INTO SpaceProgramActualSpace (ExternalId, CADIdentifier, ActualArea, ModelRefId) VALUES ('a-1', 'Room 101', 240.5, 1)");

            var space = Assert.Single(new SpaceProgrammingActualsController().Get(ReportingSite.ProjectKey).ToList());
            Assert.Equal("Room 101", space.CADIdentifier);
            Assert.Equal("Arch.rvt", space.ModelName);
        }

        // The room types' FFE requirements come with the items of the catalog that the project's
        // setting names; while the setting is empty, as 031 seeds it, the feed is empty.
        [Fact]
        public void FFERequirementFeedServesTheItemsOfTheProjectsCatalog()
        {
            Assert.Empty(new SpaceProgrammingFFERequirementController().Get(ReportingSite.ProjectKey));

            CoreDatabase.Execute(DatabaseConnectionStrings.DatabaseConnectionString,
                "INSERT INTO SpaceProgramFFECatalog (ExternalId, Name) VALUES ('cat-1', 'Office');" +
                "INSERT INTO SpaceProgramFFECatalogItem (ExternalId, FFECatalogId, Name, FFECode, ItemCode) SELECT 'item-1', Id, 'Desk', 'DSK', 'D-100' FROM SpaceProgramFFECatalog WHERE ExternalId = 'cat-1';" +
                "INSERT INTO SpaceProgramRoomType (ExternalId, Name, ProjectId, Area) VALUES ('rt-1', 'Office', " + _site.ProjectId + ", 12);" +
                "INSERT INTO SpaceProgramRoomTypeFFERequirement (ExternalId, RoomTypeId, FFECode, Quantity, IsModeled) SELECT 'req-1', Id, 'DSK', 2, 1 FROM SpaceProgramRoomType WHERE ExternalId = 'rt-1';" +
                "UPDATE ProjectSetting SET Value = 'cat-1' WHERE Name = 'FFECatalog' AND ProjectId = " + _site.ProjectId);

            var requirement = Assert.Single(new SpaceProgrammingFFERequirementController().Get(ReportingSite.ProjectKey).ToList());
            Assert.Equal("rt-1", requirement.RoomTypeId);
            Assert.Equal("D-100", requirement.ItemCode);
            Assert.Equal(2, requirement.RequiredQuantity);

            // By its id, with the key's project's requirements only: another project's, of the
            // same catalog, is not served.
            CoreDatabase.Execute(DatabaseConnectionStrings.DatabaseConnectionString,
                "INSERT INTO SpaceProgramRoomType (ExternalId, Name, ProjectId, Area) VALUES ('rt-2', 'Office', " + _site.OtherProjectId + ", 12);" +
                "INSERT INTO SpaceProgramRoomTypeFFERequirement (ExternalId, RoomTypeId, FFECode, Quantity, IsModeled) SELECT 'req-2', Id, 'DSK', 5, 1 FROM SpaceProgramRoomType WHERE ExternalId = 'rt-2'");
            Assert.Equal("rt-1", new SpaceProgrammingFFERequirementController().Get("req-1", ReportingSite.ProjectKey).Queryable.Single().RoomTypeId);
            Assert.Empty(new SpaceProgrammingFFERequirementController().Get("req-2", ReportingSite.ProjectKey).Queryable);
        }

        // A department and a requirement are read by their ids with the key their lists take.
        [Fact]
        public void DepartmentsAndRequirementsAreReadByTheirIdsWithTheProjectKey()
        {
            CoreDatabase.Execute(DatabaseConnectionStrings.DatabaseConnectionString,
                "INSERT INTO SpaceProgramDepartment (ExternalId, ProjectId, Name, DepartmentCode) VALUES ('dep-1', " + _site.ProjectId + ", 'Radiology', 'RAD')");
            CoreDatabase.Execute(_site.Database.ProjectConnectionString,
                "INSERT INTO SpaceProgramRequirement (ExternalId, RoomTypeId, NoRooms, Area, CreatedDate) VALUES ('preq-1', 0, 3, 25, '2026-01-05')");

            Assert.Equal("Radiology", new SpaceProgrammingDepartmentsController().Get("dep-1", ReportingSite.ProjectKey).Queryable.Single().Name);
            Assert.Equal(3, new SpaceProgrammingRequirementsController().Get("preq-1", ReportingSite.ProjectKey).Queryable.Single().NoRooms);
        }
    }
}
