/*
 * Drives the plug-in's pages through ConsolePages, which hosts the console site in-process. Each
 * test seeds data directly through a controller or service and reads the rendered page. It then
 * posts the form that page renders with a few fields overridden, and checks both the database and
 * the page shown afterwards. All tests share the "SpacePlanning site" collection, so one test's
 * data stays visible to the others, and the checks look for contained values rather than exact
 * lists.
 */
using System.IO;
using System.Linq;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using ClosedXML.Excel;
using Xunit;

namespace SpacePlanning.Web.Tests
{
    /// <summary>
    /// The plug-in's pages through the console's own view engine (its site hosted in-process, the signed-in user set
    /// behind the licence check): rows shown, and forms posted with the fields the pages render.
    /// </summary>
    [Collection("SpacePlanning site")]
    public class PagesTests
    {
        private readonly SpacePlanningSite _site;
        private readonly ConsolePages _pages;
        /// <summary>
        /// Page routes take the project's ExternalId, while the repositories below are queried by
        /// its numeric Id.
        /// </summary>
        private string Id => _site.Project.ExternalId;

        public PagesTests(SpacePlanningSite site) { _site = site; _pages = site.Pages; }

        /// <summary>
        /// A failing status reports the redirect target and the body in the assertion message.
        /// </summary>
        private Page Get(string url)
        {
            var page = _pages.Get(url);
            Assert.True(page.Status == 200, url + ": " + page.Status + " " + page.Location + " " + page.Text);
            return page;
        }

        [Fact]
        public void ServerSetupPagesShowCatalogsAndCodesAndAddACode()
        {
            // Seeding calls controller actions directly instead of going through HTTP, so only the
            // requests that follow exercise routing and views.
            _site.Controller().FFECatalogsAddNewPartial(new FFECatalog { Name = "Lab Furniture", IsActive = true });
            _site.Controller().TypeCodesDepartmentCodesAddNewPartial(new DepartmentCode { Code = "LAB", Description = "Laboratories" });

            Assert.Contains("value=\"Lab Furniture\"", Get("/SpacePlanning/FFECatalogs").Text);
            var codes = Get("/SpacePlanning/TypeCodes");
            Assert.Contains("value=\"Laboratories\"", codes.Text);

            // Form collects every field the page renders, including hidden ones, and overrides
            // only Code and Description, so the post carries what a browser would send.
            var added = _pages.Post("/SpacePlanning/TypeCodesRoomTypeCodesAddNewPartial",
                codes.Form("/SpacePlanning/TypeCodesRoomTypeCodesAddNewPartial", "Code", "WC", "Description", "Washroom"));

            Assert.Equal(200, added.Status);
            // Success is confirmed in the database, not only by the 200 status.
            Assert.Contains(new RoomTypeCodeRepository(AdministratorConsole.Core.Globals.DatabaseConnectionStrings.DatabaseConnectionString).GetAll(), c => c.Code == "WC");
            Assert.Contains("value=\"Washroom\"", Get("/SpacePlanning/TypeCodes").Text);
        }

        [Fact]
        public void ProjectSetupPagesShowDepartmentsAndRoomTypesAndAddALevel()
        {
            var departments = "http://127.0.0.1/SpacePlanning/Departments/" + Id;
            // The controller is given the Departments page as its referrer. Name and Color are
            // passed wrapped in double quotes, and the page check below looks only for Radiology
            // inside them.
            _site.Controller(referrer: departments).CreateDepartmentPartial(new Department { Name = "\"Radiology\"", Color = "\"#0000ff\"", IsActive = true });
            // The FormCollection mirrors a posted room type form, with Id "-1" and an empty Code.
            _site.Controller().AddEditRoomTypes(new System.Web.Mvc.FormCollection { { "ExternalId", Id }, { "Id", "-1" }, { "Name", "Scanner Room" }, { "Area", "40" }, { "GrossFactor", "1" }, { "Occupancy", "2" }, { "Code", "" } });

            Assert.Contains("Radiology", Get("/SpacePlanning/Departments/" + Id).Text);
            Assert.Contains("Scanner Room", Get("/SpacePlanning/RoomTypes/" + Id).Text);

            var levels = Get("/SpacePlanning/Levels/" + Id);
            var saved = _pages.Post("/SpacePlanning/InsertLevel", levels.Form("/SpacePlanning/InsertLevel", "Name", "Mezzanine", "TotalArea", "500", "NetSquareFeet", "450"));

            // InsertLevel answers with a redirect, and its Location is fetched below to see the
            // new row listed.
            Assert.Equal(302, saved.Status);
            // NetSquareFeet is read back as a decimal and must equal the posted 450.
            Assert.Equal(450m, new LevelRepository().GetLevels(_site.Project.Id).Single(l => l.Name == "Mezzanine").NetSquareFeet);
            Assert.Contains("<td>Mezzanine</td>", Get(saved.Location).Text);
        }

        [Fact]
        public void ProgramPagesShowRequirementsAndScenariosAndAddAScenario()
        {
            // The program service is fetched by the project's ExternalId, and the requirement and
            // scenario are added through it rather than through pages.
            var program = AdministratorConsole.ProjectType.SpacePlanning.Helpers.ProjectProgramServiceHelper.GetProgramServiceInstance(Id);
            _site.Controller().AddEditRoomTypes(new System.Web.Mvc.FormCollection { { "ExternalId", Id }, { "Id", "-1" }, { "Name", "Recovery Bay" }, { "Area", "30" }, { "GrossFactor", "1" }, { "Occupancy", "4" }, { "Code", "" } });
            var ward = new RoomTypeRepository().GetRoomTypes(_site.Project.Id).Single(r => r.Name == "Recovery Bay");
            program.AddRequirement(new Requirement { RoomTypeId = ward.Id, NoRooms = 12, Area = 30, CreatedBy = "test" });
            program.InsertScenario(new Scenario { Name = "Plan East", Description = "Two bays", CreatedBy = "test" });

            var requirements = Get("/SpacePlanning/Program/" + Id);
            Assert.Contains("value=\"12\"", requirements.Text);
            // The requirement's room type must be preselected in its dropdown, matched by the room
            // type's numeric Id.
            Assert.Matches("<option value=\"" + ward.Id + "\" selected=\"selected\">Recovery Bay</option>", requirements.Text);
            var scenarios = Get("/SpacePlanning/Scenarios/" + Id);
            Assert.Contains("value=\"Plan East\"", scenarios.Text);

            var added = _pages.Post("/SpacePlanning/ScenariosAddNewPartial", scenarios.Form("/SpacePlanning/ScenariosAddNewPartial", "Name", "Plan West", "Description", "One bay"));

            Assert.Equal(200, added.Status);
            Assert.Contains(program.GetScenarios(), s => s.Name == "Plan West");
            Assert.Contains("value=\"Plan West\"", Get("/SpacePlanning/Scenarios/" + Id).Text);
        }

        [Fact]
        public void TheProgramExportDownloadsAndTheImportWizardTakesItsUpload()
        {
            _site.Controller().InsertLevel(new System.Web.Mvc.FormCollection { { "ExternalId", Id }, { "Id", "-1" }, { "Name", "Basement" }, { "NetSquareFeet", "90" }, { "RevitLevel", "B1" }, { "Ordinal", "0" }, { "TotalArea", "100" } });
            var wizard = Get("/SpacePlanning/ImportExport/" + Id);
            // The export link is taken from the wizard page's href.
            var link = System.Text.RegularExpressions.Regex.Match(wizard.Text, "href=\"([^\"]*ExportProgramData[^\"]*)\"").Groups[1].Value;

            // The link is HTML-decoded because attribute values encode & as &amp;.
            var export = _pages.Get(System.Web.HttpUtility.HtmlDecode(link));

            Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", export.ContentType);
            // Only the end of the file name is checked.
            Assert.Contains("Planning Project.xlsx", export.Disposition);
            // The body is saved to a file so that ClosedXML can open it and the same bytes can be
            // uploaded next.
            var file = Path.Combine(_site.NewFolder(), "program.xlsx");
            File.WriteAllBytes(file, export.Body);
            using (var book = new XLWorkbook(file))
                Assert.Contains(book.Worksheet("Levels").RowsUsed(), r => r.Cells().Any(c => c.GetString() == "Basement"));

            Assert.Contains("name=\"ucProgramImport\"", wizard.Text);
            // Upload posts the file under ucProgramImport, the input name checked just above. The
            // Step1 post follows in the same session, which PageHost keeps across requests.
            Assert.Equal(200, _pages.Upload("/SpacePlanning/UploadProgram", "ucProgramImport", file).Status);
            // Calling Form with no overrides posts the step-one form exactly as rendered.
            var next = _pages.Post("/SpacePlanning/Step1UploadSpreadsheet", wizard.Form("/SpacePlanning/Step1UploadSpreadsheet"));

            Assert.Equal(302, next.Status);
            var step2 = Get(next.Location);
            Assert.Contains("program.xlsx", step2.Text);
            Assert.Contains("name=\"cbLevels\"", step2.Text);
            Assert.Contains("Levels</option>", step2.Text);
        }
    }
}
