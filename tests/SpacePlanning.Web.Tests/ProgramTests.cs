/*
 * Drives the space planning controller through the shared SpacePlanningSite fixture, one
 * controller per simulated request, with the query string given to Controller. Room types and
 * levels are added by posting form collections, as the edit forms would, and read back through the
 * repositories. Results are checked through repositories, the program service, the exported
 * workbook, the session and TempData. The import wizard runs as four separate requests that share
 * ProgramUploadInfo through the session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using AdministratorConsole.ProjectType.SpacePlanning.Models.Scenarios;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;
using ClosedXML.Excel;
using DevExpress.Web;
using DevExpress.Web.Mvc;
using Xunit;

namespace SpacePlanning.Web.Tests
{
    /// <summary>The program: requirements, the xlsx export and the import wizard, scenarios, adjacency rules, reports.</summary>
    [Collection("SpacePlanning site")]
    public class ProgramTests
    {
        private readonly SpacePlanningSite _site;

        public ProgramTests(SpacePlanningSite site) { _site = site; }

        /// <summary>
        /// A query string fragment naming the site's project, for actions that read the project
        /// from the request.
        /// </summary>
        private string Project => "ExternalId=" + _site.Project.ExternalId;

        private RoomType AddRoomType(string name, decimal area)
        {
            // The new row is read back by name with Single, so each name may be added only once
            // per project.
            _site.Controller().AddEditRoomTypes(new FormCollection
            {
                { "ExternalId", _site.Project.ExternalId }, { "Id", "-1" }, { "Name", name }, { "Area", area.ToString() }, { "GrossFactor", "1" }, { "Occupancy", "1" }, { "Code", "" }
            });
            return new RoomTypeRepository().GetRoomTypes(_site.Project.Id).Single(r => r.Name == name);
        }

        private Level AddLevel(string name, decimal totalArea)
        {
            // As with room types, a level name must be unique in the project for the read-back to
            // work.
            _site.Controller().InsertLevel(new FormCollection
            {
                { "ExternalId", _site.Project.ExternalId }, { "Id", "-1" }, { "Name", name }, { "NetSquareFeet", "0" }, { "RevitLevel", name }, { "Ordinal", "1" }, { "TotalArea", totalArea.ToString() }
            });
            return new LevelRepository().GetLevels(_site.Project.Id).Single(l => l.Name == name);
        }

        /// <summary>
        /// Fetches the project's program service anew on each use.
        /// </summary>
        private IProjectProgramService Program => AdministratorConsole.ProjectType.SpacePlanning.Helpers.ProjectProgramServiceHelper.GetProgramServiceInstance(_site.Project.ExternalId);

        [Fact]
        public void ProgramRequirementsAreExportedAndTheLevelsImportedBackThroughTheWizard()
        {
            var roomType = AddRoomType("Exam Room", 12);
            var level = AddLevel("Upper", 500);
            var updateValues = new MVCxGridViewBatchUpdateValues<RoomRequirementWithParameterModel, int>();
            updateValues.Insert.Add(new RoomRequirementWithParameterModel { RoomTypeId = roomType.Id, LevelId = level.Id, NoRooms = 4, Area = 12 });
            // Sends the requirement the way a grid batch edit would.
            _site.Controller(Project).BatchEditingRequirementsModel(updateValues);

            // export: one sheet per table, the requirement with its room type and level
            var file = Path.Combine(_site.NewFolder(), "program.xlsx");
            // The export is a FileStreamResult. It is copied to a file so the workbook can be
            // opened from disk.
            using (var stream = ((FileStreamResult)_site.Controller().ExportProgramData(_site.Project.ExternalId)).FileStream)
            using (var target = File.Create(file)) stream.CopyTo(target);
            using (var book = new XLWorkbook(file))
            {
                Assert.Equal(new[] { "Program", "Room Types", "Levels" }, book.Worksheets.Select(w => w.Name).Take(3));
                var program = book.Worksheet("Program");
                // Skips the header row. Column 3 holds the room type, column 4 the number of rooms
                // and column 6 the level.
                Assert.Contains(program.RowsUsed().Skip(1), r => r.Cell(3).GetString() == "Exam Room" && r.Cell(4).GetDouble() == 4 && r.Cell(6).GetString() == "Upper");
            }

            // the levels are cleared, then read back from the workbook's Levels sheet
            _site.Controller().ClearLevelData(_site.Project.ExternalId);
            // The import below must recreate the level from the workbook alone.
            Assert.Empty(new LevelRepository().GetLevels(_site.Project.Id));

            // Places the exported file in the next request under the upload control's name, for
            // the given binder.
            _site.Upload(new SpacePlanningController.ProgramUploadBinder(), "ucProgramImport", file);
            _site.Controller(Project + "&TypeOfData=0").Step1UploadSpreadsheet();
            _site.Controller(Project + "&step2next=Next&cbLevels=C&Level=Sheet: Levels").Step2MappingTables();
            // Maps the Levels sheet's columns 0 to 4 to the level's external id, name, NSF, Revit
            // level and total area.
            _site.Controller(Project + "&step3next=Next&LevelExternalId=0&LevelName=1&LevelNSF=2&LevelRevitLevel=3&LevelTotalArea=4").Step3MappingData(null);
            // The wizard's state lives in the session between steps, and this is read here to
            // check step 3's validation.
            var uploadInfo = (ProgramUploadInfo)HttpContext.Current.Session["ProgramUploadInfo"];
            Assert.Empty(uploadInfo.DataRangeConfiguration.Levels.ValidationErrors);
            _site.Controller(Project + "&step4next=Next").Step4MappingValidation();

            var restored = new LevelRepository().GetLevels(_site.Project.Id).ToList();
            // The imported level keeps the ExternalId from the sheet, so it comes back as the same
            // level.
            Assert.Contains(restored, l => l.Name == "Upper" && l.TotalArea == 500 && l.ExternalId == level.ExternalId);
            // The uploaded copy of the workbook is deleted once the import has run.
            Assert.False(File.Exists(uploadInfo.Spreadsheet.FilePath));
        }

        // Next on the fourth step once the session no longer holds the upload: the import fails,
        // and the page says so instead of showing the results as if it had run.
        [Fact]
        public void AFailedProgramImportIsReportedAsAnError()
        {
            // With no upload in the session, step 4 has nothing to import.
            _site.Session.Remove("ProgramUploadInfo");
            var controller = _site.Controller(Project + "&step4next=Next");

            controller.Step4MappingValidation();

            Assert.StartsWith("Error.", controller.TempData["AlertMessage"] as string);
        }

        // Saving a requirement row that someone has deleted in the meantime: the save fails, and the
        // program page says so instead of coming back as if it had been saved.
        [Fact]
        public void AFailedRequirementSaveIsReportedAsAnError()
        {
            var roomType = AddRoomType("Store Room", 6);
            var insert = new MVCxGridViewBatchUpdateValues<RoomRequirementWithParameterModel, int>();
            insert.Insert.Add(new RoomRequirementWithParameterModel { RoomTypeId = roomType.Id, NoRooms = 1, Area = 6 });
            _site.Controller(Project).BatchEditingRequirementsModel(insert);
            var requirement = Program.GetRequirements().Single(r => r.RoomTypeId == roomType.Id);
            // Deleted through the service, so the grid update below refers to a row that no longer
            // exists.
            Program.DeleteRequirement(requirement.Id);

            var update = new MVCxGridViewBatchUpdateValues<RoomRequirementWithParameterModel, int>();
            update.Update.Add(new RoomRequirementWithParameterModel { Id = requirement.Id, RoomTypeId = roomType.Id, NoRooms = 2, Area = 6 });
            var controller = _site.Controller(Project);
            controller.BatchEditingRequirementsModel(update);

            Assert.StartsWith("Error", controller.TempData["AlertMessage"] as string);
        }

        [Fact]
        public void ScenariosAndAdjacencyRulesAreKeptWithTheProgram()
        {
            var lab = AddRoomType("Lab", 30);
            var office = AddRoomType("Lab Office", 10);

            _site.Controller(Project).ScenariosAddNewPartial(new Scenario { Name = "Option A", IsActive = true });
            _site.Controller(Project).ScenariosAddNewPartial(new Scenario { Name = "Option B" });
            var scenarios = (IEnumerable<ScenariosModel>)((PartialViewResult)_site.Controller().ScenariosPartial(_site.Project.ExternalId)).Model;
            // The scenario id is taken from the scenarios partial's model, since the one posted
            // above carried no id.
            _site.Controller().SetActiveScenario(scenarios.Single(s => s.Name == "Option B").Id, _site.Project.ExternalId);
            Assert.Equal("Option B", Program.GetActiveScenario().Name);
            // Making Option B active leaves it as the only active scenario, so Option A, added as
            // active, is switched off.
            Assert.Single(Program.GetScenarios(), s => s.IsActive);

            // The rule refers to both room types by ExternalId.
            _site.Controller(Project).AdjacencyRulesAddNewPartial(new AdjacencyRule { RoomType1Id = lab.ExternalId, RoomType2Id = office.ExternalId, AdjacencyType = "Adjacent", RequirementType = "Required", Distance = 5 });
            var rules = (AdjacencyRulesViewModel)((PartialViewResult)_site.Controller().AdjacencyRulesPartial(_site.Project.ExternalId)).Model;
            var rule = rules.AdjacencyRules.Single(r => r.RoomType1Id == lab.ExternalId);
            Assert.Equal(office.ExternalId, rule.RoomType2Id);
            Assert.Contains("Adjacent", rules.AdjacencyTypes);

            _site.Controller(Project).AdjacencyRulesDeletePartial(rule.Id);
            Assert.DoesNotContain(Program.GetAdjacencyRules(), r => r.Id == rule.Id);
        }

        [Fact]
        public void TheActualVersusProgramReportComparesModelledSpacesWithRequirements()
        {
            var roomType = AddRoomType("Ward", 20);
            var updateValues = new MVCxGridViewBatchUpdateValues<RoomRequirementWithParameterModel, int>();
            updateValues.Insert.Add(new RoomRequirementWithParameterModel { RoomTypeId = roomType.Id, NoRooms = 3, Area = 20 });
            _site.Controller(Project).BatchEditingRequirementsModel(updateValues);
            var requirement = Program.GetRequirements().Single(r => r.RoomTypeId == roomType.Id);
            // Writes one modelled space straight into the project database, with an area of 22,
            // linked to the Ward requirement.
            SpacePlanningSite.Execute(_site.ProjectConnectionString,
                "INSERT INTO SpaceProgramActualSpace (ExternalId, RequirementId, ActualArea, ModelRefId, UniqueId) VALUES ('a1', " + requirement.Id + ", 22, 1, 'W-1')");

            var report = (IEnumerable<ActualVsProgramModel>)((PartialViewResult)_site.Controller().ActualVsProgramReport(_site.Project.ExternalId)).Model;

            var row = report.Single(r => r.RoomType == "Ward");
            Assert.Equal(3, row.ProgramNoRooms);
            Assert.Equal(1, row.ActualNoRooms);
            // 1 actual room minus 3 required gives -2.
            Assert.Equal(-2, row.NoRoomsDiff);
            // The program area is the number of rooms times the area: 3 × 20 = 60.
            Assert.Equal(60m, row.ProgramTotalArea);
            Assert.Equal(22m, row.ActualArea);
        }
    }
}
