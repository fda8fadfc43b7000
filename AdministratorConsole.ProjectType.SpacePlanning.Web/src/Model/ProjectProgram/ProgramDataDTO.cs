/*
 * Describes spreadsheet ranges for program, room type, scenario, level, functional area and
 * department data, and checks their cells against per-type rules. ProgramValidator holds a fixed
 * table of expected columns for each ProgramDataType. GetValidationRules joins that table, plus
 * any Program or RoomType custom parameters, with a range's DalrafenFieldMapping to get one rule
 * per column index. ValidateProgramData then walks the range's existing cells row by row, applies
 * the rule for each mapped column, and replaces the range's ValidationErrors with one entry per
 * failing row. DalrafenFieldMapping must be filled before validation, because every rule is found
 * through it.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram
{
    /// <summary>
    /// Groups one ProgramDataRange per kind of imported data; each range carries its own column
    /// mapping, custom parameters and validation results.
    /// </summary>
    public class DataRangeConfiguration
    {
        public ProgramDataRange Program { get; set; }
        public ProgramDataRange RoomTypes { get; set; }
        public ProgramDataRange Scenarios { get; set; }
        public ProgramDataRange Levels { get; set; }
        public ProgramDataRange FunctionalAreas { get; set; }
        public ProgramDataRange Departments { get; set; }
    }

    /// <summary>
    /// Holds one range's import settings and results. Source selects which column table
    /// ProgramValidator uses, while in this validator Type is used only as the prefix of
    /// blank-field messages.
    /// </summary>
    public class ProgramDataRange
    {
        /// <summary>
        /// Maps a column key to a column index. Keys are the FieldName values from
        /// ProgramValidator, or, for custom parameters, the Source name followed by the parameter
        /// name. The indices are matched against each cell's ColumnIndex, so they must use the same
        /// numbering. It must not be null when rules are built.
        /// </summary>
        public Dictionary<string, int> DalrafenFieldMapping { get; set; }
        public string ImportResults { get; set; }
        public ProgramDataType Source { get; set; }
        public string DalrafenDataSource { get; set; }
        public SpreadsheetDataRangeSourceType Type { get; set; }
        public List<SpreadsheetHeader> AvailableHeaders { get; set; }
        /// <summary>
        /// Starts empty; ValidateProgramData clears and refills it on each run, so after a run it
        /// holds just that run's errors.
        /// </summary>
        public List<ProgramValidationError> ValidationErrors { get; set; } = new List<ProgramValidationError>();
        /// <summary>
        /// May be null or empty. It is read only when Source is Program or RoomType, and each entry
        /// adds a rule only when its key is found in DalrafenFieldMapping.
        /// </summary>
        public List<ProgramCustomParameter> CustomParameters { get; set; }
        /// <summary>
        /// The project's requirements, which ValidateProgramData checks a Program range's rows against.
        /// </summary>
        public List<Requirement> Requirements { get; set; } = new List<Requirement>();
    }

    /// <summary>
    /// One expected column in ProgramValidator's table. FieldName is the unique key looked up in
    /// DalrafenFieldMapping, while TargetFieldName can repeat within a list, as several Program
    /// entries all target Name.
    /// </summary>
    public class ProgramDataMapping
    {
        public bool IsLookupField { get; set; }
        public string TargetFieldName { get; set; }
        public bool IsRequired { get; set; }
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        public CellValueType ExpectedType { get; set; }


    }

    /// <summary>
    /// A user-defined column for Program or RoomType data: Name builds the mapping key, DataType
    /// picks the expected cell type, and Description becomes the display name used in errors.
    /// </summary>
    public class ProgramCustomParameter
    {
        public int ParameterId { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string Range { get; set; }
        public bool IsCalculatedParameter { get; set; }
    }

    /// <summary>
    /// One entry per failing row: Data names the row and Issue holds that row's messages joined by
    /// line breaks.
    /// </summary>
    public class ProgramValidationError
    {
        public string Data { get; set; }
        public string Issue { get; set; }
    }

    /// <summary>
    /// The check applied to one column index, built either from a ProgramDataMapping or from a
    /// custom parameter; rules built from custom parameters are never required.
    /// </summary>
    public class ValidationRule 
    {
        public string TargetFieldName { get; set; }
        public bool IsRequired { get; set; }
        public string ColumnName { get; set; }
        public CellValueType ColumnExpectedType { get; set; }
        public int ColumnIndex { get; set; }
        public string DisplayName { get; set; }
        public bool IsCustomParameter { get; set; }
    }

    public static class ProgramValidator
    {
        /// <summary>
        /// Because this is an expression-bodied property, it is built anew on each access, so
        /// callers get fresh lists they can change without affecting later calls. Indexing it with
        /// a ProgramDataType that has no entry throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<ProgramDataType, List<ProgramDataMapping>> ProgramValidatorMapping => new Dictionary<ProgramDataType, List<ProgramDataMapping>>
        {
            {ProgramDataType.Program, new List<ProgramDataMapping>
                {
                    new ProgramDataMapping{ FieldName = "ProgramRoomExternalId", DisplayName = "Id", ExpectedType = CellValueType.Text, TargetFieldName = "ExternalId"},
                    new ProgramDataMapping{ FieldName = "ProgramRoomRequirementId", DisplayName = "ReqId", ExpectedType = CellValueType.Numeric, TargetFieldName = "ReqId"},
                    new ProgramDataMapping{FieldName = "ProgramRoomRequirement", DisplayName = "Room Requirement", ExpectedType = CellValueType.Text, TargetFieldName = "Name" ,IsRequired = true },
                    new ProgramDataMapping{FieldName = "ProgramNoRooms", DisplayName = "No Rooms", ExpectedType = CellValueType.Numeric, TargetFieldName = "NoRooms", IsLookupField = true } ,
                    new ProgramDataMapping{ FieldName = "ProgramArea", DisplayName = "Area", ExpectedType = CellValueType.Numeric, TargetFieldName="Area" },
                    new ProgramDataMapping{ FieldName = "ProgramLevel", DisplayName = "Level", ExpectedType = CellValueType.Text, TargetFieldName="Name" },
                    new ProgramDataMapping{ FieldName = "ProgramScenario", DisplayName = "Scenario", ExpectedType = CellValueType.Text, TargetFieldName="Name" },
                    new ProgramDataMapping{ FieldName = "ProgramFunctionalArea", DisplayName = "Functional Area", ExpectedType = CellValueType.Text, TargetFieldName="Name" },
                    new ProgramDataMapping{ FieldName = "ProgramDepartment", DisplayName = "Department", ExpectedType = CellValueType.Text, TargetFieldName="Name" }
                }
            },
            {ProgramDataType.RoomType, new List<ProgramDataMapping>
                {
                    new ProgramDataMapping{ FieldName = "RoomTypeName", DisplayName = "Name", ExpectedType = CellValueType.Text, TargetFieldName="Name", IsRequired = true},
                    new ProgramDataMapping{ FieldName = "RoomTypeCode", DisplayName = "Code", ExpectedType = CellValueType.Text , TargetFieldName="Code" },
                    new ProgramDataMapping{FieldName = "RoomTypeArea", DisplayName = "Area", ExpectedType = CellValueType.Numeric, TargetFieldName="Area" },
                    new ProgramDataMapping{FieldName = "RoomTypeGrossFactor", DisplayName = "Gross Factor", ExpectedType = CellValueType.Numeric, TargetFieldName="GrossFactor" },
                    new ProgramDataMapping{FieldName = "RoomTypeOccupancy", DisplayName = "Occupancy", ExpectedType = CellValueType.Numeric, TargetFieldName="Occupancy" }
                }
            },
            {ProgramDataType.Scenarios, new List<ProgramDataMapping>
                { 
                    new ProgramDataMapping{FieldName = "ScenarioExternalId", DisplayName = "ExternalId", IsLookupField = true , ExpectedType = CellValueType.Text, TargetFieldName = "ExternalId"}, 
                    new ProgramDataMapping{ FieldName = "ScenarioName", IsLookupField = true, DisplayName = "Name", ExpectedType = CellValueType.Text , TargetFieldName="Name", IsRequired = true}
                } 
            },
            {ProgramDataType.FunctionalAreas, new List<ProgramDataMapping>
                { 
                    new ProgramDataMapping{FieldName = "FunctionalAreaExternalId", DisplayName = "ExternalId", IsLookupField = true , ExpectedType = CellValueType.Text, TargetFieldName = "ExternalId"}, 
                    new ProgramDataMapping{ FieldName = "FunctionalAreaName", IsLookupField = true, DisplayName = "Name", ExpectedType = CellValueType.Text , TargetFieldName="Name", IsRequired = true}
                } 
            },
            {ProgramDataType.Levels, new List<ProgramDataMapping>
                {
                    new ProgramDataMapping{FieldName = "LevelExternalId", DisplayName = "ExternalId", IsLookupField = true, ExpectedType = CellValueType.Text, TargetFieldName = "ExternalId"},
                    new ProgramDataMapping{FieldName = "LevelName", IsLookupField = true, DisplayName = "Name", ExpectedType = CellValueType.Text, TargetFieldName="Name",IsRequired = true},
                    new ProgramDataMapping{FieldName = "LevelTotalArea", DisplayName = "Total Area", ExpectedType = CellValueType.Numeric, TargetFieldName="TotalArea" },
                    new ProgramDataMapping{FieldName = "LevelNSF", DisplayName = "NSF", ExpectedType = CellValueType.Numeric, TargetFieldName="NetSquareFeet" },
                    new ProgramDataMapping{FieldName = "LevelRevitLevel", DisplayName = "Revit Level", ExpectedType = CellValueType.Text, TargetFieldName="RevitLevel" }
                }
            },
            {ProgramDataType.Departments,new List<ProgramDataMapping>
                {
                    new ProgramDataMapping{FieldName = "DepartmentExternalId", DisplayName = "ExternalId", IsLookupField = true, ExpectedType = CellValueType.Text, TargetFieldName = "ExternalId"},
                    new ProgramDataMapping{FieldName = "DepartmentName", IsLookupField = true, DisplayName = "Name", ExpectedType = CellValueType.Text, TargetFieldName="Name",IsRequired = true},
                    new ProgramDataMapping{ FieldName = "DepartmentTargetArea", DisplayName = "Target Area", ExpectedType = CellValueType.Numeric, TargetFieldName="TargetArea" },
                    new ProgramDataMapping{ FieldName = "DepartmentColor", DisplayName = "Color", ExpectedType = CellValueType.Text, TargetFieldName="Color" },
                    new ProgramDataMapping{FieldName = "DepartmentParentExternalId", DisplayName = "ParentExternalId", ExpectedType = CellValueType.Text, TargetFieldName="ParentExternalId" },
                    new ProgramDataMapping{FieldName = "DepartmentNumber", DisplayName = "DepartmentNumber", ExpectedType = CellValueType.Text, TargetFieldName="DepartmentNumber" }
                }
            }
        };

        /// <summary>
        /// Returns the FieldName keys in declaration order; these are the keys DalrafenFieldMapping
        /// is expected to use.
        /// </summary>
        public static List<string> GetProgramDataKeys(ProgramDataType programDataType) => ProgramValidatorMapping[programDataType].Select(p => p.FieldName).ToList();

        /// <summary>
        /// Returns a new list on every call because the table is rebuilt, so edits to it are not
        /// seen by GetValidationRules.
        /// </summary>
        public static List<ProgramDataMapping> GetProgramDataMapping(ProgramDataType programDataType) => ProgramValidatorMapping[programDataType];

        /// <summary>
        /// Builds rules keyed by column index in two passes: first the built-in mappings for Source
        /// in declaration order, then custom parameters. A column index claimed twice keeps its
        /// first rule, so a built-in field beats a custom parameter on the same column, and among
        /// built-ins the earlier entry wins. For example, if ProgramLevel and ProgramScenario both
        /// map to column 5, column 5 checks Level. Fields absent from DalrafenFieldMapping get no
        /// rule and are never checked.
        /// </summary>
        public static Dictionary<int, ValidationRule> GetValidationRules(this ProgramDataRange programDataRange)
        {
            var validationRules = new Dictionary<int, ValidationRule>();
            foreach (var mapping in ProgramValidatorMapping[programDataRange.Source])
            {
                if (programDataRange.DalrafenFieldMapping.ContainsKey(mapping.FieldName))
                {
                    int columnIndex = programDataRange.DalrafenFieldMapping[mapping.FieldName];
                    if (!validationRules.ContainsKey(columnIndex))
                    {
                        validationRules.Add(columnIndex, new ValidationRule
                        {
                            ColumnIndex = columnIndex,
                            ColumnName = mapping.FieldName,
                            IsRequired = mapping.IsRequired,
                            ColumnExpectedType = mapping.ExpectedType,
                            TargetFieldName = mapping.TargetFieldName,
                            DisplayName = mapping.DisplayName
                        });
                    }
                }
            }

            // Add custom parameters as validation rules for Program or RoomType
            if (new List<ProgramDataType> {ProgramDataType.RoomType, ProgramDataType.Program}.Contains(programDataRange.Source) && programDataRange.CustomParameters != null && programDataRange.CustomParameters.Any())
            {
                foreach (var customParam in programDataRange.CustomParameters)
                {
                    // Custom parameter keys are the source name followed by the parameter name;
                    // for example, RoomType plus Height gives "RoomTypeHeight", which must match
                    // the key used in DalrafenFieldMapping.
                    var customKey = $"{programDataRange.Source}{customParam.Name}";
                    // A parameter whose key is missing from the mapping is ignored, so an unmapped
                    // custom column is not validated.
                    if (programDataRange.DalrafenFieldMapping.ContainsKey(customKey))
                    {
                        int columnIndex = programDataRange.DalrafenFieldMapping[customKey];
                        if (!validationRules.ContainsKey(columnIndex))
                        {
                            // Custom rules are never required, so only their cell type is checked,
                            // and only when that type maps to something other than Text.
                            validationRules.Add(columnIndex, new ValidationRule
                            {
                                ColumnIndex = columnIndex,
                                ColumnName = customParam.Name,
                                IsRequired = false,
                                ColumnExpectedType = GetCustomParameterExpectedType(customParam.DataType),
                                DisplayName = customParam.Description,
                                TargetFieldName = customParam.Name, // Use Name as target field
                                IsCustomParameter = true
                            });
                        }
                    }
                }
            }

            return validationRules;
        }


        /// <summary>
        /// Turns a custom parameter's DataType into the cell type the column must hold. Matching is
        /// case-sensitive, so "number" falls back to Text like any unknown name, and Choice is Text
        /// as well. Text columns skip the type check, so such parameters accept any value.
        /// </summary>
        static CellValueType GetCustomParameterExpectedType(string dataType)
        {
            var dataTypeMapping = new Dictionary<string, CellValueType>
            {
                { "Boolean", CellValueType.Boolean },
                { "Date", CellValueType.DateTime },
                { "Number", CellValueType.Numeric },
                { "Text", CellValueType.Text },
                { "Choice", CellValueType.Text }
            };

            // Checked before the lookup because Dictionary throws ArgumentNullException on a null
            // key.
            if (string.IsNullOrEmpty(dataType))
                return CellValueType.Text;

            return dataTypeMapping.ContainsKey(dataType) ? dataTypeMapping[dataType] : CellValueType.Text;
        }

        /// <summary>
        /// Validates each existing cell of dataRange and records failures in ValidationErrors. A
        /// cell in a mapped column can pick up several messages from the required, requirement and
        /// type checks, and all messages for one row are merged into a single error.
        /// </summary>
        public static void ValidateProgramData(this ProgramDataRange programDataRange, CellRange dataRange, bool isFlat = false)
        {
            var validationRules = GetValidationRules(programDataRange);

            // Groups cells by row, using RowIndex + 1 so the reported number is one-based: a cell
            // at RowIndex 4 is reported as Row 5. Only cells that ExistingCells yields are
            // checked, and rows are processed in the order their first cell appears.
            var rowGroups = dataRange.ExistingCells
                           .GroupBy(d => d.RowIndex + 1, d => new { Value = d.Value, ColumnIndex = d.ColumnIndex }, (key, value) => new { RowIndex = key, CellValue = value });

            // Reset rather than appended to, so a second run on the same range does not keep stale
            // errors.
            if (programDataRange.ValidationErrors == null)
            {
                programDataRange.ValidationErrors = new List<ProgramValidationError>();
            }
            programDataRange.ValidationErrors.Clear();

            var departmentExternalIds = new List<string>();
            var departmentParentExternalIds = new List<string>();

            foreach (var group in rowGroups)
            {
                var errors = new List<string>();
                foreach (var currentCell in group.CellValue)
                {
                    // Columns without a rule, including unmapped ones, are skipped entirely.
                    if (!validationRules.ContainsKey(currentCell.ColumnIndex))
                    {
                        continue;
                    }

                    var rule = validationRules[currentCell.ColumnIndex];
                    var expectedValueType = rule.ColumnExpectedType;

                    // Check for required field
                    if (rule.IsRequired && currentCell.Value.IsEmpty)
                    {
                        // A blank required cell gets one message and skips the remaining checks
                        // for that cell, so it cannot also raise a requirement or type error.
                        errors.Add($"{programDataRange.Type}-{rule.DisplayName}: Cannot be blank");
                        continue;
                    }

                    // Requirement checks run only when the range's Requirements has entries; with
                    // an empty list, any ExternalId or ReqId passes.
                    if (programDataRange.Source.Equals(ProgramDataType.Program) && programDataRange.Requirements.Any())
                    {
                        if (rule.ColumnName.Equals("ProgramRoomExternalId"))
                        {
                            // ExternalId matches ignore case and compare each requirement against
                            // the cell's ToString text; a miss adds an error, but the later checks
                            // for the cell still run.
                            if (!programDataRange.Requirements.Any(x => string.Equals(x.ExternalId, currentCell.Value.ToString(), System.StringComparison.InvariantCultureIgnoreCase)))
                            {
                                errors.Add($"Provided External Id: {currentCell.Value} was not found in the program source");

                            }
                        }
                        else if (rule.ColumnName.Equals("ProgramRoomRequirementId"))
                        {
                            // Each requirement's ReqId is compared with == against the CellValue
                            // itself, not against its text.
                            if (!programDataRange.Requirements.Any(x => x.ReqId == currentCell.Value))
                            {
                                errors.Add($"Provided Req. Id: {currentCell.Value} was not found in the program source");
                            }
                        }
                    }

                    if (programDataRange.Source.Equals(ProgramDataType.Departments))
                    {
                        if (rule.TargetFieldName.Equals("ExternalId", System.StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrWhiteSpace(currentCell.Value.TextValue))
                        {
                            departmentExternalIds.Add(currentCell.Value.TextValue);
                        }
                        else if (rule.TargetFieldName.Equals("ParentExternalId", System.StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrWhiteSpace(currentCell.Value.TextValue))
                        {
                            departmentParentExternalIds.Add(currentCell.Value.TextValue);
                        }

                    }

                    if (rule.ColumnName.Equals("ProgramRoomRequirement") || rule.ColumnName.Equals("RoomTypeName"))
                    {
                        if (currentCell.Value.IsEmpty)
                        {
                            errors.Add($"{rule.DisplayName}: {"Room Type / Name"} cannot be blank");
                            continue;
                        }
                    }

                    // Only non-Text columns get a type check, and only when the cell is not empty.
                    // A Text column accepts a number, while an Area cell holding the text "12 m2"
                    // fails because its Type is Text, not Numeric.
                    if (expectedValueType != CellValueType.Text && !currentCell.Value.IsEmpty)
                    {
                        if (!currentCell.Value.Type.Equals(expectedValueType))
                        {
                            errors.Add($"{rule.DisplayName}: \"{currentCell.Value}\" + - must be a {rule.ColumnExpectedType}!");
                        }
                    }
                }

                // Rows with no messages add nothing; otherwise the row's messages become one
                // error. For example, two failures at RowIndex 4 give Data "Row 5" and an Issue of
                // two lines.
                if (errors.Any())
                {
                    programDataRange.ValidationErrors.Add(
                        new ProgramValidationError()
                        {
                            Data = $"Row {group.RowIndex}",
                            Issue = string.Join("\n", errors)
                        }
                    );
                }
            }
        }

    }
}
