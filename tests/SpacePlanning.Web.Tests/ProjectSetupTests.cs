using System.Linq;
using System.Web.Mvc;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Parameters;
using Xunit;

namespace SpacePlanning.Web.Tests
{
    /// <summary>Project setup pages: parameters with the formula check, levels, departments and room types.</summary>
    [Collection("SpacePlanning site")]
    public class ProjectSetupTests
    {
        private readonly SpacePlanningSite _site;

        public ProjectSetupTests(SpacePlanningSite site) { _site = site; }

        private FormCollection Form(params string[] pairs)
        {
            var form = new FormCollection { { "ExternalId", _site.Project.ExternalId } };
            for (var i = 0; i < pairs.Length; i += 2) form.Add(pairs[i], pairs[i + 1]);
            return form;
        }

        [Fact]
        public void CalculatedParametersAreCheckedAgainstTheProjectsParameters()
        {
            _site.Controller().InsertParameter(Form("Element", "RoomType", "Name", "Seats", "DataType", "Number", "IsCalculatedParameter", "false"));

            var valid = (ValidateCalculatedParameterResponse)((JsonResult)_site.Controller().ValidateFormula(
                Form("Element", "RoomType", "Name", "SeatArea", "DataType", "Number", "IsCalculatedParameter", "true", "Formula", "[Area] / [Seats]"))).Data;
            var unknown = (ValidateCalculatedParameterResponse)((JsonResult)_site.Controller().ValidateFormula(
                Form("Element", "RoomType", "Name", "SeatArea", "DataType", "Number", "IsCalculatedParameter", "true", "Formula", "[Area] / [Chairs]"))).Data;
            var broken = (ValidateCalculatedParameterResponse)((JsonResult)_site.Controller().ValidateFormula(
                Form("Element", "RoomType", "Name", "SeatArea", "DataType", "Number", "IsCalculatedParameter", "true", "Formula", "[Area] / ("))).Data;

            Assert.True(valid.IsValid, valid.ErrorMessage);
            Assert.False(unknown.IsValid);
            Assert.Contains("Chairs", unknown.ErrorMessage);
            Assert.False(broken.IsValid);

            _site.Controller().InsertParameter(Form("Element", "RoomType", "Name", "SeatArea", "DataType", "Number", "IsCalculatedParameter", "true", "Formula", "[Area] / [Seats]"));
            var parameters = new ParametersRepository().GetParameters(_site.Project.Id).ToList();
            Assert.Equal("RoomType", parameters.Single(p => p.Name == "SeatArea").Element);
            Assert.False(parameters.Single(p => p.Name == "SeatArea").HasError);
        }

        [Fact]
        public void RoomTypesGetTheirCalculatedParameterValues()
        {
            _site.Controller().InsertParameter(Form("Element", "RoomType", "Name", "Desks", "DataType", "Number", "IsCalculatedParameter", "false"));
            _site.Controller().InsertParameter(Form("Element", "RoomType", "Name", "DeskArea", "DataType", "Number", "IsCalculatedParameter", "true", "Formula", "[Area] / [Desks]"));

            _site.Controller().AddEditRoomTypes(Form("Id", "-1", "Name", "Open Office", "Area", "120", "GrossFactor", "1.2", "Occupancy", "12", "Code", "OPN", "Desks", "10"));

            var roomType = new RoomTypeRepository().GetRoomTypes(_site.Project.Id).Single(r => r.Name == "Open Office");
            Assert.Equal(120m, roomType.Area);
            var values = new ParametersRepository().GetParametersForRoomType(_site.Project.Id, roomType.Id).ToDictionary(p => p.Name, p => p.Value);
            Assert.Equal("10", values["Desks"]);
            Assert.Equal(12m, decimal.Parse(values["DeskArea"]));
        }

        [Fact]
        public void LevelsAndDepartmentsAreAddedAndEdited()
        {
            _site.Controller().InsertLevel(Form("Id", "-1", "Name", "Ground", "NetSquareFeet", "900", "RevitLevel", "Level 0", "Ordinal", "0", "TotalArea", "1000"));
            var level = new LevelRepository().GetLevels(_site.Project.Id).Single(l => l.Name == "Ground");
            _site.Controller().InsertLevel(Form("Id", level.Id.ToString(), "Name", "Ground Floor", "NetSquareFeet", "950", "RevitLevel", "Level 0", "Ordinal", "0", "TotalArea", "1000"));

            // the department tree posts quoted names and colours from the project's Departments page
            var page = "http://127.0.0.1/SpacePlanning/Departments/" + _site.Project.ExternalId;
            _site.Controller(referrer: page).CreateDepartmentPartial(new AdministratorConsole.ProjectType.SpacePlanning.Entities.Department { Name = "\"Clinic\"", Color = "\"#ff0000\"", IsActive = true });
            var clinic = new DepartmentRepository().GetDepartments(_site.Project.Id).Single(d => d.Name == "Clinic");
            _site.Controller(referrer: page).CreateDepartmentPartial(new AdministratorConsole.ProjectType.SpacePlanning.Entities.Department { Name = "\"Exam\"", Color = "\"#00ff00\"", IsActive = true, ParentExternalId = clinic.ExternalId });

            Assert.Equal(950m, new LevelRepository().GetLevel(level.Id).NetSquareFeet);
            Assert.Equal("Ground Floor", new LevelRepository().GetLevel(level.Id).Name);
            Assert.Equal(clinic.Id, new DepartmentRepository().GetDepartments(_site.Project.Id).Single(d => d.Name == "Exam").ParentId);
        }
    }
}
