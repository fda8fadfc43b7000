/*
 * Manages a project's space program and builds its reports. Requirements, their parameter values,
 * scenarios and adjacency rules live in the connection's own database and are used through the
 * injected repositories or raw Dapper SQL. Room types, levels, functional areas, departments,
 * parameters and FFE requirements are joined in from the main database through the Main prefix.
 * The report methods load rows with the joined names and then group and total them in memory. The
 * clear and grouping methods unlink or delete requirement data before removing the setup rows it
 * refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Queries;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using AdministratorConsole.ProjectType.SpacePlanning.Models.Export;
using AdministratorConsole.ProjectType.SpacePlanning.Models.History;
using AdministratorConsole.ProjectType.SpacePlanning.Models.Scenarios;
using Dapper;
using Newtonsoft.Json;

namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    /// <summary>
    /// Ids are integer row ids, except the string projectId of the clear methods, which is matched
    /// against Project.ExternalId.
    /// </summary>
    public interface IProjectProgramService
    {
        IEnumerable<Requirement> GetRequirements();
        Requirement GetRequirement(int id);
        void AddRequirement(Requirement requirement);
        void UpdateRequirement(Requirement requirement);
        void DeleteRequirement(int id);
        void DuplicateRequirement(int id);
        void DeleteRequirementsByRoomTypeId(int roomTypeId);
        void UpdateNumberOfRoomsToOne();
        void SetParameterValue(int requirementId, int parameterId, string value);
        void UpdateCalculatedParameters(int requirementId);
        IEnumerable<RoomRequirementWithParameterModel> GetRoomRequirementsWithParameters();
        IEnumerable<RequirementExportModel> GetRoomRequirementsExport();
        IEnumerable<Scenario> GetScenarios();
        IEnumerable<ScenariosModel> GetScenariosList();
        Scenario GetScenario(int id);
        Scenario GetActiveScenario();
        void InsertScenario(Scenario scenario);
        void UpdateScenario(Scenario scenario);
        void DeleteScenario(int id);
        void SetActiveScenario(int id);
        int GetNoRequirements();
        int GetNoScenarios();
        int GetNoActualSpaces();
        IEnumerable<Requirement> GetRoomRequirements();
        IEnumerable<AdjacencyRule> GetAdjacencyRules();
        void InsertAdjacencyRule(AdjacencyRule adjacencyRule);
        void UpdateAdjacencyRule(AdjacencyRule adjacencyRule);
        void DeleteAdjacencyRule(int id);
        IEnumerable<RoomRequirementPivotSummaryModel> GetProjectSummary();
        IEnumerable<RoomRequirementPivotSummaryDetailModel> GetProjectSummaryDetails();
        IEnumerable<StackingModel> GetStacking(int projectId, StackingCategory category, StackingChartType type);
        IEnumerable<HistoryChartSummaryModel> GetProgramHistory(HistoryChartDataViewTypeEnum dataView, HistoryCategoryEnum category, HistoryChartTypeEnum type);
        IEnumerable<ActualVsProgramModel> GetActualVsProgramData();
        IEnumerable<ActualSpaceDetailModel> GetActualSpaceDetails();
        IEnumerable<FFEActualVsProgramModel> FFEActualVsProgram();
        IEnumerable<RevitModelActualModel> RevitModelsActuals();
        void ClearProgramData();
        void ClearParametersData(string projectId);
        void ClearRoomTypeData(string projectId);
        void ClearLevelData(string projectId);
        void ClearFunctionalAreaData(string projectId);
        void ClearDepartmentsData(string projectId);
    }

    /// <summary>
    /// A project's program: its room requirements with their parameter values, scenarios and adjacency
    /// rules (in the project's database), and the summaries, stacking, history and reports drawn from them
    /// together with the setup in the main database.
    /// </summary>
    public class ProjectProgramService : IProjectProgramService
    {
        /// <summary>
        /// Three-part name prefix put before main-database tables in the SQL below, so joins reach
        /// that database from the project connection.
        /// </summary>
        private const string Main = "[SelvaTia].[dbo].";
        private readonly RequirementsRepository _requirementsRepository;
        private readonly ActualSpaceRepository _actualSpaceRepository;
        private readonly ScenarioRepository _scenarioRepository;
        private readonly AdjacencyRuleRepository _adjacencyRuleRepository;
        private readonly ParametersRepository _parametersRepository;

        public ProjectProgramService(RequirementsRepository requirementsRepository, ActualSpaceRepository actualSpaceRepository, ScenarioRepository scenarioRepository,
            AdjacencyRuleRepository adjacencyRuleRepository, ParametersRepository parametersRepository)
        {
            _requirementsRepository = requirementsRepository;
            _actualSpaceRepository = actualSpaceRepository;
            _scenarioRepository = scenarioRepository;
            _adjacencyRuleRepository = adjacencyRuleRepository;
            _parametersRepository = parametersRepository;
        }

        public IEnumerable<Requirement> GetRequirements() => _requirementsRepository.GetRequirements();

        public Requirement GetRequirement(int id) => _requirementsRepository.GetById(id);

        public void AddRequirement(Requirement requirement)
        {
            // ExternalId and CreatedDate are filled only when the caller left them empty or
            // default.
            if (string.IsNullOrEmpty(requirement.ExternalId)) requirement.ExternalId = Guid.NewGuid().ToString();
            if (requirement.CreatedDate == default) requirement.CreatedDate = DateTime.UtcNow;
            // The id returned by Insert is written back onto the object; DuplicateRequirement
            // relies on this to copy parameter values to the new row.
            requirement.Id = (int)_requirementsRepository.Insert(requirement);
        }

        public void UpdateRequirement(Requirement requirement)
        {
            // ModifiedDate is always overwritten with the current UTC time, whatever the caller
            // set.
            requirement.ModifiedDate = DateTime.UtcNow;
            _requirementsRepository.Update(requirement);
        }

        public void DeleteRequirement(int id)
        {
            var requirement = GetRequirement(id);
            // The delete is keyed by ExternalId, so the row is loaded first; an unknown id deletes
            // nothing.
            if (requirement != null) _requirementsRepository.Delete(requirement.ExternalId);
        }

        /// <summary>Copies a requirement with its parameter values.</summary>
        public void DuplicateRequirement(int id)
        {
            var requirement = GetRequirement(id);
            // The source Id is saved before Id is reset to 0, since the parameter copy below needs
            // both ids.
            var sourceId = requirement.Id;
            requirement.Id = 0;
            requirement.ExternalId = Guid.NewGuid().ToString();
            requirement.CreatedDate = DateTime.UtcNow;
            // AddRequirement writes the new Id onto this same object, so the INSERT ... SELECT
            // must run after it for @NewId to be the copy; only rows already stored for the source
            // are copied.
            AddRequirement(requirement);
            _requirementsRepository.Execute(c => c.Execute(@"INSERT INTO SpaceProgramRoomRequirementParameter (RoomRequirementId, ParameterId, Value)
                SELECT @NewId, ParameterId, Value FROM SpaceProgramRoomRequirementParameter WHERE RoomRequirementId = @SourceId",
                new { NewId = requirement.Id, SourceId = sourceId }));
        }

        public void DeleteRequirementsByRoomTypeId(int roomTypeId)
        {
            // ToList fixes the matching requirements before any row is deleted; each match is then
            // deleted by its ExternalId.
            foreach (var requirement in GetRequirements().Where(r => r.RoomTypeId == roomTypeId).ToList())
                _requirementsRepository.Delete(requirement.ExternalId);
        }

        /// <summary>One room per requirement when the project's IsRoomRequirementOneToOne setting is on.</summary>
        public void UpdateNumberOfRoomsToOne() =>
            _requirementsRepository.Execute(c => c.Execute($@"UPDATE SpaceProgramRequirement SET NoRooms = @NoRooms
                WHERE EXISTS (SELECT 1 FROM {Main}[ProjectSetting] ps JOIN {Main}[Project] p ON ps.ProjectId = p.Id
                              WHERE p.ProjectDatabase = DB_NAME() AND ps.Name = @Name AND ps.Value = @Value)",
                new { NoRooms = 1, Name = "IsRoomRequirementOneToOne", Value = bool.TrueString }));

        /// <summary>
        /// Works as an upsert keyed by requirement and parameter: an UPDATE first, and an INSERT
        /// only when no row was affected; a null value is stored as a database null.
        /// </summary>
        public void SetParameterValue(int requirementId, int parameterId, string value) =>
            _requirementsRepository.Execute(c =>
            {
                var updated = c.Execute("UPDATE SpaceProgramRoomRequirementParameter SET Value = @Value WHERE RoomRequirementId = @RequirementId AND ParameterId = @ParameterId",
                    new { RequirementId = requirementId, ParameterId = parameterId, Value = value });
                if (updated == 0)
                    c.Execute("INSERT INTO SpaceProgramRoomRequirementParameter (RoomRequirementId, ParameterId, Value) VALUES (@RequirementId, @ParameterId, @Value)",
                        new { RequirementId = requirementId, ParameterId = parameterId, Value = value });
            });

        /// <summary>
        /// Each stored value of the requirement joined to its parameter definition in the main
        /// database; parameters with no stored row for this requirement are absent.
        /// </summary>
        private IEnumerable<RequirementParameterFormulaValiationModel> GetParameterValues(int requirementId) =>
            _requirementsRepository.Get(c => c.Query<RequirementParameterFormulaValiationModel>($@"
                SELECT rp.RoomRequirementId, p.Id AS ParameterId, rp.Value AS ParameterValue, p.Name, p.DataType, p.IsCalculatedParameter, p.Formula
                FROM SpaceProgramRoomRequirementParameter rp
                JOIN {Main}[SpaceProgramParameter] p ON rp.ParameterId = p.Id
                WHERE rp.RoomRequirementId = @RequirementId", new { RequirementId = requirementId })).ToList();

        /// <summary>Computes the requirement's calculated parameters from its area, rooms and other values.</summary>
        public void UpdateCalculatedParameters(int requirementId)
        {
            var requirement = GetRequirement(requirementId);
            if (requirement == null) return;
            // Keys ignore case and are seeded with the requirement's own figures; for example,
            // Area 20 and NoRooms 3 give TotalArea 60.
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "Area", requirement.Area }, { "NoRooms", (decimal)requirement.NoRooms }, { "TotalArea", requirement.Area * requirement.NoRooms }
            };
            var parameters = GetParameterValues(requirementId).ToList();
            // Stored non-calculated values then add or overwrite entries, so a stored parameter
            // named Area replaces the seeded one. Text that parses as a decimal goes in as a
            // number, and other text as a string. Calculated values are never added, so a formula
            // naming another calculated parameter gets null for it.
            foreach (var p in parameters.Where(p => !p.IsCalculatedParameter))
                values[p.Name] = decimal.TryParse(p.ParameterValue, out var number) ? number : (object)p.ParameterValue;
            // The parameter set comes from the project of the requirement's room type; when that
            // room type has no row, the project id falls back to 0.
            var projectId = _parametersRepository.Get(c => c.QueryFirstOrDefault<int?>($"SELECT ProjectId FROM {Main}[SpaceProgramRoomType] WHERE Id = @Id", new { Id = requirement.RoomTypeId })) ?? 0;
            // Only calculated parameters with a non-empty formula are evaluated, and each result
            // is written at once through SetParameterValue.
            foreach (var p in _parametersRepository.GetParameters(projectId).Where(p => p.IsCalculatedParameter && !string.IsNullOrEmpty(p.Formula)))
            {
                try
                {
                    // Each distinct name that FormulaNames returns is bound to its value from the
                    // dictionary, or to null when the requirement has none.
                    var names = ProjectSetupService.FormulaNames(p.Formula).Distinct().ToDictionary(n => n, n => values.TryGetValue(n, out var v) ? v : null);
                    SetParameterValue(requirementId, p.Id, Convert.ToString(ProjectSetupService.Evaluate(p.Formula, names)));
                }
                catch (Exception ex) when (ex is System.Data.EvaluateException || ex is System.Data.SyntaxErrorException || ex is InvalidCastException || ex is FormatException)
                {
                    // An evaluation, syntax, cast or format error stores null for this parameter
                    // and the loop moves on to the next formula; other exception types propagate.
                    SetParameterValue(requirementId, p.Id, null);
                }
            }
        }

        public IEnumerable<RoomRequirementWithParameterModel> GetRoomRequirementsWithParameters()
        {
            // The LEFT JOIN keeps requirements whose room type has no match, with a null Name.
            var requirements = _requirementsRepository.Get(c => c.Query<RoomRequirementWithParameterModel>(@"
                SELECT r.Id, r.ExternalId, r.ReqId, r.RoomTypeId, r.ScenarioId, r.NoRooms, r.LevelId, r.Area, r.FunctionalAreaId,
                       r.DepartmentId, r.CreatedBy, r.CreatedDate, rt.Name
                FROM SpaceProgramRequirement r
                LEFT JOIN " + Main + "[SpaceProgramRoomType] rt ON r.RoomTypeId = rt.Id ORDER BY r.Id")).ToList();
            foreach (var requirement in requirements)
            {
                // One parameter query runs per requirement. Values are keyed by parameter name, so
                // two stored rows with the same name for one requirement would make ToDictionary
                // throw.
                requirement.CustomParameters = GetParameterValues(requirement.Id).ToDictionary(p => p.Name, p => new RoomRequirementParameterModel
                {
                    Name = p.Name, DataType = p.DataType, Value = p.ParameterValue, IsCalculatedParameter = p.IsCalculatedParameter, Formula = p.Formula
                });
                // The same dictionary is also kept as a JSON string in RawCustomParameters.
                requirement.RawCustomParameters = JsonConvert.SerializeObject(requirement.CustomParameters);
            }
            return requirements;
        }

        /// <summary>
        /// Flat rows with the names of the room type, level, functional area, department and
        /// scenario. Every join is LEFT, so a requirement with missing links still appears, with
        /// nulls. Scenarios are in the project database, the other lookups in the main one.
        /// </summary>
        private IEnumerable<RequirementExportModel> GetRequirementRows() =>
            _requirementsRepository.Get(c => c.Query<RequirementExportModel>($@"
                SELECT r.ExternalId, r.ReqId, rt.Name AS RoomType, r.NoRooms, r.Area, l.Name AS Level, fa.Name AS FunctionalArea,
                       d.Name AS Department, s.Name AS Scenario
                FROM SpaceProgramRequirement r
                LEFT JOIN {Main}[SpaceProgramRoomType] rt ON r.RoomTypeId = rt.Id
                LEFT JOIN {Main}[SpaceProgramLevel] l ON r.LevelId = l.Id
                LEFT JOIN {Main}[SpaceProgramFunctionalArea] fa ON r.FunctionalAreaId = fa.Id
                LEFT JOIN {Main}[SpaceProgramDepartment] d ON r.DepartmentId = d.Id
                LEFT JOIN SpaceProgramScenario s ON r.ScenarioId = s.Id
                ORDER BY r.Id")).ToList();

        public IEnumerable<RequirementExportModel> GetRoomRequirementsExport() => GetRequirementRows();

        public IEnumerable<Scenario> GetScenarios() => _scenarioRepository.GetAll();

        public IEnumerable<ScenariosModel> GetScenariosList() => _scenarioRepository.GetScenariosList();

        public Scenario GetScenario(int id) => _scenarioRepository.GetById(id);

        /// <summary>
        /// The first scenario flagged IsActive, or null when none is.
        /// </summary>
        public Scenario GetActiveScenario() => GetScenarios().FirstOrDefault(s => s.IsActive);

        /// <summary>Adds a scenario; an active one makes the others inactive.</summary>
        public void InsertScenario(Scenario scenario)
        {
            if (string.IsNullOrEmpty(scenario.ExternalId)) scenario.ExternalId = Guid.NewGuid().ToString();
            if (scenario.CreatedDate == default) scenario.CreatedDate = DateTime.UtcNow;
            // All scenarios are set inactive before the insert, so a new active scenario ends up
            // the only active one.
            if (scenario.IsActive) _scenarioRepository.SetScenariosInactive();
            _scenarioRepository.Insert(scenario);
        }

        public void UpdateScenario(Scenario scenario)
        {
            // Same rule as on insert: making this scenario active clears the flag on every other
            // one first.
            if (scenario.IsActive) _scenarioRepository.SetScenariosInactive();
            _scenarioRepository.Update(scenario);
        }

        public void DeleteScenario(int id)
        {
            var scenario = GetScenario(id);
            if (scenario == null) return;
            // Requirements are detached from the scenario before it is deleted, leaving them with
            // no scenario rather than an id that points nowhere.
            _requirementsRepository.Execute(c => c.Execute("UPDATE SpaceProgramRequirement SET ScenarioId = NULL WHERE ScenarioId = @Id", new { Id = id }));
            _scenarioRepository.Delete(scenario.ExternalId);
        }

        /// <summary>Makes the scenario the only active one.</summary>
        public void SetActiveScenario(int id)
        {
            var scenario = GetScenario(id);
            // With IsActive true, UpdateScenario clears every other scenario's flag before saving
            // this one.
            scenario.IsActive = true;
            UpdateScenario(scenario);
        }

        /// <summary>
        /// Each count loads the full list and counts it in memory.
        /// </summary>
        public int GetNoRequirements() => GetRequirements().Count();

        public int GetNoScenarios() => GetScenarios().Count();

        public int GetNoActualSpaces() => _actualSpaceRepository.GetAll().Count();

        public IEnumerable<Requirement> GetRoomRequirements() => GetRequirements();

        public IEnumerable<AdjacencyRule> GetAdjacencyRules() => _adjacencyRuleRepository.GetAll();

        public void InsertAdjacencyRule(AdjacencyRule adjacencyRule)
        {
            if (string.IsNullOrEmpty(adjacencyRule.ExternalId)) adjacencyRule.ExternalId = Guid.NewGuid().ToString();
            _adjacencyRuleRepository.Insert(adjacencyRule);
        }

        public void UpdateAdjacencyRule(AdjacencyRule adjacencyRule)
        {
            // The stored ExternalId is kept; whatever ExternalId the caller sent is replaced.
            var current = _adjacencyRuleRepository.GetById(adjacencyRule.Id);
            adjacencyRule.ExternalId = current.ExternalId;
            _adjacencyRuleRepository.Update(adjacencyRule);
        }

        public void DeleteAdjacencyRule(int id)
        {
            var rule = _adjacencyRuleRepository.GetById(id);
            if (rule != null) _adjacencyRuleRepository.Delete(rule);
        }

        /// <summary>The program per room type, level, functional area and department, with the requirement's parameters.</summary>
        public IEnumerable<RoomRequirementPivotSummaryModel> GetProjectSummary() =>
            GetRoomRequirementsWithParameters().Select(r =>
            {
                // GetRequirementRows runs its query again for every requirement, to find the row
                // with the same ExternalId that carries the joined names; First throws if none
                // matches. TotalArea is Area times NoRooms, so 12 and 4 give 48.
                var row = GetRequirementRows().First(x => x.ExternalId == r.ExternalId);
                return new RoomRequirementPivotSummaryModel
                {
                    RoomType = row.RoomType, Area = r.Area, NoRooms = r.NoRooms, TotalArea = r.Area * r.NoRooms, Level = row.Level,
                    FunctionalArea = row.FunctionalArea, Department = row.Department, RawCustomParameters = r.RawCustomParameters,
                    CustomParameters = r.CustomParameters.ToDictionary(p => p.Key, p => new RoomRequirementPivotSummaryParameterModel { Name = p.Value.Name, DataType = p.Value.DataType, Value = p.Value.Value })
                };
            }).ToList();

        public IEnumerable<RoomRequirementPivotSummaryDetailModel> GetProjectSummaryDetails() =>
            GetRequirementRows().Select(r => new RoomRequirementPivotSummaryDetailModel
            {
                ReqId = r.ReqId ?? 0, RoomType = r.RoomType, Area = r.Area, NoRooms = r.NoRooms, TotalArea = r.Area * r.NoRooms,
                Level = r.Level, FunctionalArea = r.FunctionalArea, Department = r.Department
            }).ToList();

        /// <summary>
        /// The area stacked on each level, by department, functional area or room type: the program from the
        /// requirements (the NoLevel categories: those without a level), the actual from the modelled spaces.
        /// </summary>
        public IEnumerable<StackingModel> GetStacking(int projectId, StackingCategory category, StackingChartType type)
        {
            // Actual stacking runs a stored query chosen by category. Any category not listed,
            // including ByDepartment, uses the departments query.
            if (type == StackingChartType.Actual)
            {
                var query = category == StackingCategory.ByFunctionalArea ? StackingQueries.STACKING_FUNCTIONALAREAS_ACTUAL
                    : category == StackingCategory.ByRoomType ? StackingQueries.STACKING_ROOMTYPES_ACTUAL
                    : category == StackingCategory.ByDepartmentNoLevelAssigned ? StackingQueries.STACKING_UNASSIGNED_DEPARTMENTS_ACTUAL
                    : category == StackingCategory.ByFunctionalAreaNoLevel ? StackingQueries.STACKING_UNASSIGNED_FUNCTIONALAREAS_ACTUAL
                    : category == StackingCategory.ByRoomTypeNoLevel ? StackingQueries.STACKING_UNASSIGNED_ROOMTYPES_ACTUAL
                    : StackingQueries.STACKING_DEPARTMENTS_ACTUAL;
                var stacks = _requirementsRepository.Get(c => c.Query<StackingModel>(query, new { ProjectId = projectId })).ToList();
                // Each row's RawStack JSON becomes its Stack list; a null or empty RawStack gives
                // an empty list.
                foreach (var stack in stacks) stack.Stack = string.IsNullOrEmpty(stack.RawStack) ? new List<StackingItem>() : JsonConvert.DeserializeObject<List<StackingItem>>(stack.RawStack);
                return stacks;
            }

            // Program stacking: the NoLevel categories take only requirements without a level and
            // put them into one Unassigned bar. The other categories take requirements with a
            // level and give one bar per project level, in Ordinal order.
            var noLevel = category == StackingCategory.ByDepartmentNoLevelAssigned || category == StackingCategory.ByFunctionalAreaNoLevel || category == StackingCategory.ByRoomTypeNoLevel;
            // Grouping key: functional area or room type for their two categories each, department
            // for all the rest.
            Func<RequirementExportModel, string> group =
                category == StackingCategory.ByFunctionalArea || category == StackingCategory.ByFunctionalAreaNoLevel ? r => r.FunctionalArea
                : category == StackingCategory.ByRoomType || category == StackingCategory.ByRoomTypeNoLevel ? (Func<RequirementExportModel, string>)(r => r.RoomType)
                : r => r.Department;
            var levels = _parametersRepository.Get(c => c.Query<Level>($"SELECT * FROM {Main}[SpaceProgramLevel] WHERE ProjectId = @ProjectId ORDER BY Ordinal", new { ProjectId = projectId })).ToList();
            // A requirement whose level name matches none of this project's levels lands in no
            // bar.
            var rows = GetRequirementRows().Where(r => noLevel ? r.Level == null : r.Level != null).ToList();
            var levelNames = noLevel ? new List<string> { null } : levels.Select(l => l.Name).ToList();
            return levelNames.Select(levelName =>
            {
                // For the Unassigned bar levelName is null, so no project level matches and both
                // LevelTotalArea and Percent come out as 0.
                var onLevel = rows.Where(r => r.Level == levelName).ToList();
                // Example: requirements of 2 rooms at 150 and 1 room at 200 total 500. On a level
                // with TotalArea 1000, Percent is 50, and stack groups of 300 and 200 get 60 and
                // 40.
                var total = onLevel.Sum(r => r.Area * r.NoRooms);
                var levelArea = levels.FirstOrDefault(l => l.Name == levelName)?.TotalArea ?? 0;
                return new StackingModel
                {
                    Level = levelName ?? "Unassigned",
                    RequirementTotalArea = total,
                    LevelTotalArea = levelArea,
                    Percent = levelArea == 0 ? 0 : Math.Round(total * 100 / levelArea, 2),
                    Stack = onLevel.GroupBy(r => group(r) ?? "(None)").Select(g => new StackingItem { Label = g.Key, Area = g.Sum(r => r.Area * r.NoRooms), Percent = total == 0 ? 0 : Math.Round(g.Sum(r => r.Area * r.NoRooms) * 100 / total, 2) }).ToList()
                };
            }).ToList();
        }

        /// <summary>Per day a requirement (program) or actual space was created, the running totals of each group.</summary>
        public IEnumerable<HistoryChartSummaryModel> GetProgramHistory(HistoryChartDataViewTypeEnum dataView, HistoryCategoryEnum category, HistoryChartTypeEnum type)
        {
            // Name column each row is grouped by; RoomTypes and any other value use the room type
            // name.
            var column = category == HistoryCategoryEnum.Levels ? "l.Name" : category == HistoryCategoryEnum.Departments ? "d.Name"
                : category == HistoryCategoryEnum.FunctionalAreas ? "fa.Name" : "rt.Name";
            // Program rows count a requirement's rooms, or its area times rooms. Actual rows count
            // 1 per modelled space, or its ActualArea. Actual rows take their group from the
            // space's requirement through an inner join, so spaces without a requirement are left
            // out.
            var sql = type == HistoryChartTypeEnum.Program
                ? $@"SELECT r.CreatedDate AS Date, {column} AS Category, {(dataView == HistoryChartDataViewTypeEnum.Area ? "r.Area * r.NoRooms" : "r.NoRooms")} AS Value
                     FROM SpaceProgramRequirement r"
                : $@"SELECT a.CreatedDate AS Date, {column} AS Category, {(dataView == HistoryChartDataViewTypeEnum.Area ? "a.ActualArea" : "1")} AS Value
                     FROM SpaceProgramActualSpace a JOIN SpaceProgramRequirement r ON a.RequirementId = r.Id";
            sql += $@" LEFT JOIN {Main}[SpaceProgramRoomType] rt ON r.RoomTypeId = rt.Id
                       LEFT JOIN {Main}[SpaceProgramLevel] l ON r.LevelId = l.Id
                       LEFT JOIN {Main}[SpaceProgramFunctionalArea] fa ON r.FunctionalAreaId = fa.Id
                       LEFT JOIN {Main}[SpaceProgramDepartment] d ON r.DepartmentId = d.Id";
            // Rows whose date is the DateTime default are dropped before the days are collected.
            var changes = _requirementsRepository.Get(c => c.Query<HistoryChartSummaryModel>(sql)).Where(h => h.Date != default).ToList();
            var days = changes.Select(h => h.Date.Date).Distinct().OrderBy(d => d).ToList();
            // For each day, every row created on or before it is summed per group, null names as
            // (None), so values are running totals. Example: 3 rooms on level A on day 1, then 2
            // on A and 1 on B on day 2, give A 3 for day 1, and A 5 and B 1 for day 2. A group
            // appears only from its first day.
            return days.SelectMany(day => changes.Where(h => h.Date.Date <= day).GroupBy(h => h.Category ?? "(None)")
                .Select(g => new HistoryChartSummaryModel { Date = day, Category = g.Key, Value = g.Sum(h => h.Value) })).ToList();
        }

        /// <summary>Per requirement: the rooms and area of the program against the modelled spaces.</summary>
        public IEnumerable<ActualVsProgramModel> GetActualVsProgramData()
        {
            // All actual spaces are loaded once and matched to requirements in memory by
            // RequirementId.
            var actuals = _actualSpaceRepository.GetAll().ToList();
            return _requirementsRepository.GetRequirements().Select(r =>
            {
                // As in GetProjectSummary, the joined names come from a fresh GetRequirementRows
                // query for each requirement.
                var row = GetRequirementRows().First(x => x.ExternalId == r.ExternalId);
                var spaces = actuals.Where(a => a.RequirementId == r.Id).ToList();
                // Example: 2 rooms of 50 give programArea 100; spaces of 45 and 60 give actualArea
                // 105, ActualAreaDiff 5, percentage 105 and NoRoomsDiff 0. A program area of 0
                // gives a percentage of 0, and a null ReqId falls back to the row Id.
                var programArea = r.Area * r.NoRooms;
                var actualArea = spaces.Sum(a => a.ActualArea);
                return new ActualVsProgramModel
                {
                    ReqId = r.ReqId ?? r.Id, RoomType = row.RoomType, ProgramNoRooms = r.NoRooms, ActualNoRooms = spaces.Count,
                    NoRoomsDiff = spaces.Count - r.NoRooms, ProgramTotalArea = programArea, ActualArea = actualArea,
                    ActualAreaDiff = actualArea - programArea, ActualAreaPercentage = programArea == 0 ? 0 : Math.Round(actualArea * 100 / programArea, 2),
                    ProgramLevel = row.Level, ProgramFunctionalArea = row.FunctionalArea, ProgramDepartment = row.Department
                };
            }).ToList();
        }

        /// <summary>
        /// Level is the space's own level, while room type, department and functional area come
        /// from its requirement. AreaVariance is actual minus target, so 45 against 50 gives -5.
        /// </summary>
        public IEnumerable<ActualSpaceDetailModel> GetActualSpaceDetails() =>
            _requirementsRepository.Get(c => c.Query<ActualSpaceDetailModel>($@"
                SELECT r.ReqId, a.UniqueId, rt.Name AS RoomType, a.CADType, r.Area AS TargetArea, a.ActualArea, a.ActualArea - r.Area AS AreaVariance,
                       l.Name AS Level, d.Name AS Department, fa.Name AS FunctionalArea, CAST(a.ModelRefId AS NVARCHAR(50)) AS CADModel
                FROM SpaceProgramActualSpace a
                LEFT JOIN SpaceProgramRequirement r ON a.RequirementId = r.Id
                LEFT JOIN {Main}[SpaceProgramRoomType] rt ON r.RoomTypeId = rt.Id
                LEFT JOIN {Main}[SpaceProgramLevel] l ON a.LevelId = l.Id
                LEFT JOIN {Main}[SpaceProgramFunctionalArea] fa ON r.FunctionalAreaId = fa.Id
                LEFT JOIN {Main}[SpaceProgramDepartment] d ON r.DepartmentId = d.Id")).ToList();

        /// <summary>Per modelled space and FFE code: the quantity the room type requires against the quantity modelled.</summary>
        public IEnumerable<FFEActualVsProgramModel> FFEActualVsProgram()
        {
            // One row per space and FFE item; a space with no items still gives one row with a
            // null FFECode, which keeps the room in the grouping but adds no code.
            var rows = _requirementsRepository.Get(c => c.Query<(string ActualRoom, int RoomTypeId, string FFECode, int Quantity)>(@"
                SELECT a.UniqueId AS ActualRoom, r.RoomTypeId, f.FFECode, f.Quantity
                FROM SpaceProgramActualSpace a
                JOIN SpaceProgramRequirement r ON a.RequirementId = r.Id
                LEFT JOIN SpaceProgramActualSpaceFFEItem f ON f.ActualSpaceId = a.Id")).ToList();
            // Required quantities for every room type, with the catalog item's name and category
            // joined by FFECode.
            var required = _parametersRepository.Get(c => c.Query<(int RoomTypeId, string FFECode, int Quantity, string Name, string Category)>($@"
                SELECT q.RoomTypeId, q.FFECode, q.Quantity, i.Name, i.Category
                FROM {Main}[SpaceProgramRoomTypeFFERequirement] q
                LEFT JOIN {Main}[SpaceProgramFFECatalogItem] i ON i.FFECode = q.FFECode")).ToList();
            var result = new List<FFEActualVsProgramModel>();
            foreach (var room in rows.GroupBy(r => (r.ActualRoom, r.RoomTypeId)))
            {
                // Codes are the union of those modelled in the room and those its room type
                // requires, so required items that are missing and extras that were never planned
                // both appear.
                var codes = room.Where(r => r.FFECode != null).Select(r => r.FFECode).Union(required.Where(q => q.RoomTypeId == room.Key.RoomTypeId).Select(q => q.FFECode)).Distinct();
                foreach (var code in codes)
                {
                    // Example: 2 required and 1 modelled give a difference of -1 and Under; a code
                    // with nothing required gives NotPlanned whatever the modelled count.
                    var planned = required.Where(q => q.RoomTypeId == room.Key.RoomTypeId && q.FFECode == code).Sum(q => q.Quantity);
                    var actual = room.Where(r => r.FFECode == code).Sum(r => r.Quantity);
                    // Name and category come from the first requirement row with this code in any
                    // room type; when none has it, the default tuple leaves both null.
                    var item = required.FirstOrDefault(q => q.FFECode == code);
                    result.Add(new FFEActualVsProgramModel
                    {
                        ActualRoom = room.Key.ActualRoom, FFEItem = code, FFEName = item.Name, FFECategory = item.Category,
                        QuantityPlanned = planned, QuantityActual = actual, QuantityDifference = actual - planned,
                        FFEStatus = planned == 0 ? FFEStatusEnum.NotPlanned : actual < planned ? FFEStatusEnum.Under : actual > planned ? FFEStatusEnum.Over : FFEStatusEnum.Met
                    });
                }
            }
            return result;
        }

        /// <summary>Per Revit model: how many spaces and FFE items it holds.</summary>
        public IEnumerable<RevitModelActualModel> RevitModelsActuals() =>
            _requirementsRepository.Get(c => c.Query<RevitModelActualModel>(@"
                SELECT a.ModelRefId, COUNT(DISTINCT a.Id) AS NumSpaces, COUNT(f.Id) AS NumFFE, CAST(a.ModelRefId AS NVARCHAR(50)) AS Name
                FROM SpaceProgramActualSpace a LEFT JOIN SpaceProgramActualSpaceFFEItem f ON f.ActualSpaceId = a.Id
                GROUP BY a.ModelRefId")).ToList();

        /// <summary>Deletes the requirements with their parameter values, the scenarios and the adjacency rules.</summary>
        public void ClearProgramData() =>
            _requirementsRepository.Execute(c =>
            {
                // Parameter values are deleted before the requirements they belong to; actual
                // spaces and their FFE items are left in place.
                c.Execute("DELETE FROM SpaceProgramRoomRequirementParameter");
                c.Execute("DELETE FROM SpaceProgramRequirement");
                c.Execute("DELETE FROM SpaceProgramScenario");
                c.Execute("DELETE FROM SpaceProgramAdjacencyRule");
            });

        private void ClearSetup(string projectId, params string[] statements) =>
            _parametersRepository.Execute(c =>
            {
                var id = c.QueryFirstOrDefault<int?>("SELECT Id FROM Project WHERE ExternalId = @ExternalId", new { ExternalId = projectId });
                if (id == null) return;
                foreach (var statement in statements) c.Execute(statement, new { ProjectId = id });
            });

        /// <summary>
        /// Room type links to the project's parameters go before the parameters themselves; values
        /// stored on requirements are not touched.
        /// </summary>
        public void ClearParametersData(string projectId) => ClearSetup(projectId,
            "DELETE FROM SpaceProgramRoomTypeParameter WHERE ParameterId IN (SELECT Id FROM SpaceProgramParameter WHERE ProjectId = @ProjectId)",
            "DELETE FROM SpaceProgramParameter WHERE ProjectId = @ProjectId");

        public void ClearRoomTypeData(string projectId)
        {
            // The whole program is cleared first, since requirements refer to room types; then the
            // room types' parameter links and FFE requirements go before the room types.
            ClearProgramData();
            ClearSetup(projectId,
                "DELETE FROM SpaceProgramRoomTypeParameter WHERE RoomTypeId IN (SELECT Id FROM SpaceProgramRoomType WHERE ProjectId = @ProjectId)",
                "DELETE FROM SpaceProgramRoomTypeFFERequirement WHERE RoomTypeId IN (SELECT Id FROM SpaceProgramRoomType WHERE ProjectId = @ProjectId)",
                "DELETE FROM SpaceProgramRoomType WHERE ProjectId = @ProjectId");
        }

        public void ClearLevelData(string projectId)
        {
            // Every requirement in the project database loses its level before the project's
            // levels are deleted.
            _requirementsRepository.Execute(c => c.Execute("UPDATE SpaceProgramRequirement SET LevelId = NULL"));
            ClearSetup(projectId, "DELETE FROM SpaceProgramLevel WHERE ProjectId = @ProjectId");
        }

        public void ClearFunctionalAreaData(string projectId)
        {
            // Same order as for levels: requirements are unlinked from all functional areas first.
            _requirementsRepository.Execute(c => c.Execute("UPDATE SpaceProgramRequirement SET FunctionalAreaId = NULL"));
            ClearSetup(projectId, "DELETE FROM SpaceProgramFunctionalArea WHERE ProjectId = @ProjectId");
        }

        public void ClearDepartmentsData(string projectId)
        {
            // Same order again: every requirement's department is cleared before the departments
            // are deleted.
            _requirementsRepository.Execute(c => c.Execute("UPDATE SpaceProgramRequirement SET DepartmentId = NULL"));
            ClearSetup(projectId, "DELETE FROM SpaceProgramDepartment WHERE ProjectId = @ProjectId");
        }
    }

    /// <summary>
    /// Each method takes the ids to delete and removes each one in turn.
    /// </summary>
    public interface IProgramGroupingService
    {
        void DeleteLevelGrouping(IEnumerable<int> levelIds);
        void DeleteFunctionalAreaGrouping(IEnumerable<int> functionalAreaIds);
        void DeleteDepartmentGrouping(IEnumerable<int> departmentIds);
    }

    /// <summary>Deletes levels and functional areas, taking them off the requirements that use them.</summary>
    public class ProgramGroupingService : IProgramGroupingService
    {
        private readonly RequirementsRepository _requirementsRepository;
        private readonly LevelRepository _levelRepository;
        private readonly FunctionalAreaRepository _functionalAreaRepository;
        private readonly DepartmentRepository _departmentRepository;

        public ProgramGroupingService(RequirementsRepository requirementsRepository, LevelRepository levelRepository, FunctionalAreaRepository functionalAreaRepository,
            DepartmentRepository departmentRepository)
        {
            _requirementsRepository = requirementsRepository;
            _levelRepository = levelRepository;
            _functionalAreaRepository = functionalAreaRepository;
            _departmentRepository = departmentRepository;
        }

        public void DeleteLevelGrouping(IEnumerable<int> levelIds)
        {
            foreach (var id in levelIds)
            {
                // Requirements are unlinked before each level goes; an id with no level still runs
                // the update and then skips the delete.
                _requirementsRepository.Execute(c => c.Execute("UPDATE SpaceProgramRequirement SET LevelId = NULL WHERE LevelId = @Id", new { Id = id }));
                var level = _levelRepository.GetById(id);
                if (level != null) _levelRepository.Delete(level);
            }
        }

        public void DeleteFunctionalAreaGrouping(IEnumerable<int> functionalAreaIds)
        {
            foreach (var id in functionalAreaIds)
            {
                // Same order as for levels: unlink the requirements, then delete the functional
                // area if it exists.
                _requirementsRepository.Execute(c => c.Execute("UPDATE SpaceProgramRequirement SET FunctionalAreaId = NULL WHERE FunctionalAreaId = @Id", new { Id = id }));
                var area = _functionalAreaRepository.GetById(id);
                if (area != null) _functionalAreaRepository.Delete(area);
            }
        }
    

        /// <summary>Deletes departments with their sub-departments.</summary>
        public void DeleteDepartmentGrouping(IEnumerable<int> departmentIds)
        {
            foreach (var id in departmentIds)
            {
                // An unknown id is skipped, along with any search for its children.
                var department = _departmentRepository.GetById(id);
                if (department == null) continue;
                // Children are found among the departments of the same project by ParentId and
                // deleted depth-first through this method before their parent. For example, 5 with
                // child 8 and grandchild 12 deletes 12, then 8, then 5, each after its
                // requirements are unlinked.
                DeleteDepartmentGrouping(_departmentRepository.GetDepartments(department.ProjectId).Where(d => d.ParentId == id).Select(d => d.Id).ToList());
                _requirementsRepository.Execute(c => c.Execute("UPDATE SpaceProgramRequirement SET DepartmentId = NULL WHERE DepartmentId = @Id", new { Id = id }));
                _departmentRepository.Delete(department);
            }
        }
    }
}
