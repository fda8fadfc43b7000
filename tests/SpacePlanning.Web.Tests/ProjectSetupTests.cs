/*
 * Drives the space planning controller through its project setup actions against the shared site
 * fixture, then reads the stored results back through the repositories. Each test posts forms
 * built by Form, which always carries the fixture project's ExternalId, so every action works on
 * that one project. Parameters are inserted before any formula that names them. Room types and
 * levels are posted with Id -1 to be created and with their stored Id to be edited. The parameter
 * import runs step 1 and then step 2, with the upload held in the session between the two steps.
 */
using System.IO;
using System.Linq;
using System.Web;
using AdministratorConsole.ProjectType.SpacePlanning.Web;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Paremeters;
using ClosedXML.Excel;
using System.Web.Mvc;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Parameters;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using Xunit;

namespace SpacePlanning.Web.Tests
{
    /// <summary>Project setup pages: parameters with the formula check, levels, departments and room types.</summary>
    [Collection("SpacePlanning site")]
    public class ProjectSetupTests
    {
        /// <summary>
        /// Collection fixture shared by the tests in this collection, so they all write into one
        /// project; each test uses its own names because the lookups below use Single, which throws
        /// when a name is found twice.
        /// </summary>
        private readonly SpacePlanningSite _site;

        public ProjectSetupTests(SpacePlanningSite site) { _site = site; }

        /// <summary>
        /// Builds a posted form from alternating key and value arguments, e.g. Form("Name",
        /// "Seats") gives ExternalId plus Name=Seats; an odd number of arguments makes pairs[i + 1]
        /// run past the end and throw.
        /// </summary>
        private FormCollection Form(params string[] pairs)
        {
            var form = new FormCollection { { "ExternalId", _site.Project.ExternalId } };
            for (var i = 0; i < pairs.Length; i += 2) form.Add(pairs[i], pairs[i + 1]);
            return form;
        }

        [Fact]
        public void CalculatedParametersAreCheckedAgainstTheProjectsParameters()
        {
            // Seats goes in first as a user parameter ("U"), so the formulas below have a project
            // parameter of that name to refer to.
            _site.Controller().InsertParameter(Form("Element", "RoomType", "Name", "Seats", "DataType", "Number", "IsCalculatedParameter", "U"));

            // The three checks post the same calculated parameter and differ only in the formula:
            // one names known parameters, one names Chairs, which no parameter has, and one stops
            // after an opening parenthesis.
            var valid = (ValidateCalculatedParameterResponse)((JsonResult)_site.Controller().ValidateFormula(
                Form("Element", "RoomType", "Name", "SeatArea", "DataType", "Number", "IsCalculatedParameter", "C", "Formula", "[Area] / [Seats]"))).Data;
            var unknown = (ValidateCalculatedParameterResponse)((JsonResult)_site.Controller().ValidateFormula(
                Form("Element", "RoomType", "Name", "SeatArea", "DataType", "Number", "IsCalculatedParameter", "C", "Formula", "[Area] / [Chairs]"))).Data;
            var broken = (ValidateCalculatedParameterResponse)((JsonResult)_site.Controller().ValidateFormula(
                Form("Element", "RoomType", "Name", "SeatArea", "DataType", "Number", "IsCalculatedParameter", "C", "Formula", "[Area] / ("))).Data;

            Assert.True(valid.IsValid, valid.ErrorMessage);
            Assert.False(unknown.IsValid);
            Assert.Contains("Chairs", unknown.ErrorMessage);
            Assert.False(broken.IsValid);

            // Inserted once validation passes; the stored row must keep the posted element and
            // carry no error flag.
            _site.Controller().InsertParameter(Form("Element", "RoomType", "Name", "SeatArea", "DataType", "Number", "IsCalculatedParameter", "C", "Formula", "[Area] / [Seats]"));
            var parameters = new ParametersRepository().GetParameters(_site.Project.Id).ToList();
            Assert.Equal("RoomType", parameters.Single(p => p.Name == "SeatArea").Element);
            Assert.False(parameters.Single(p => p.Name == "SeatArea").HasError);
        }

        [Fact]
        public void RoomTypesGetTheirCalculatedParameterValues()
        {
            // Desks must exist before DeskArea, whose formula divides the room type's Area by it.
            _site.Controller().InsertParameter(Form("Element", "RoomType", "Name", "Desks", "DataType", "Number", "IsCalculatedParameter", "U"));
            _site.Controller().InsertParameter(Form("Element", "RoomType", "Name", "DeskArea", "DataType", "Number", "IsCalculatedParameter", "C", "Formula", "[Area] / [Desks]"));

            // The extra Desks field carries the value for the user parameter of that name; traced:
            // Area 120 divided by Desks 10 gives DeskArea 12.
            _site.Controller().AddEditRoomTypes(Form("Id", "-1", "Name", "Open Office", "Area", "120", "GrossFactor", "1.2", "Occupancy", "12", "Code", "OPN", "Desks", "10"));

            var roomType = new RoomTypeRepository().GetRoomTypes(_site.Project.Id).Single(r => r.Name == "Open Office");
            Assert.Equal(120m, roomType.Area);
            // Values come back as strings keyed by parameter name, so the calculated one is parsed
            // to decimal, letting 12 and 12.0 both pass.
            var values = new ParametersRepository().GetParametersForRoomType(_site.Project.Id, roomType.Id).ToDictionary(p => p.Name, p => p.Value);
            Assert.Equal("10", values["Desks"]);
            Assert.Equal(12m, decimal.Parse(values["DeskArea"]));
        }

        [Fact]
        public void AnEditedRoomTypeKeepsItsExternalId()
        {
            // The edit below posts the same fields with the stored Id and changes only Area, from
            // 9 to 11.
            _site.Controller().AddEditRoomTypes(Form("Id", "-1", "Name", "Quiet Room", "Area", "9", "GrossFactor", "1", "Occupancy", "1", "Code", ""));
            var added = new RoomTypeRepository().GetRoomTypes(_site.Project.Id).Single(r => r.Name == "Quiet Room");

            _site.Controller().AddEditRoomTypes(Form("Id", added.Id.ToString(), "Name", "Quiet Room", "Area", "11", "GrossFactor", "1", "Occupancy", "1", "Code", ""));

            var edited = new RoomTypeRepository().GetById(added.Id);
            // One tuple assertion checks both that the edit took effect and that the ExternalId
            // given on creation survived it.
            Assert.Equal((11m, added.ExternalId), (edited.Area, edited.ExternalId));
        }

        [Fact]
        public void LevelsAndDepartmentsAreAddedAndEdited()
        {
            _site.Controller().InsertLevel(Form("Id", "-1", "Name", "Ground", "NetSquareFeet", "900", "RevitLevel", "Level 0", "Ordinal", "0", "TotalArea", "1000"));
            var level = new LevelRepository().GetLevels(_site.Project.Id).Single(l => l.Name == "Ground");
            // Edits the row just created by its stored Id, renaming it and changing NetSquareFeet
            // from 900 to 950.
            _site.Controller().InsertLevel(Form("Id", level.Id.ToString(), "Name", "Ground Floor", "NetSquareFeet", "950", "RevitLevel", "Level 0", "Ordinal", "0", "TotalArea", "1000"));

            // the department tree posts quoted names and colours from the project's Departments page
            var page = "http://127.0.0.1/SpacePlanning/Departments/" + _site.Project.ExternalId;
            _site.Controller(referrer: page).CreateDepartmentPartial(new AdministratorConsole.ProjectType.SpacePlanning.Entities.Department { Name = "\"Clinic\"", Color = "\"#ff0000\"", IsActive = true });
            // Finding the department by the bare name Clinic shows the surrounding quotes are
            // removed before saving.
            var clinic = new DepartmentRepository().GetDepartments(_site.Project.Id).Single(d => d.Name == "Clinic");
            // The child names its parent by ExternalId, and the final assertion checks that it is
            // stored as the parent's numeric Id.
            _site.Controller(referrer: page).CreateDepartmentPartial(new AdministratorConsole.ProjectType.SpacePlanning.Entities.Department { Name = "\"Exam\"", Color = "\"#00ff00\"", IsActive = true, ParentExternalId = clinic.ExternalId });

            Assert.Equal(950m, new LevelRepository().GetLevel(level.Id).NetSquareFeet);
            Assert.Equal("Ground Floor", new LevelRepository().GetLevel(level.Id).Name);
            Assert.Equal(clinic.Id, new DepartmentRepository().GetDepartments(_site.Project.Id).Single(d => d.Name == "Exam").ParentId);
        }
    

        [Fact]
        public void ProgramSettingsAreSavedAndOneRoomPerRequirementIsEnforced()
        {
            _site.Controller().FFECatalogsAddNewPartial(new AdministratorConsole.ProjectType.SpacePlanning.Entities.FFECatalog { Name = "Clinic Catalog", IsActive = true });
            var catalog = new FFECatalogRepository().GetAll().Single(c => c.Name == "Clinic Catalog");
            var program = AdministratorConsole.ProjectType.SpacePlanning.Helpers.ProjectProgramServiceHelper.GetProgramServiceInstance(_site.Project.ExternalId);
            _site.Controller().AddEditRoomTypes(Form("Id", "-1", "Name", "Consult", "Area", "14", "GrossFactor", "1", "Occupancy", "2", "Code", ""));
            var roomType = new RoomTypeRepository().GetRoomTypes(_site.Project.Id).Single(r => r.Name == "Consult");
            program.AddRequirement(new AdministratorConsole.ProjectType.SpacePlanning.Entities.Requirement { RoomTypeId = roomType.Id, NoRooms = 6, Area = 14, CreatedBy = "test" });

            // With one-to-one off, the requirement keeps its six rooms; the second post turns it
            // on, and the last assertion expects one room.
            _site.Controller().Setup(new PostProgramSetupViewModel { ExternalId = _site.Project.ExternalId, Units = "Metric", FFECatalog = catalog.ExternalId, IsRoomRequirementOneToOne = false });
            Assert.Equal(6, program.GetRequirements().Single(r => r.RoomTypeId == roomType.Id).NoRooms);
            _site.Controller().Setup(new PostProgramSetupViewModel { ExternalId = _site.Project.ExternalId, Units = "Metric", FFECatalog = catalog.ExternalId, IsRoomRequirementOneToOne = true });

            var settings = (ProgramSetupViewModel)((ViewResult)_site.Controller().Setup(_site.Project.ExternalId)).Model;
            Assert.Equal("Metric", settings.Units);
            Assert.Equal(catalog.ExternalId, settings.FFECatalog);
            Assert.True(settings.IsRoomRequirementOneToOne);
            Assert.Contains(settings.Catalog, c => c.Name == "Clinic Catalog");
            // Also checked through the repository, so the chosen catalog is stored as the
            // project's active one and not only echoed back by the view.
            Assert.Equal(catalog.Id, new ProjectSettingRepository().GetActiveFFECatalog(_site.Project.Id).Id);
            Assert.Equal(1, program.GetRequirements().Single(r => r.RoomTypeId == roomType.Id).NoRooms);
        }
    

        [Fact]
        public void ParametersAreImportedFromTheFilledInSampleTemplate()
        {
            var file = Path.Combine(_site.NewFolder(), "parameters.xlsx");
            using (var stream = ((FileStreamResult)_site.Controller().DownloadParametersSampleTemplate()).FileStream)
            using (var book = new XLWorkbook(stream))
            {
                // Row 1 is the header starting with Element; rows 2 and 3 follow its column order:
                // element, name, data type, description.
                var sheet = book.Worksheet("Parameters");
                Assert.Equal("Element", sheet.Cell(1, 1).GetString());
                sheet.Cell(2, 1).Value = "Requirement"; sheet.Cell(2, 2).Value = "Finish"; sheet.Cell(2, 3).Value = "Text"; sheet.Cell(2, 4).Value = "Floor finish";
                sheet.Cell(3, 1).Value = "RoomType"; sheet.Cell(3, 2).Value = "Sinks"; sheet.Cell(3, 3).Value = "Number"; sheet.Cell(3, 4).Value = "Sinks per room";
                book.SaveAs(file);
            }

            _site.Upload(new SpacePlanningController.ParametersUploadBinder(), "ucParameterImport", file);
            // Step 1 reads the upload and leaves a ParameterUploadInfo in the session, where the
            // test expects no row errors before going on.
            _site.Controller("ExternalId=" + _site.Project.ExternalId + "&TypeOfData=1").Step1UploadParametersSpreadsheet();
            var uploadInfo = (ParameterUploadInfo)HttpContext.Current.Session["ParameterUploadInfo"];
            Assert.Empty(uploadInfo.Errors);
            _site.Controller("ExternalId=" + _site.Project.ExternalId + "&step2next=Next").Step2UploadParameterSpreadsheetValidation();

            var parameters = new ParametersRepository().GetParameters(_site.Project.Id).ToList();
            Assert.Equal("Requirement", parameters.Single(p => p.Name == "Finish").Element);
            Assert.Equal("Sinks per room", parameters.Single(p => p.Name == "Sinks").Description);
            // After step 2 saves the parameters, the uploaded spreadsheet's file no longer exists.
            Assert.False(File.Exists(uploadInfo.Spreadsheet.FilePath));
        }

        // Next in the import's second step, once the session no longer holds an upload, leads
        // back to the import page.
        [Fact]
        public void ParameterImportNextWithoutAnUploadReturnsToTheImportPage()
        {
            // The session belongs to the shared fixture, so any upload left by another test is
            // removed to get the empty case.
            _site.Session.Remove("ParameterUploadInfo");

            var result = (RedirectToRouteResult)_site.Controller("ExternalId=" + _site.Project.ExternalId + "&step2next=Next").Step2UploadParameterSpreadsheetValidation();

            Assert.Equal("ImportParameters", result.RouteValues["action"]);
        }
    }
}
