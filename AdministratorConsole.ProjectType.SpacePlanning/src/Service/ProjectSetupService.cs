/*
 * Keeps a space-planning project's setup (custom parameters, levels, functional areas, departments
 * and room types) by wrapping repository calls with a few rules of its own. Inserts give a record
 * a new GUID external id when it has none, and parameter saves stamp a UTC time and store the
 * result of the formula check on the parameter itself. Formulas name values in square brackets:
 * FormulaNames pulls those names out, and Evaluate runs the expression through a DataTable
 * computed column. Both formula validation and UpdateCalculatedParameters use this pair. The
 * delete methods clear a record's dependent rows before the record itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models;
using AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements;

namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    public interface IProjectSetupService
    {
        RequirementsRepository RequirementsRepository { get; set; }
        IEnumerable<ParameterCategory> GetParameterCategories();
        IEnumerable<Parameter> GetParameters(int projectId);
        IEnumerable<Parameter> GetParameters(int projectId, int roomTypeId);
        Parameter GetParameter(int parameterId);
        void InsertParameter(Parameter parameter);
        void UpdateParameter(Parameter parameter);
        void Delete(int parameterId);
        void UpdateParametersDisplayOrder(int projectId, int draggingIndex, int targetIndex);
        string ValidateFormulaForCalculatedParemeter(Parameter parameter);
        IEnumerable<Level> GetLevels(int projectId);
        Level GetLevel(int levelId);
        void InsertLevel(Level level);
        void UpdateLevel(Level level);
        IEnumerable<FunctionalArea> GetFunctionalAreas(int projectId);
        FunctionalArea GetFunctionalArea(int functionalAreaId);
        void InsertFunctionalArea(FunctionalArea functionalArea);
        void UpdateFunctionalArea(FunctionalArea functionalArea);
        IEnumerable<Department> GetDepartments(int projectId);
        IEnumerable<Department> GetDepartmentsByExternalId(string projectExternalId);
        void InsertDepartment(Department department);
        void UpdateDepartment(Department department);
        void ReparentDepartment(Department department);
        IEnumerable<RoomType> GetRoomTypes(int projectId);
        RoomType GetRoomType(int roomTypeId);
        RoomType GetRoomType(string externalId);
        void InsertRoomType(RoomType roomType);
        void UpdateRoomType(RoomType roomType);
        void DeleteRoomType(int roomTypeId);
        void SetParameterValue(int roomTypeId, int parameterId, string value);
        void UpdateCalculatedParameters(RoomType roomType, int projectId);
        IEnumerable<RoomTypeFFERequirementModel> GetFFERequirements(string roomTypeId);
        IEnumerable<RoomTypeFFEItem> GetRoomTypeFFEItems(int projectId);
        FFECatalog GetActiveFFECatalog(int projectId);
        IEnumerable<string> GetAdjacencyTypes();
        IEnumerable<string> GetAdjacencyRequirementTypes();
    }

    /// <summary>
    /// Project setup of space planning: the custom parameters (with calculated ones), levels, functional
    /// areas, departments and room types of a project, over the plug-in's repositories.
    /// </summary>
    public class ProjectSetupService : IProjectSetupService
    {
        private readonly ParametersRepository _parametersRepository;
        private readonly LevelRepository _levelRepository;
        private readonly FunctionalAreaRepository _functionalAreaRepository;
        private readonly DepartmentRepository _departmentRepository;
        private readonly RoomTypeRepository _roomTypeRepository;
        private readonly ProjectSettingRepository _projectSettingRepository;
        private readonly FFECatalogItemRepository _ffeCatalogItemRepository;

        public ProjectSetupService(ParametersRepository parametersRepository, LevelRepository levelRepository, FunctionalAreaRepository functionalAreaRepository,
            DepartmentRepository departmentRepository, RoomTypeRepository roomTypeRepository, ProjectSettingRepository projectSettingRepository,
            FFECatalogItemRepository ffeCatalogItemRepository)
        {
            _parametersRepository = parametersRepository;
            _levelRepository = levelRepository;
            _functionalAreaRepository = functionalAreaRepository;
            _departmentRepository = departmentRepository;
            _roomTypeRepository = roomTypeRepository;
            _projectSettingRepository = projectSettingRepository;
            _ffeCatalogItemRepository = ffeCatalogItemRepository;
        }

        /// <summary>The project's requirements, for checking formulas against the program's values.</summary>
        public RequirementsRepository RequirementsRepository { get; set; }

        public IEnumerable<ParameterCategory> GetParameterCategories() => _parametersRepository.GetCategories();

        /// <summary>
        /// Sorted by Ordinal so that list positions match display positions, which
        /// UpdateParametersDisplayOrder relies on; the room-type overload below returns the
        /// repository's order unsorted.
        /// </summary>
        public IEnumerable<Parameter> GetParameters(int projectId) => _parametersRepository.GetParameters(projectId).OrderBy(p => p.Ordinal);

        public IEnumerable<Parameter> GetParameters(int projectId, int roomTypeId) => _parametersRepository.GetParametersForRoomType(projectId, roomTypeId);

        public Parameter GetParameter(int parameterId) => _parametersRepository.GetParameter(parameterId);

        public void InsertParameter(Parameter parameter)
        {
            // A missing external id gets a fresh GUID; an existing one is kept as given.
            if (string.IsNullOrEmpty(parameter.ExternalId)) parameter.ExternalId = Guid.NewGuid().ToString();
            parameter.LastModifiedUtc = DateTime.UtcNow;
            // The check runs before the insert so Error and HasError are saved with the row.
            CheckFormula(parameter);
            _parametersRepository.InsertParameter(parameter);
        }

        public void UpdateParameter(Parameter parameter)
        {
            parameter.LastModifiedUtc = DateTime.UtcNow;
            CheckFormula(parameter);
            _parametersRepository.UpdateParameter(parameter);
        }

        private void CheckFormula(Parameter parameter)
        {
            // Only calculated parameters are checked; any other parameter has its error cleared.
            // Validation returns an empty string on success, so HasError ends up false for both
            // the null and the empty case.
            parameter.Error = parameter.IsCalculatedParameter ? ValidateFormulaForCalculatedParemeter(parameter) : null;
            parameter.HasError = !string.IsNullOrEmpty(parameter.Error);
        }

        public void Delete(int parameterId)
        {
            var parameter = _parametersRepository.GetParameter(parameterId);
            if (parameter == null) return;
            // Room-type values that refer to this parameter go first, so no stored value is left
            // pointing at a removed parameter.
            _parametersRepository.DeleteRoomTypeParameters(parameterId);
            _parametersRepository.Delete(parameter);
        }

        /// <summary>Moves the parameter at draggingIndex to targetIndex and renumbers the ordinals.</summary>
        public void UpdateParametersDisplayOrder(int projectId, int draggingIndex, int targetIndex)
        {
            var parameters = GetParameters(projectId).ToList();
            // An index outside the list makes the call do nothing.
            if (draggingIndex < 0 || draggingIndex >= parameters.Count || targetIndex < 0 || targetIndex >= parameters.Count) return;
            var moved = parameters[draggingIndex];
            parameters.RemoveAt(draggingIndex);
            parameters.Insert(targetIndex, moved);
            // Example: A, B, C, D with ordinals 0 to 3, dragging 0 to 2 gives B, C, A, D. B, C and
            // A get new ordinals 0, 1 and 2 and are written; D keeps ordinal 3 and is skipped, so
            // only changed rows are updated.
            for (var i = 0; i < parameters.Count; i++)
            {
                if (parameters[i].Ordinal == i) continue;
                parameters[i].Ordinal = i;
                _parametersRepository.UpdateParameter(parameters[i]);
            }
        }

        /// <summary>
        /// Checks a calculated parameter's formula: the names in square brackets must be parameters of the
        /// project (or Area / NoRooms / TotalArea), and the expression must evaluate with them. Returns the
        /// error message, or an empty string when the formula is valid.
        /// </summary>
        public string ValidateFormulaForCalculatedParemeter(Parameter parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter.Formula)) return "The formula is empty.";
            // The parameter's own name is left out of the known names, so a formula that names its
            // own parameter is reported as unknown. Five built-in names are accepted besides the
            // project's parameters.
            var known = GetParameters(parameter.ProjectId).Where(p => p.Name != parameter.Name).Select(p => p.Name).ToList();
            known.AddRange(new[] { "Area", "NoRooms", "TotalArea", "Occupancy", "GrossFactor" });
            // Names are matched ignoring case, so [area] passes as Area. Duplicates in the formula
            // are each listed if unknown.
            var missing = FormulaNames(parameter.Formula).Where(n => !known.Contains(n, StringComparer.OrdinalIgnoreCase)).ToList();
            if (missing.Any()) return "Unknown parameter(s) in formula: " + string.Join(", ", missing);
            try
            {
                // Every distinct name is bound to 1m, so this checks only syntax and types. For
                // example, [A]/[B] gives 1 rather than dividing by zero. Distinct is needed
                // because ToDictionary throws on a repeated key.
                Evaluate(parameter.Formula, FormulaNames(parameter.Formula).Distinct().ToDictionary(n => n, n => (object)1m));
                return string.Empty;
            }
            catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException || ex is InvalidCastException || ex is FormatException)
            {
                // Only these four exception types become a message; any other exception reaches
                // the caller.
                return "Invalid formula: " + ex.Message;
            }
        }

        /// <summary>
        /// Takes each non-empty run of text between [ and ], keeping repeats. For example,
        /// "[Area]*[NoRooms]+[Area]" yields Area, NoRooms, Area.
        /// </summary>
        internal static IEnumerable<string> FormulaNames(string formula) =>
            Regex.Matches(formula, @"\[([^\]]+)\]").Cast<Match>().Select(m => m.Groups[1].Value);

        /// <summary>Evaluates a formula with the given values for the names in square brackets.</summary>
        internal static object Evaluate(string formula, IDictionary<string, object> values)
        {
            // A single-row DataTable lets DataColumn expression syntax do the parsing and
            // arithmetic; the table is disposed on return.
            using (var table = new DataTable())
            {
                // A decimal value gives a decimal column, and anything else (text or null) gives a
                // string column. Mixing text into arithmetic is therefore left to the DataTable's
                // own conversion rules.
                foreach (var value in values)
                    table.Columns.Add(value.Key, value.Value is decimal ? typeof(decimal) : typeof(string));
                // The formula becomes the Expression of a computed column, and its bracketed names
                // resolve to the columns added above. A bad expression throws here, before any row
                // exists.
                table.Columns.Add("__result", typeof(object), formula);
                var row = table.NewRow();
                // A null value is stored as DBNull, because a DataRow cell cannot hold a CLR null.
                foreach (var value in values) row[value.Key] = value.Value ?? DBNull.Value;
                table.Rows.Add(row);
                // The computed column is evaluated when it is read, from the row's current values.
                return row["__result"];
            }
        }

        public IEnumerable<Level> GetLevels(int projectId) => _levelRepository.GetLevels(projectId);

        public Level GetLevel(int levelId) => _levelRepository.GetLevel(levelId);

        public void InsertLevel(Level level)
        {
            if (string.IsNullOrEmpty(level.ExternalId)) level.ExternalId = Guid.NewGuid().ToString();
            _levelRepository.InsertLevel(level);
        }

        public void UpdateLevel(Level level) => _levelRepository.UpdateLevel(level);

        public IEnumerable<FunctionalArea> GetFunctionalAreas(int projectId) => _functionalAreaRepository.GetFunctionalAreas(projectId);

        public FunctionalArea GetFunctionalArea(int functionalAreaId) => _functionalAreaRepository.GetById(functionalAreaId);

        public void InsertFunctionalArea(FunctionalArea functionalArea)
        {
            if (string.IsNullOrEmpty(functionalArea.ExternalId)) functionalArea.ExternalId = Guid.NewGuid().ToString();
            _functionalAreaRepository.Insert(functionalArea);
        }

        public void UpdateFunctionalArea(FunctionalArea functionalArea) => _functionalAreaRepository.Update(functionalArea);

        public IEnumerable<Department> GetDepartments(int projectId) => _departmentRepository.GetDepartments(projectId);

        /// <summary>
        /// Finds the project's numeric id by its external id with a direct query on the
        /// repository's connection. When no project matches, the result is null, the pattern fails
        /// and an empty sequence is returned instead of a query by id.
        /// </summary>
        public IEnumerable<Department> GetDepartmentsByExternalId(string projectExternalId) =>
            _departmentRepository.Get(c => Dapper.SqlMapper.QueryFirstOrDefault<int?>(c, "SELECT Id FROM Project WHERE ExternalId = @ExternalId", new { ExternalId = projectExternalId })) is int projectId
                ? GetDepartments(projectId) : Enumerable.Empty<Department>();

        public void InsertDepartment(Department department)
        {
            if (string.IsNullOrEmpty(department.ExternalId)) department.ExternalId = Guid.NewGuid().ToString();
            SetParent(department);
            _departmentRepository.Insert(department);
        }

        public void UpdateDepartment(Department department)
        {
            // The stored record is found by external id first and by id otherwise; its id then
            // overwrites the incoming one.
            var current = _departmentRepository.GetByExternalId(department.ExternalId) ?? _departmentRepository.GetById(department.Id);
            department.Id = current.Id;
            // A zero ProjectId means the caller did not set one, so the stored project is kept.
            if (department.ProjectId == 0) department.ProjectId = current.ProjectId;
            // A null ParentExternalId keeps the stored parent. An empty one goes through SetParent
            // and makes the department top-level.
            if (department.ParentExternalId == null) department.ParentId = current.ParentId; else SetParent(department);
            _departmentRepository.Update(department);
        }

        /// <summary>Moves a department under the department named by ParentExternalId (the top when empty).</summary>
        public void ReparentDepartment(Department department)
        {
            // The stored department is loaded so that only its parent changes; every other field
            // is written back as stored.
            var current = _departmentRepository.GetByExternalId(department.ExternalId);
            current.ParentExternalId = department.ParentExternalId;
            SetParent(current);
            _departmentRepository.Update(current);
        }

        private void SetParent(Department department)
        {
            // An empty parent external id means top level.
            if (string.IsNullOrEmpty(department.ParentExternalId)) { department.ParentId = null; return; }
            // An external id that matches no department also leaves ParentId null, which places
            // the department at the top.
            department.ParentId = _departmentRepository.GetByExternalId(department.ParentExternalId)?.Id;
        }

        public IEnumerable<RoomType> GetRoomTypes(int projectId) => _roomTypeRepository.GetRoomTypes(projectId);

        public RoomType GetRoomType(int roomTypeId) => _roomTypeRepository.GetById(roomTypeId);

        public RoomType GetRoomType(string externalId) => _roomTypeRepository.GetByExternalId(externalId);

        public void InsertRoomType(RoomType roomType)
        {
            if (string.IsNullOrEmpty(roomType.ExternalId)) roomType.ExternalId = Guid.NewGuid().ToString();
            _roomTypeRepository.Insert(roomType);
        }

        public void UpdateRoomType(RoomType roomType) => _roomTypeRepository.Update(roomType);

        public void DeleteRoomType(int roomTypeId)
        {
            var roomType = _roomTypeRepository.GetById(roomTypeId);
            if (roomType == null) return;
            // Parameter values and FFE requirements are deleted before the room type so none are
            // left referring to it.
            _roomTypeRepository.DeleteRoomTypeParameters(roomTypeId);
            _roomTypeRepository.DeleteRoomTypeFFERequirements(roomTypeId);
            _roomTypeRepository.Delete(roomType);
        }

        public void SetParameterValue(int roomTypeId, int parameterId, string value)
        {
            // Works as an upsert: the row is inserted when none exists for this room type and
            // parameter, and updated otherwise.
            if (_parametersRepository.GetRoomTypeParameter(roomTypeId, parameterId) == null)
                _parametersRepository.InsertRoomTypeParameter(roomTypeId, parameterId, value);
            else
                _parametersRepository.UpdateRoomTypeParameter(roomTypeId, parameterId, value);
        }

        /// <summary>Computes the room type's calculated parameters from its other values.</summary>
        public void UpdateCalculatedParameters(RoomType roomType, int projectId)
        {
            var parameters = GetParameters(projectId, roomType.Id).ToList();
            // Keys ignore case, matching how validation compares names. Area, GrossFactor and
            // Occupancy are seeded from the room type; Occupancy is cast to decimal so it gets a
            // decimal column in Evaluate.
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "Area", roomType.Area }, { "GrossFactor", roomType.GrossFactor }, { "Occupancy", (decimal)roomType.Occupancy }
            };
            foreach (var p in parameters.Where(p => !p.IsCalculatedParameter))
                values[p.Name] = decimal.TryParse(p.Value, out var number) ? number : (object)p.Value;
            // Formulas run in list order, and their results are written to the store but not added
            // to values. A formula that names another calculated parameter therefore sees null for
            // it.
            foreach (var p in parameters.Where(p => p.IsCalculatedParameter && !string.IsNullOrEmpty(p.Formula)))
            {
                try
                {
                    // A name with no value here, such as NoRooms or TotalArea, is bound to null
                    // and so becomes DBNull in a string column.
                    var names = FormulaNames(p.Formula).Distinct().ToDictionary(n => n, n => values.TryGetValue(n, out var v) ? v : null);
                    SetParameterValue(roomType.Id, p.Id, Convert.ToString(Evaluate(p.Formula, names)));
                }
                catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException || ex is InvalidCastException || ex is FormatException)
                {
                    // When a formula fails to evaluate, the stored value is set to null rather
                    // than keeping an old result.
                    SetParameterValue(roomType.Id, p.Id, null);
                }
            }
        }

        public IEnumerable<RoomTypeFFERequirementModel> GetFFERequirements(string roomTypeId) => _roomTypeRepository.GetFFERequirements(roomTypeId);

        public IEnumerable<RoomTypeFFEItem> GetRoomTypeFFEItems(int projectId) => _roomTypeRepository.GetRoomTypeFFEItems(projectId);

        public FFECatalog GetActiveFFECatalog(int projectId) => _projectSettingRepository.GetActiveFFECatalog(projectId);

        /// <summary>
        /// Fixed lists; neither comes from the repositories or depends on the project.
        /// </summary>
        public IEnumerable<string> GetAdjacencyTypes() => new[] { "Adjacent", "Near", "Separated" };

        public IEnumerable<string> GetAdjacencyRequirementTypes() => new[] { "Required", "Preferred", "Avoid" };
    }
}
