using System;
using System.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Tests;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalrafenReporting.Tests
{
    [Collection("Reporting site")]
    public class FeedTests
    {
        private readonly ReportingSite _site;

        public FeedTests(ReportingSite site)
        {
            _site = site;
        }

        private JObject Read(string path, string user = "ada@example.com", string password = "s3cret")
        {
            var response = _site.Get(path, user, password);
            var body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, path + ": " + (int)response.StatusCode + " " + body);
            return JObject.Parse(body);
        }

        // The project model lists the Revit-export tables; the SpaceProgramming sets join it only
        // when the licence manager grants them, and its stand-in refuses.
        [Fact]
        public void MetadataListsTheProjectSetsWithoutTheUnlicensedOnes()
        {
            var response = _site.Get(ReportingSite.ProjectKey + "/project/$metadata", null);
            var body = response.Content.ReadAsStringAsync().Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("EntitySet Name=\"Doors\"", body);
            Assert.Contains("EntitySet Name=\"Walls\"", body);
            Assert.DoesNotContain("SpaceProgrammingRoomTypes", body);
        }

        // B1: a project table as a feed, with $filter and $select applied to its rows; columns
        // without a property of their own come as open properties.
        [Fact]
        public void ProjectFeedsFilterAndSelectTheRowsOfTheProjectDatabase()
        {
            var doors = Read(ReportingSite.ProjectKey + "/project/Doors?$filter=FireRating eq '60'&$select=UniqueId,Mark&$orderby=Mark desc");
            var rows = doors["value"].ToObject<JObject[]>();
            Assert.Equal(new[] { "D3", "D1" }, rows.Select(r => (string)r["Mark"]));
            Assert.Equal(new[] { "Mark", "UniqueId" }, rows[0].Properties().Select(p => p.Name).Where(n => !n.StartsWith("@")).OrderBy(n => n));

            var walls = Read(ReportingSite.ProjectKey + "/project/Walls?$filter=Length gt 10&$select=Mark,FinishCode");
            var wall = Assert.Single(walls["value"].ToObject<JObject[]>());
            Assert.Equal("W1", (string)wall["Mark"]);
            Assert.Equal("PT1", (string)wall["FinishCode"]);
        }

        // B1: one row by its key, and nothing for a key no row has.
        [Fact]
        public void OneRowIsReadByItsKey()
        {
            var door = Read(ReportingSite.ProjectKey + "/project/Doors('d-2')");
            Assert.Equal("D2", (string)door["Mark"]);
            Assert.Equal(1.2, (double)door["Width"]);

            Assert.Equal(HttpStatusCode.NotFound, _site.Get(ReportingSite.ProjectKey + "/project/Doors('d-9')").StatusCode);
        }

        // B1: the sets with controllers of their own read one row by its key with the project's
        // key, the key their lists take.
        [Fact]
        public void OwnControllersReadOneRowByItsKeyWithTheProjectKey()
        {
            CoreDatabase.Execute(_site.Database.ProjectConnectionString,
                "CREATE TABLE Areas (UniqueId nvarchar(100) NOT NULL PRIMARY KEY, ModelRefId int, Id bigint, Name nvarchar(100));" +
                "INSERT INTO Areas VALUES ('ar-1', 1, 401, 'Lobby');" +
                "CREATE TABLE AreaSchemes (UniqueId nvarchar(100) NOT NULL PRIMARY KEY, ModelRefId int, Id bigint, Name nvarchar(100));" +
                "INSERT INTO AreaSchemes VALUES ('as-1', 1, 402, 'Gross Building');" +
                "CREATE TABLE Sheets (UniqueId nvarchar(100) NOT NULL PRIMARY KEY, ModelRefId int, Id bigint, SheetNumber nvarchar(20));" +
                "INSERT INTO Sheets VALUES ('sh-1', 1, 403, 'A101');");

            Assert.Equal("Lobby", (string)Read(ReportingSite.ProjectKey + "/project/Areas('ar-1')")["Name"]);
            Assert.Equal("Gross Building", (string)Read(ReportingSite.ProjectKey + "/project/AreaSchemes('as-1')")["Name"]);
            Assert.Equal("A101", (string)Read(ReportingSite.ProjectKey + "/project/Sheets('sh-1')")["SheetNumber"]);
        }

        // B1: PipeMaterialTypes, a set of the project model, has its controller.
        [Fact]
        public void PipeMaterialTypesServesItsTable()
        {
            var row = Assert.Single(Read(ReportingSite.ProjectKey + "/project/PipeMaterialTypes")["value"].ToObject<JObject[]>());
            Assert.Equal("Copper", (string)row["Material"]);
        }

        // B1: ProjectTables serves any table of the project database named by the table parameter.
        [Fact]
        public void ProjectTablesServesTheNamedTable()
        {
            var rows = Read(ReportingSite.ProjectKey + "/project/ProjectTables?table=Walls&$filter=UniqueId eq 'w-2'")["value"].ToObject<JObject[]>();
            Assert.Equal("W2", (string)Assert.Single(rows)["Mark"]);

            Assert.Empty(Read(ReportingSite.ProjectKey + "/project/ProjectTables?table=Missing")["value"]);
        }

        // B6: an unknown access key, a wrong password, no credentials and a user without access
        // to the key's project are all refused before the feed is read.
        [Fact]
        public void WrongKeysAndCredentialsAreRefused()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, _site.Get("no-such-key/project/Doors").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _site.Get(ReportingSite.ProjectKey + "/project/Doors", "ada@example.com", "wrong").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _site.Get(ReportingSite.ProjectKey + "/project/Doors", null).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _site.Get(ReportingSite.ProjectKey + "/project/Doors", "bob@example.com", "pw").StatusCode);
        }

        // B3: the model metric summaries, computed from the models' metric readings as HealthServices
        // refreshes them (each model's latest reading of each metric), are served for the key's
        // project only, as a feed and by model path.
        [Fact]
        public void MetricsFeedsServeTheProjectsSummaries()
        {
            using (var context = new RevitDataContext(DatabaseConnectionStrings.DatabaseConnectionString))
            {
                foreach (var (project, path, value, day) in new[] { (_site.ProjectId, "Tower/Arch.rvt", 20.0, 1), (_site.ProjectId, "Tower/Arch.rvt", 12.0, 5), (_site.OtherProjectId, "Depot/Arch.rvt", 3.0, 5) })
                    context.RevitPerformances.InsertOnSubmit(new RevitPerformance { ProjectId = project, ModelPath = path, Operation = "Warnings", Metric = value, Created = new DateTime(2026, 1, day), ModelSize = 150, RevitUsername = "ada", RevitVersion = "2024", FromMachine = "WS1", SourceApplication = "Revit" });
                context.SubmitChanges();
            }
            var service = new ModelMetricSummaryService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            service.RebuildProjectAllModelMetricSummary(_site.ProjectId);
            service.RebuildProjectAllModelMetricSummary(_site.OtherProjectId);
            service.UpdateModelMetricSummary(null);

            var summary = Assert.Single(Read(ReportingSite.ProjectKey + "/metrics/ModelMetricSummaries")["value"].ToObject<JObject[]>());
            Assert.Equal(_site.ProjectId + "_Tower/Arch.rvt", (string)summary["Id"]);
            Assert.Equal(12.0, (double)summary["Value"]);
            Assert.Equal(150.0, (double)summary["ModelSize"]);
            var byKey = Read(ReportingSite.ProjectKey + "/metrics/ModelMetricSummaries('Tower%2FArch.rvt')");
            Assert.Equal("Warnings", (string)byKey["Metric"]);
            Assert.Equal(12.0, (double)byKey["Value"]);

            var guidance = Read(ReportingSite.ProjectKey + "/metrics/FirmMetricGuidanceSummaries")["value"].ToObject<JObject[]>();
            var row = Assert.Single(guidance);
            Assert.Equal("Warnings", (string)row["Metric"]);
            Assert.Equal(12.0, (double)row["Value"]);
        }

        // B3: a guidance summary is read by its Id, the key of its model.
        [Fact]
        public void FirmMetricGuidanceSummaryIsReadByItsId()
        {
            var row = Read(ReportingSite.ProjectKey + "/metrics/FirmMetricGuidanceSummaries(" + _site.GuidanceSummaryId + ")");
            Assert.Equal(_site.GuidanceSummaryId, (int)row["Id"]);
            Assert.Equal("Tower/Arch.rvt", (string)row["ModelPath"]);
        }

        // B4: $count on an admin feed counts its rows in the database (LINQ to SQL's COUNT_BIG).
        [Fact]
        public void AdminFeedsCountTheirRows()
        {
            var tasks = Read(ReportingSite.AdminKey + "/admin/Tasks?$count=true");
            Assert.Equal(1, (int)tasks["@odata.count"]);
        }

        // B4: the admin feeds list what the signed-in user may see, and need a key for the central
        // database.
        [Fact]
        public void AdminFeedsServeTheUsersProjectsAndTasks()
        {
            var projects = Read(ReportingSite.AdminKey + "/admin/Projects")["value"].ToObject<JObject[]>();
            Assert.Equal(ReportingSite.ProjectExternalId, (string)Assert.Single(projects)["ExternalId"]);
            Assert.Empty(Read(ReportingSite.ProjectKey + "/admin/Projects")["value"]);

            Assert.NotNull(Read(ReportingSite.AdminKey + "/admin/TaskDefinitions")["value"]);
            Assert.NotNull(Read(ReportingSite.AdminKey + "/admin/Tasks")["value"]);
        }
    }
}
