/*
 * Runs the space-planning repositories against the project database held by the shared
 * SpacePlanningDatabase fixture. Every row gets a fresh external id from NewId. Each test creates
 * its own room types, levels, scenarios, requirements, spaces or rules and takes them through
 * insert, read, update and delete. It also checks what the reads derive, such as a name joined
 * from the room type, counts per scenario, and ids given as external or internal. Room types and
 * levels go through repositories built without arguments, and the program tables through ones
 * given ProjectDatabase.
 */
using System;
using System.Linq;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Xunit;
using static SpacePlanning.Tests.SpacePlanningDatabase;

namespace SpacePlanning.Tests
{
    /// <summary>The program in the project's own database: scenarios and room requirements.</summary>
    [Collection("SpacePlanning")]
    public class ProgramTests
    {
        private readonly SpacePlanningDatabase _database;

        public ProgramTests(SpacePlanningDatabase database)
        {
            _database = database;
        }

        [Fact]
        public void RequirementsOfAScenarioAreCountedAndNamedByTheirRoomType()
        {
            var lab = new RoomType { ExternalId = NewId(), Name = "Lab", ProjectId = SpacePlanningDatabase.ProjectId, Area = 60 };
            // Insert fills lab.Id, which the requirement below uses as its RoomTypeId.
            new RoomTypeRepository().Insert(lab);
            var scenarios = new ScenarioRepository(_database.ProjectDatabase);
            var requirements = new RequirementsRepository(_database.ProjectDatabase);
            var baseline = new Scenario { ExternalId = NewId(), Name = "Baseline", IsActive = true, CreatedBy = "tester", CreatedDate = DateTime.Now };
            var growth = new Scenario { ExternalId = NewId(), Name = "Growth", CreatedBy = "tester", CreatedDate = DateTime.Now };
            scenarios.Insert(baseline);
            scenarios.Insert(growth);

            // The requirement belongs only to Growth, which leaves Baseline with none.
            var labs = new Requirement { ExternalId = NewId(), RoomTypeId = lab.Id, ScenarioId = growth.Id, NoRooms = 4, Area = 240, CreatedBy = "tester", CreatedDate = DateTime.Now };
            requirements.Insert(labs);
            // GetById looks up by ExternalId and returns the room type's name as Name and the
            // requirement's internal Id as ReqId.
            var stored = requirements.GetById(labs.ExternalId);
            Assert.Equal(("Lab", labs.Id), (stored.Name, stored.ReqId));
            // Update stores the changed room count, 4 becoming 5, as read back through
            // GetRequirements.
            labs.NoRooms = 5;
            requirements.Update(labs);
            Assert.Equal(5, requirements.GetRequirements().Single(r => r.ExternalId == labs.ExternalId).NoRooms);

            // NoReqs counts the requirements per scenario: 1 for Growth and 0 for Baseline.
            var list = scenarios.GetScenariosList().ToList();
            Assert.Equal(1, list.Single(s => s.ExternalId == growth.ExternalId).NoReqs);
            Assert.Equal(0, list.Single(s => s.ExternalId == baseline.ExternalId).NoReqs);

            // SetScenariosInactive clears IsActive on every scenario, including Baseline, which
            // was inserted active.
            scenarios.SetScenariosInactive();
            Assert.DoesNotContain(scenarios.GetAll(), s => s.IsActive);

            // Delete takes the ExternalId, and afterwards GetById returns null rather than
            // throwing.
            requirements.Delete(labs.ExternalId);
            Assert.Null(requirements.GetById(labs.ExternalId));
            scenarios.Delete(growth.ExternalId);
            Assert.Null(scenarios.GetById(growth.ExternalId));
        }

        [Fact]
        public void ActualSpacesFromAModelAreMatchedToTheirRequirementAndLevel()
        {
            var level = new Level { ExternalId = NewId(), ProjectId = SpacePlanningDatabase.ProjectId, Name = "Ground", Ordinal = 1 };
            new LevelRepository().InsertLevel(level);
            var office = new RoomType { ExternalId = NewId(), Name = "Office", ProjectId = SpacePlanningDatabase.ProjectId, Area = 12 };
            new RoomTypeRepository().Insert(office);
            var offices = new Requirement { ExternalId = NewId(), RoomTypeId = office.Id, NoRooms = 2, Area = 24, LevelId = level.Id, CreatedBy = "tester", CreatedDate = DateTime.Now };
            new RequirementsRepository(_database.ProjectDatabase).Insert(offices);

            var spaces = new ActualSpaceRepository(_database.ProjectDatabase);
            // CADType is stored as the enum's name string, while RequirementId and LevelId take
            // the internal ids.
            var room = new ActualSpace { ExternalId = NewId(), CADIdentifier = "101", CADType = CADTypeEnum.Room.ToString(), ActualArea = 12.5m, RequirementId = offices.Id, LevelId = level.Id, ModelRefId = 7, UniqueId = NewId() };
            spaces.Insert(room);

            // GetActualSpace reports the requirement and level by their ExternalIds, whereas
            // GetById keeps the internal RequirementId.
            var actual = spaces.GetActualSpace(room.ExternalId);
            Assert.Equal((offices.ExternalId, level.ExternalId, 12.5m), (actual.RequirementId, actual.LevelId, actual.ActualArea));
            Assert.Equal(offices.Id, spaces.GetById(room.ExternalId).RequirementId);
            Assert.Contains(spaces.GetActualSpaces(), s => s.ExternalId == room.ExternalId);

            // Once deleted, GetActualSpace returns null for the space.
            spaces.Delete(room.ExternalId);
            Assert.Null(spaces.GetActualSpace(room.ExternalId));
        }

        [Fact]
        public void AdjacencyRulesAreStoredPerProject()
        {
            var rules = new AdjacencyRuleRepository(_database.ProjectDatabase);
            // The two room type ids are fresh values with no room type rows behind them; only the
            // rule's own columns are checked.
            var rule = new AdjacencyRule { ExternalId = NewId(), RoomType1Id = NewId(), RoomType2Id = NewId(), AdjacencyType = "Adjacent", RequirementType = "Required", Distance = 10 };
            rules.Insert(rule);

            // Here GetById takes the internal Id, unlike the requirement and space repositories,
            // and Distance comes back as the decimal 15.
            rule.Distance = 15;
            rules.Update(rule);
            Assert.Equal(15m, rules.GetById(rule.Id).Distance);
            Assert.Contains(rules.GetAll(), r => r.ExternalId == rule.ExternalId);

            // This Delete takes the entity itself rather than an external id.
            rules.Delete(rule);
            Assert.Null(rules.GetById(rule.Id));
        }
    }
}
