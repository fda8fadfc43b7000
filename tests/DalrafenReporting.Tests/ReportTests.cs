using System.IO;
using System.Linq;
using System.Net;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Tests;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalrafenReporting.Tests
{
    [Collection("Reporting site")]
    public class ReportTests
    {
        private readonly ReportingSite _site;

        public ReportTests(ReportingSite site)
        {
            _site = site;
        }

        private JObject[] Read(string path)
        {
            var response = _site.Get(path);
            var body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, path + ": " + (int)response.StatusCode + " " + body);
            return JObject.Parse(body)["value"].ToObject<JObject[]>();
        }

        // B2: a form report runs its query file (from the project's folder under "Report Query
        // Location") on the project database and keeps the rows its filter keeps, with its columns.
        [Fact]
        public void FormReportServesTheFilteredRowsOfItsQueryFile()
        {
            var folder = Path.Combine(_site.QueryFolder, ReportingSite.ProjectExternalId);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "fire-doors.xml"),
                "<ReportQuery><Query>SELECT UniqueId, Mark, FireRating FROM Doors</Query><Filter>FireRating = '60'</Filter>" +
                "<Columns><Column ColumnName=\"Mark\" Caption=\"Door\" /></Columns></ReportQuery>");

            var rows = Read(ReportingSite.FormReportKey + "/project/Reports?$orderby=Mark");

            Assert.Equal(new[] { "D1", "D3" }, rows.Select(r => (string)r["Mark"]));
            Assert.All(rows, r => Assert.Equal(ReportingSite.ProjectExternalId, (string)r["ProjectId"]));
            Assert.All(rows, r => Assert.Null(r["FireRating"]));
        }

        // B2: a project query runs on the index database and keeps the rows of the key's projects
        // that the user may see, naming each by its external id.
        [Fact]
        public void ProjectQueryServesTheRowsOfTheUsersProjects()
        {
            CoreDatabase.Execute(DatabaseConnectionStrings.DalrafenIndexingConnectionString,
                "CREATE TABLE Models (projectId int, Model nvarchar(100));" +
                "INSERT INTO Models VALUES (" + _site.ProjectId + ", 'Arch.rvt');" +
                "INSERT INTO Models VALUES (" + _site.OtherProjectId + ", 'Depot.rvt');");
            File.WriteAllText(Path.Combine(_site.QueryFolder, "models.xml"), "<ProjectQuery><Query>SELECT projectId, Model FROM Models</Query></ProjectQuery>");

            var row = Assert.Single(Read(ReportingSite.ProjectQueryKey + "/project/ProjectQuery"));

            Assert.Equal("Arch.rvt", (string)row["Model"]);
            Assert.Equal(ReportingSite.ProjectExternalId, (string)row["ProjectId"]);
            Assert.Equal("models.xml", (string)row["Report"]);
        }
    }
}
