/*
 * Imports rows from an uploaded spreadsheet into project setup records (departments, levels,
 * scenarios, functional areas, room types) and into program requirements, and writes an "Added N,
 * Modified M" summary back into each configured data range. ProcessImportedData chooses a path.
 * The structured path imports each configured lookup range and then the program range; the flat
 * path handles only the program range. Both paths group DevExpress cells into rows, find the
 * stored entity by a key column, copy the mapped cells onto it by reflection and save it through
 * the services. The flat path first runs a create-only pass for each lookup column, so program
 * rows can then be linked to those entities by name.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram;
using DevExpress.Spreadsheet;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers
{
    /// <summary>
    /// Each instance serves one project and one upload. Results are not returned; the import writes
    /// them into that upload's data range objects.
    /// </summary>
    public class SpreadsheetProcessor
    {
        /// <summary>
        /// Supplies the cells of a range through GetDataRange, given a data range's source and
        /// type.
        /// </summary>
        private readonly SpreadsheetHelper _spreadsheetHelper;
        /// <summary>
        /// Carries the IsStructured flag, the per-entity data ranges, the uploading user and the
        /// ImportResults strings that the processing methods fill in.
        /// </summary>
        private readonly ProgramUploadInfo _programUploadInfo;
        private readonly AdministratorConsole.Core.Models.DB.Project _project;
        /// <summary>
        /// The processing methods save scenarios and requirements, and their custom parameter
        /// values, through this service.
        /// </summary>
        private readonly IProjectProgramService _projectProgramService;
        /// <summary>
        /// The processing methods load and save departments, levels, functional areas and room
        /// types, and room type parameter values, through this service.
        /// </summary>
        private readonly IProjectSetupService _projectSetupService;
        /// <summary>
        /// Logger for this class. Rows and saves that throw are logged here and skipped, so one
        /// failure does not stop the import.
        /// </summary>
        private readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Only stores its arguments. No import work starts until ProcessImportedData is called.
        /// </summary>
        public SpreadsheetProcessor(AdministratorConsole.Core.Models.DB.Project project, SpreadsheetHelper spreadsheetHelper, ProgramUploadInfo programUploadInfo, IProjectProgramService projectProgramService, IProjectSetupService projectSetupService)
        {
            _project = project;
            _spreadsheetHelper = spreadsheetHelper;
            _programUploadInfo = programUploadInfo;
            _projectProgramService = projectProgramService;
            _projectSetupService = projectSetupService;
        }

        /// <summary>
        /// Structured uploads go through ProcessStructuredData, which still ends in ProcessFlatData
        /// for the program range. All other uploads go straight to ProcessFlatData.
        /// </summary>
        public void ProcessImportedData()
        {
            if (_programUploadInfo.IsStructured)
            {
                ProcessStructuredData();
                return;
            }

            ProcessFlatData();
        }

        /// <summary>
        /// Processes the ranges in a fixed order: departments, levels, scenarios, functional areas,
        /// room types, then the program. Program rows are therefore handled after the entities they
        /// refer to have been passed to the services. A null range is skipped and gets no result. A
        /// range with an empty field mapping gets "No records were added." and its cells are never
        /// read.
        /// </summary>
        private void ProcessStructuredData()
        {
            _Log.Info("Start Processing Program Info Spreadsheet (Structured)");
            if (_programUploadInfo.DataRangeConfiguration.Departments is not null)
            {
                if (_programUploadInfo.DataRangeConfiguration.Departments.DalrafenFieldMapping.Any())
                {
                    // Stored records are loaded once per range and passed as a list.
                    // ProcessStructuredDataSource appends new records to that list, so a key
                    // repeated later in the sheet matches them.
                    var departments = _projectSetupService.GetDepartments(_project.Id).ToList();
                    _programUploadInfo.DataRangeConfiguration.Departments.ImportResults = ProcessStructuredDataSource(_programUploadInfo.DataRangeConfiguration.Departments, departments);
                }
                else
                {
                    _programUploadInfo.DataRangeConfiguration.Departments.ImportResults = "No records were added.";
                }

                // The result is logged whether it came from an import or from the no-mapping text.
                _Log.Info("Departments: " + _programUploadInfo.DataRangeConfiguration.Departments.ImportResults);
            }

            if (_programUploadInfo.DataRangeConfiguration.Levels is not null)
            {
                if (_programUploadInfo.DataRangeConfiguration.Levels.DalrafenFieldMapping.Any())
                {
                    var levels = _projectSetupService.GetLevels(_project.Id).ToList();
                    _programUploadInfo.DataRangeConfiguration.Levels.ImportResults = ProcessStructuredDataSource(_programUploadInfo.DataRangeConfiguration.Levels, levels);
                }
                else
                {
                    _programUploadInfo.DataRangeConfiguration.Levels.ImportResults = "No records were added.";
                }

                _Log.Info("Levels: " + _programUploadInfo.DataRangeConfiguration.Levels.ImportResults);
            }

            if (_programUploadInfo.DataRangeConfiguration.Scenarios is not null)
            {
                if (_programUploadInfo.DataRangeConfiguration.Scenarios.DalrafenFieldMapping.Any())
                {
                    // Scenarios are fetched without the project id, unlike the other lookup types.
                    var scenarios = _projectProgramService.GetScenarios().ToList();
                    _programUploadInfo.DataRangeConfiguration.Scenarios.ImportResults = ProcessStructuredDataSource(_programUploadInfo.DataRangeConfiguration.Scenarios, scenarios);
                }
                else
                {
                    _programUploadInfo.DataRangeConfiguration.Scenarios.ImportResults = "No records were added.";
                }

                _Log.Info("Scenarios: " + _programUploadInfo.DataRangeConfiguration.Scenarios.ImportResults);
            }

            if (_programUploadInfo.DataRangeConfiguration.FunctionalAreas is not null)
            {
                if (_programUploadInfo.DataRangeConfiguration.FunctionalAreas.DalrafenFieldMapping.Any())
                {
                    var functionalAreas = _projectSetupService.GetFunctionalAreas(_project.Id).ToList();
                    _programUploadInfo.DataRangeConfiguration.FunctionalAreas.ImportResults = ProcessStructuredDataSource(_programUploadInfo.DataRangeConfiguration.FunctionalAreas, functionalAreas);
                }
                else
                {
                    _programUploadInfo.DataRangeConfiguration.FunctionalAreas.ImportResults = "No records were added.";
                }

                _Log.Info("Functional Areas: " + _programUploadInfo.DataRangeConfiguration.FunctionalAreas.ImportResults);
            }

            if (_programUploadInfo.DataRangeConfiguration.RoomTypes is not null)
            {
                if (_programUploadInfo.DataRangeConfiguration.RoomTypes.DalrafenFieldMapping.Any())
                {
                    var roomTypes = _projectSetupService.GetRoomTypes(_project.Id).ToList();
                    _programUploadInfo.DataRangeConfiguration.RoomTypes.ImportResults = ProcessStructuredDataSource(_programUploadInfo.DataRangeConfiguration.RoomTypes, roomTypes);
                }
                else
                {
                    _programUploadInfo.DataRangeConfiguration.RoomTypes.ImportResults = "No records were added.";
                }

                _Log.Info("Room Types: " + _programUploadInfo.DataRangeConfiguration.RoomTypes.ImportResults);
            }

            if (_programUploadInfo.DataRangeConfiguration.Program is not null)
            {
                if (_programUploadInfo.DataRangeConfiguration.Program.DalrafenFieldMapping.Any())
                {
                    // The program range's ImportResults is written inside ProcessFlatData, so
                    // nothing is assigned to it here.
                    ProcessStructuredProgram();
                }
                else
                {
                    _programUploadInfo.DataRangeConfiguration.Program.ImportResults = "No records were added.";
                }

                _Log.Info("Program: " + _programUploadInfo.DataRangeConfiguration.Program.ImportResults);
            }

            _Log.Info("End Processing Program Info Spreadsheet (Structured)");
        }

        /// <summary>
        /// Finds the entity a row refers to. A column index of -1 (key column not mapped) or a
        /// blank cell returns a fresh default record. Otherwise the trimmed cell text goes to
        /// GetValue. Example: the cell " Level 2 " with token Name matches a stored level named
        /// "level 2".
        /// </summary>
        private T GetDBRecord<T>(SpreadsheetRecord spreadsheetRecord, IEnumerable<T> dbRecords, int columnIndex = -1, LookupTokensEnum tokenType = LookupTokensEnum.ExternalId) where T : IImport
        {
            //Check if column exists
            if (columnIndex == -1)
            {
                return GetDefaultValue<T>();
            }

            var param = GetCellValue(columnIndex, spreadsheetRecord).GetValue<string>();

            if (string.IsNullOrEmpty(param))
            {
                return GetDefaultValue<T>();
            }

            return GetValue(dbRecords, tokenType, param.Trim());
        }

        /// <summary>
        /// Requirement variant. The key cell is read as text for ExternalId or as an int for ReqId;
        /// any other token leaves the key null. GetProgramValue does the matching.
        /// </summary>
        private Requirement GetDBRecord(SpreadsheetRecord spreadsheetRecord, IEnumerable<Requirement> requirements, int columnIndex = -1, LookupTokensEnum tokenType = LookupTokensEnum.ExternalId)
        {
            //Check if column exists
            if (columnIndex == -1)
            {
                return GetDefaultValue<Requirement>();
            }

            object param = null;
            if (tokenType == LookupTokensEnum.ExternalId)
            {
                param = GetCellValue(columnIndex, spreadsheetRecord).TextValue;
            }

            if (tokenType == LookupTokensEnum.ReqId)
            {
                param = GetCellValue(columnIndex, spreadsheetRecord).GetValue<int>();
            }

            return GetProgramValue(requirements, tokenType, param);
        }

        /// <summary>
        /// Matches on ExternalId or Name, ignoring case, and returns the first hit. With no hit it
        /// returns a new default record whose key field holds the searched value, so a caller can
        /// save it as a new entity. No Id is assigned to that record here, so callers that test Id
        /// &gt; 0 treat it as not found.
        /// </summary>
        private T GetValue<T>(IEnumerable<T> dbRecords, LookupTokensEnum token, string param) where T : IImport
        {
            Func<T, bool> func = null;
            if (token.Equals(LookupTokensEnum.ExternalId))
            {
                func = x => x.ExternalId.Equals(param, System.StringComparison.OrdinalIgnoreCase);
            }

            if (token.Equals(LookupTokensEnum.Name))
            {
                func = x => x.Name.Equals(param, System.StringComparison.OrdinalIgnoreCase);
            }

            var record = dbRecords.FirstOrDefault(func);
            if (record is not null)
            {
                return record;
            }

            // A new record is built on each miss. Two rows with the same unknown key only share a
            // record if the caller has added the first one to dbRecords.
            var newRecord = GetDefaultValue<T>();

            if (token.Equals(LookupTokensEnum.Name))
            {
                newRecord.Name = param;
            }

            if (token.Equals(LookupTokensEnum.ExternalId))
            {
                newRecord.ExternalId = param;
            }

            return newRecord;
        }

        /// <summary>
        /// Unlike GetValue, this uses object Equals. ExternalId matches are case-sensitive, and
        /// ReqId matches need the boxed int read from the cell. No match returns a default
        /// Requirement with no key copied in. SetValue later fills ExternalId from its column but
        /// never writes ReqId.
        /// </summary>
        private Requirement GetProgramValue(IEnumerable<Requirement> dbRecords, LookupTokensEnum token, object param)
        {
            Func<Requirement, bool> funcId = x => x.ReqId.Equals(param);
            Func<Requirement, bool> funcExternalId = x => x.ExternalId.Equals(param);

            Requirement record = null;
            if (token == LookupTokensEnum.ExternalId)
            {
                record = dbRecords.FirstOrDefault(funcExternalId);
            }

            if (token == LookupTokensEnum.ReqId)
            {
                record = dbRecords.FirstOrDefault(funcId);
            }

            if (record is not null)
            {
                return record;
            }

            return GetDefaultValue<Requirement>();
        }

        /// <summary>
        /// Builds a new unsaved entity with the defaults each type needs for insert: the project
        /// id, active flags, and the audit user, which falls back to "Import" when the upload has
        /// no user. The object is converted with To&lt;T&gt;. A type not listed here, or an
        /// exception (which is logged), yields default(T).
        /// </summary>
        private T GetDefaultValue<T>() where T : IImport
        {
            try
            {
                if (typeof(T) == typeof(Department))
                {
                    return new Department()
                    {
                        IsTargetArea = false,
                        ProjectId = _project.Id,
                        IsActive = true,
                        Color = "#FFF",
                        DepartmentNumber = "",
                        FullDepartmentNumber = ""
                    }.To<T>();
                }

                if (typeof(T) == typeof(Scenario))
                {
                    return new Scenario
                    {
                        CreatedBy = _programUploadInfo.User ?? "Import",
                        CreatedDate = DateTime.Now
                    }.To<T>();
                }

                if (typeof(T) == typeof(FunctionalArea))
                {
                    return new FunctionalArea()
                    {
                        IsActive = true,
                        ProjectId = _project.Id,
                    }.To<T>();
                }

                if (typeof(T) == typeof(Level))
                {
                    return new Level()
                    {
                        ProjectId = _project.Id,
                    }.To<T>();
                }

                if (typeof(T) == typeof(RoomType))
                {
                    return new RoomType
                    {
                        ProjectId = _project.Id
                    }.To<T>();
                }

                if (typeof(T) == typeof(Requirement))
                {
                    // The same user and timestamp go into both the created and modified fields, so
                    // a new requirement starts with matching audit values.
                    var user = _programUploadInfo.User ?? "Import";
                    var date = DateTime.Now;
                    return new Requirement()
                    {
                        NoRooms = 1,
                        CreatedBy = user,
                        CreatedDate = date,
                        ModifiedBy = user,
                        ModifiedDate = date,
                    }.To<T>();
                }
            }
            catch (System.Exception ex)
            {
                _Log.Error(ex);
            }

            return default;
        }

        /// <summary>
        /// Imports one data range into one entity type and returns the summary text. The key column
        /// is the one whose rule targets ExternalId, else the one targeting Name; with neither,
        /// every row is skipped because the default record has no key. With createOnly, rows that
        /// match a stored record are skipped, so only missing entities are inserted. Example: three
        /// rows with distinct keys, one already stored, give "Added 2, Modified 1", or "Added 2,
        /// Modified 0" with createOnly.
        /// </summary>
        private string ProcessStructuredDataSource<T>(ProgramDataRange dataRange, IList<T> dbRecords, bool createOnly = false) where T : IImport
        {
            try
            {
                if (dataRange is null)
                {
                    return "The ProgramDataRange mapping provided is invalid";
                }

                // Rules are keyed by spreadsheet column index. Each rule names the entity property
                // it fills and whether it is a custom parameter.
                var validations = ProgramValidator.GetValidationRules(dataRange);

                var nameColumnIndex = -1;
                var loopUpToken = LookupTokensEnum.ExternalId;
                if (validations.Any(x => x.Value.TargetFieldName.Equals(LookupTokensEnum.ExternalId.ToString())))
                {
                    nameColumnIndex = validations.Values.FirstOrDefault(x => x.TargetFieldName.Equals(LookupTokensEnum.ExternalId.ToString())).ColumnIndex;
                    loopUpToken = LookupTokensEnum.ExternalId;
                }
                else if (validations.Any(x => x.Value.TargetFieldName.Equals(LookupTokensEnum.Name.ToString())))
                {
                    nameColumnIndex = validations.Values.FirstOrDefault(x => x.TargetFieldName.Equals(LookupTokensEnum.Name.ToString())).ColumnIndex;
                    loopUpToken = LookupTokensEnum.Name;
                }

                var added = 0;
                var updated = 0;
                var resultsString = new List<string>();
                var customParameters = new List<ProgramCustomParameter>();
                // Cells come from the range's source and type, and GetSpreadsheetData groups them
                // into rows.
                var cells = _spreadsheetHelper.GetDataRange(dataRange.DalrafenDataSource, dataRange.Type);

                foreach (var spreadsheetRecord in GetSpreadsheetData(cells))
                {
                    // Scenario rows are read from the Name column whatever key was chosen. A blank
                    // name, or the "(none)" placeholder compared ignoring case, never produces a
                    // scenario record.
                    if (dataRange.Source == ProgramDataType.Scenarios)
                    {
                        var scenarioName = GetCellValue(validations.Values.FirstOrDefault(x => x.TargetFieldName.Equals(LookupTokensEnum.Name.ToString())).ColumnIndex, spreadsheetRecord)?.TextValue;

                        // Ignore `(none)` scenario
                        if (string.IsNullOrEmpty(scenarioName) || scenarioName.Equals("(none)", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }
                    }

                    var record = GetDBRecord(spreadsheetRecord, dbRecords, nameColumnIndex, loopUpToken);
                    // A row with a blank key cell yields a record with neither name nor external
                    // id. It is skipped before any field is set.
                    if (string.IsNullOrWhiteSpace(record.Name) && string.IsNullOrWhiteSpace(record.ExternalId))
                    {
                        continue;
                    }

                    // A record taken from dbRecords carries its stored Id, while one built by
                    // GetDefaultValue has no Id assigned. That difference separates an update from
                    // an insert.
                    var isUpdate = !record.Id.Equals(0);

                    if (isUpdate && createOnly) { continue; }

                    // Only cells whose column has a rule are copied. SetValue skips custom
                    // parameter columns; those cells update the matching parameter instead, looked
                    // up by name in the range's CustomParameters.
                    foreach (var currentCell in spreadsheetRecord.Cells)
                    {
                        if (validations.ContainsKey(currentCell.ColumnIndex))
                        {
                            var validationRule = validations[currentCell.ColumnIndex];
                            SetValue(record, currentCell, validationRule);
                            if (validationRule.IsCustomParameter)
                            {
                                var customParam = dataRange.CustomParameters.FirstOrDefault(x => x.Name.Equals(validationRule.TargetFieldName));
                                SetParameterValue(customParam, currentCell, validationRule);
                                customParameters.Add(customParam);
                            }
                        }
                    }

                    // New records are appended to dbRecords, so a later row with the same key
                    // finds this record instead of building another one.
                    if (createOnly)
                    {
                        InsertRecord(record, ref added, ref updated);
                        dbRecords.Add(record);
                    }
                    else
                    {
                        InsertOrUpdateRecord(record, isUpdate, ref added, ref updated);
                        if (!isUpdate)
                        {
                            dbRecords.Add(record);
                        }
                    }

                    // Room type custom parameters are stored through the service after the save,
                    // using the Id the room type holds at that point.
                    if (dataRange.Source == ProgramDataType.RoomType)
                    {
                        var roomTypeId = (record as RoomType).Id;
                        foreach (var parameter in customParameters)
                        {
                            _projectSetupService.SetParameterValue(roomTypeId, parameter.ParameterId, parameter.Value);
                        }
                    }
                }

                resultsString.Add($"Added {added}");
                resultsString.Add($"Modified {updated}");

                // The summary always has the form "Added N, Modified M", even when every row was
                // skipped.
                return string.Join(", ", resultsString);
            }
            catch (System.Exception ex)
            {
                _Log.Error(ex);
            }

            // Reached only after an exception was logged above. The message names the range's
            // source.
            return $"An error occurred trying to process {dataRange.Source}";
        }

        /// <summary>
        /// Insert-only dispatch on the record's runtime type, used by the create-only passes.
        /// Requirement has no branch here. added is incremented after the dispatch unless an
        /// exception is thrown; the exception is logged and the count is left unchanged.
        /// </summary>
        private void InsertRecord<T>(T record, ref int added, ref int updated) where T : IImport
        {
            try
            {
                if (record is Department)
                {
                    _projectSetupService.InsertDepartment(record.To<Department>());
                }

                if (record is FunctionalArea)
                {
                    _projectSetupService.InsertFunctionalArea(record.To<FunctionalArea>());
                }

                if (record is Level)
                {
                    _projectSetupService.InsertLevel(record.To<Level>());
                }

                if (record is RoomType)
                {
                    _projectSetupService.InsertRoomType(record.To<RoomType>());
                }

                if (record is Scenario)
                {
                    _projectProgramService.InsertScenario(record.To<Scenario>());
                }

                added++;
            }
            catch (System.Exception ex)
            {
                _Log.Error(ex);
            }
        }

        /// <summary>
        /// Saves a record by its runtime type. isUpdate picks the Update methods; otherwise the
        /// Insert methods run, with AddRequirement for requirements. The matching counter is then
        /// incremented. Exceptions are logged and swallowed, so a failed save counts as neither
        /// added nor modified, and the caller goes on to the next row.
        /// </summary>
        private void InsertOrUpdateRecord<T>(T record, bool isUpdate, ref int added, ref int updated) where T : IImport
        {
            try
            {
                if (isUpdate)
                {
                    if (record is Department)
                    {
                        _projectSetupService.UpdateDepartment(record.To<Department>());
                    }

                    if (record is FunctionalArea)
                    {
                        _projectSetupService.UpdateFunctionalArea(record.To<FunctionalArea>());
                    }

                    if (record is Level)
                    {
                        _projectSetupService.UpdateLevel(record.To<Level>());
                    }

                    if (record is RoomType)
                    {
                        _projectSetupService.UpdateRoomType(record.To<RoomType>());
                    }

                    if (record is Scenario)
                    {
                        _projectProgramService.UpdateScenario(record.To<Scenario>());
                    }

                    if (record is Requirement)
                    {
                        _projectProgramService.UpdateRequirement(record.To<Requirement>());
                    }

                    updated++;
                }
                else
                {
                    if (record is Department)
                    {
                        _projectSetupService.InsertDepartment(record.To<Department>());
                    }

                    if (record is FunctionalArea)
                    {
                        _projectSetupService.InsertFunctionalArea(record.To<FunctionalArea>());
                    }

                    if (record is Level)
                    {
                        _projectSetupService.InsertLevel(record.To<Level>());
                    }

                    if (record is Scenario)
                    {
                        _projectProgramService.InsertScenario(record.To<Scenario>());
                    }

                    if (record is RoomType)
                    {
                        _projectSetupService.InsertRoomType(record.To<RoomType>());
                    }

                    if (record is Requirement)
                    {
                        _projectProgramService.AddRequirement(record.To<Requirement>());
                    }

                    added++;
                }
            }
            catch (System.Exception ex)
            {
                _Log.Error(ex);
            }
        }

        /// <summary>
        /// Returns the value of the row's cell in the given column. The column is matched by the
        /// ColumnIndex that GetSpreadsheetData copied from the DevExpress cell.
        /// </summary>
        private static CellValue GetCellValue(int nameColumnIndex, SpreadsheetRecord groupCell)
        {
            return groupCell.Cells.FirstOrDefault(x => x.ColumnIndex == nameColumnIndex).CellValue;
        }

        /// <summary>
        /// Converts a cell into the string stored on a custom parameter, according to the
        /// parameter's DataType. Dates use DateTime.ToString, so their format follows the current
        /// culture. A Boolean cell with no value, or a Choice value not contained in the
        /// parameter's Range, leaves Value as it was.
        /// </summary>
        private static void SetParameterValue(ProgramCustomParameter parameter, SpreadsheetCellValue currentCell, ValidationRule validationRule)
        {

            if (parameter.DataType == "Number" && currentCell.CellValue != null)
            {
                parameter.Value = currentCell.CellValue.NumericValue.ToString();
            }

            if (parameter.DataType == "Date")
            {
                parameter.Value = currentCell.CellValue.GetValue<System.DateTime>().ToString();
                return;
            }

            if (parameter.DataType == "Boolean")
            {
                if (currentCell.CellValue != null)
                {
                    parameter.Value = currentCell.CellValue.BooleanValue.ToString();
                    return;
                }
            }
            else if (parameter.DataType == "Choice")
            {
                var param = currentCell.CellValue.GetValue<string>();

                if (parameter.Range.Contains(param))
                {
                    parameter.Value = param;
                    return;
                }
            }
            else
            {
                if (parameter.DataType == "Text")
                {
                    parameter.Value = currentCell.CellValue.GetValue<string>();
                    return;
                }

                parameter.Value = currentCell.CellValue.GetValue<string>();
            }
        }

        /// <summary>
        /// Copies one cell onto the record property named by the rule, found by reflection on the
        /// record's runtime type. ReqId and custom parameter columns return early; custom
        /// parameters are handled by SetParameterValue. Decimal and int properties take the cell's
        /// numeric conversion. Every other property is set as a string.
        /// </summary>
        private static void SetValue<T>(T record, SpreadsheetCellValue currentCell, ValidationRule validationRule) where T : IImport
        {
            //Prevent ReqId from being assigned
            if (validationRule.TargetFieldName.Equals("ReqId"))
            {
                return;
            }

            if (validationRule.IsCustomParameter)
            {
                return;
            }

            //Get the TargetField in the db object
            var property = record.GetType().GetProperty(validationRule.TargetFieldName);

            if (property.PropertyType == typeof(decimal))
            {
                property.SetValue(record, currentCell.CellValue.GetValue<decimal>(), null);
                return;
            }

            if (property.PropertyType == typeof(int))
            {
                property.SetValue(record, currentCell.CellValue.GetValue<int>(), null);
                return;
            }

            // A blank or whitespace cell keeps the current value. Example: Name "Lobby" with a
            // blank cell stays "Lobby", while a cell reading "Atrium" replaces it. A null current
            // value with a blank cell stays null.
            var val = property.GetValue(record)?.ToString();
            var newVal = currentCell.CellValue.GetValue<string>();
            if (!string.IsNullOrWhiteSpace(newVal))
            {
                val = newVal;
            }

            property.SetValue(record, val, null);
        }

        /// <summary>
        /// Groups the flat cell list into one record per distinct row, in first-seen order, with
        /// RowIndex set to the 1-based row number. Example: cells at zero-based rows 4, 4 and 5
        /// give records with RowIndex 5 (two cells) and 6 (one cell). The grouping is deferred
        /// until the result is enumerated.
        /// </summary>
        private IEnumerable<SpreadsheetRecord> GetSpreadsheetData(IEnumerable<Cell> dataCells)
        {
            return dataCells.GroupBy(d => d.RowIndex + 1, d => new SpreadsheetCellValue { CellValue = d.Value, ColumnIndex = d.ColumnIndex }, (key, value)
                => new SpreadsheetRecord
                {
                    RowIndex = key,
                    Cells = value
                });
        }

        /// <summary>
        /// Imports the program range into requirements. First, each lookup column in the mapping
        /// gets a create-only pass, so missing levels, functional areas, scenarios, departments and
        /// room types are created. Then each row is matched to a requirement, linked to those
        /// entities by name, filled from its mapped cells and saved. An exception outside the
        /// per-lookup passes is logged, and ImportResults is then not assigned.
        /// </summary>
        private void ProcessFlatData()
        {
            _Log.Info("Start Processing Program Info Spreadsheet (Flat)");
            if (_programUploadInfo.DataRangeConfiguration.Program is not null)
            {
                try
                {
                    var programDataRange = _programUploadInfo.DataRangeConfiguration.Program;
                    var validations = ProgramValidator.GetValidationRules(programDataRange);

                    var added = 0;
                    var updated = 0;

                    var levelNameColumnIndex = -1;
                    var levels = new List<Level>();
                    //Prepopulate fixed values
                    if (programDataRange.DalrafenFieldMapping.ContainsKey("ProgramLevel"))
                    {
                        // Each lookup pass has its own try, so a failure in one is logged and the
                        // rest still run. A column index found before the failure is still used to
                        // link rows below.
                        try
                        {
                            // The row loop below uses this same list. Records that the create-only
                            // pass inserts are appended to it, so rows naming a new level can find
                            // it by name. The column index comes from the rule whose ColumnName is
                            // ProgramLevel. The one-column range built from it reuses the
                            // program's sheet and type.
                            levels = _projectSetupService.GetLevels(_project.Id).ToList();
                            //Get the column index for the ProgramLevel
                            levelNameColumnIndex = validations.Values.FirstOrDefault(x => x.ColumnName.Equals("ProgramLevel")).ColumnIndex;

                            //Construct a new Program Datarange
                            var levelDataRange = new ProgramDataRange()
                            {
                                Source = ProgramDataType.Levels,
                                DalrafenFieldMapping = new System.Collections.Generic.Dictionary<string, int>
                            {
                                { "LevelName", levelNameColumnIndex }
                            },
                                DalrafenDataSource = _programUploadInfo.DataRangeConfiguration.Program.DalrafenDataSource,
                                AvailableHeaders = _programUploadInfo.DataRangeConfiguration.Program.AvailableHeaders,
                                Type = _programUploadInfo.DataRangeConfiguration.Program.Type
                            };

                            // The temporary range is validated against the same cells before the
                            // create pass reads them.
                            ProgramValidator.ValidateProgramData(levelDataRange, _spreadsheetHelper.GetDataRange(levelDataRange.DalrafenDataSource, levelDataRange.Type), false);

                            // Because createOnly is set, stored levels are left untouched and only
                            // names not yet in the list are inserted.
                            levelDataRange.ImportResults = ProcessStructuredDataSource(levelDataRange, levels, true);
                        }
                        catch (System.Exception ex1)
                        {
                            _Log.Error(ex1);
                        }
                    }

                    var functionalAreaColumnIndex = -1;
                    var functionalAreas = new List<FunctionalArea>();
                    if (programDataRange.DalrafenFieldMapping.ContainsKey("ProgramFunctionalArea"))
                    {
                        try
                        {
                            // Same pattern as levels: the shared list picks up functional areas
                            // created by the pass, for the name lookup in the row loop.
                            functionalAreas = _projectSetupService.GetFunctionalAreas(_project.Id).ToList();

                            //Get the column index for the ProgramFunctionalArea
                            functionalAreaColumnIndex = validations.Values.FirstOrDefault(x => x.ColumnName.Equals("ProgramFunctionalArea")).ColumnIndex;

                            //Construct a new Program Datarange
                            var functionalAreasDataRange = new ProgramDataRange()
                            {
                                Source = ProgramDataType.FunctionalAreas,
                                DalrafenFieldMapping = new System.Collections.Generic.Dictionary<string, int>
                            {
                                { "FunctionalAreaName", functionalAreaColumnIndex }
                            },
                                DalrafenDataSource = _programUploadInfo.DataRangeConfiguration.Program.DalrafenDataSource,
                                AvailableHeaders = _programUploadInfo.DataRangeConfiguration.Program.AvailableHeaders,
                                Type = _programUploadInfo.DataRangeConfiguration.Program.Type
                            };

                            // Validated against the program range's own cells, since the
                            // one-column range points at the same source.
                            ProgramValidator.ValidateProgramData(functionalAreasDataRange, _spreadsheetHelper.GetDataRange(functionalAreasDataRange.DalrafenDataSource, functionalAreasDataRange.Type), false);

                            functionalAreasDataRange.ImportResults = ProcessStructuredDataSource(functionalAreasDataRange, functionalAreas, true);
                        }
                        catch (System.Exception ex1)
                        {
                            _Log.Error(ex1);
                        }
                    }

                    var scenarioNameColumnIndex = -1;
                    var scenarios = new List<Scenario>();
                    if (programDataRange.DalrafenFieldMapping.ContainsKey("ProgramScenario"))
                    {
                        try
                        {
                            // Scenarios are loaded without a project id, as in the structured
                            // path. The create pass in ProcessStructuredDataSource skips "(none)"
                            // and blank names.
                            scenarios = _projectProgramService.GetScenarios().ToList();

                            //Get the column index for the ProgramScenario
                            scenarioNameColumnIndex = validations.Values.FirstOrDefault(x => x.ColumnName.Equals("ProgramScenario")).ColumnIndex;

                            //Construct a new Program Datarange
                            var scenariosDataRange = new ProgramDataRange()
                            {
                                Source = ProgramDataType.Scenarios,
                                DalrafenFieldMapping = new System.Collections.Generic.Dictionary<string, int>
                            {
                                { "ScenarioName", scenarioNameColumnIndex }
                            },
                                DalrafenDataSource = _programUploadInfo.DataRangeConfiguration.Program.DalrafenDataSource,
                                AvailableHeaders = _programUploadInfo.DataRangeConfiguration.Program.AvailableHeaders,
                                Type = _programUploadInfo.DataRangeConfiguration.Program.Type
                            };

                            ProgramValidator.ValidateProgramData(scenariosDataRange, _spreadsheetHelper.GetDataRange(scenariosDataRange.DalrafenDataSource, scenariosDataRange.Type), false);

                            scenariosDataRange.ImportResults = ProcessStructuredDataSource(scenariosDataRange, scenarios, true);
                        }
                        catch (System.Exception ex1)
                        {
                            _Log.Error(ex1);
                        }
                    }

                    var departmentNameColumnIndex = -1;
                    var departments = new List<Department>();
                    if (programDataRange.DalrafenFieldMapping.ContainsKey("ProgramDepartment"))
                    {
                        try
                        {
                            // Same pattern for departments: existing ones stay as they are, and
                            // new names are inserted and appended for the row lookup.
                            departments = _projectSetupService.GetDepartments(_project.Id).ToList();

                            //Get the column index for the ProgramDepartment
                            departmentNameColumnIndex = validations.Values.FirstOrDefault(x => x.ColumnName.Equals("ProgramDepartment")).ColumnIndex;

                            //Construct a new Program Datarange
                            var departmentsDataRange = new ProgramDataRange()
                            {
                                Source = ProgramDataType.Departments,
                                DalrafenFieldMapping = new System.Collections.Generic.Dictionary<string, int>
                            {
                                { "DepartmentName", departmentNameColumnIndex }
                            },
                                DalrafenDataSource = _programUploadInfo.DataRangeConfiguration.Program.DalrafenDataSource,
                                AvailableHeaders = _programUploadInfo.DataRangeConfiguration.Program.AvailableHeaders,
                                Type = _programUploadInfo.DataRangeConfiguration.Program.Type
                            };

                            ProgramValidator.ValidateProgramData(departmentsDataRange, _spreadsheetHelper.GetDataRange(departmentsDataRange.DalrafenDataSource, departmentsDataRange.Type), false);

                            departmentsDataRange.ImportResults = ProcessStructuredDataSource(departmentsDataRange, departments, true);
                        }
                        catch (System.Exception ex1)
                        {
                            _Log.Error(ex1);
                        }
                    }

                    var roomTypeNameColumnIndex = -1;
                    var roomTypes = _projectSetupService.GetRoomTypes(_project.Id).ToList();
                    if (programDataRange.DalrafenFieldMapping.ContainsKey("ProgramRoomRequirement"))
                    {
                        try
                        {
                            // Room type rows in the row loop below must match by name, so names
                            // created in this pass are what let those rows be saved.
                            roomTypes = _projectSetupService.GetRoomTypes(_project.Id).ToList();

                            //Get the column index for the ProgramRoomRequirement
                            roomTypeNameColumnIndex = validations.Values.FirstOrDefault(x => x.ColumnName.Equals("ProgramRoomRequirement")).ColumnIndex;

                            //Construct a new Program Datarange
                            var roomTypesDataRange = new ProgramDataRange()
                            {
                                Source = ProgramDataType.RoomType,
                                DalrafenFieldMapping = new System.Collections.Generic.Dictionary<string, int>
                            {
                                { "RoomTypeName", roomTypeNameColumnIndex }
                            },
                                DalrafenDataSource = _programUploadInfo.DataRangeConfiguration.Program.DalrafenDataSource,
                                AvailableHeaders = _programUploadInfo.DataRangeConfiguration.Program.AvailableHeaders,
                                Type = _programUploadInfo.DataRangeConfiguration.Program.Type
                            };

                            ProgramValidator.ValidateProgramData(roomTypesDataRange, _spreadsheetHelper.GetDataRange(roomTypesDataRange.DalrafenDataSource, roomTypesDataRange.Type), false);

                            roomTypesDataRange.ImportResults = ProcessStructuredDataSource(roomTypesDataRange, roomTypes, true);
                        }
                        catch (System.Exception ex1)
                        {
                            _Log.Error(ex1);
                        }
                    }

                    // The requirement key is the column whose rule targets ExternalId, else the
                    // one targeting ReqId. Without either, requirements are not loaded, every row
                    // gets a fresh record, and each row is saved as a new requirement.
                    var nameColumnIndex = -1;
                    var loopUpToken = LookupTokensEnum.ExternalId;
                    if (validations.Any(x => x.Value.TargetFieldName.Equals(LookupTokensEnum.ExternalId.ToString())))
                    {
                        nameColumnIndex = validations.Values.FirstOrDefault(x => x.TargetFieldName.Equals(LookupTokensEnum.ExternalId.ToString())).ColumnIndex;
                        loopUpToken = LookupTokensEnum.ExternalId;
                    }
                    else if (validations.Any(x => x.Value.TargetFieldName.Equals("ReqId")))
                    {
                        nameColumnIndex = validations.Values.FirstOrDefault(x => x.TargetFieldName.Equals(LookupTokensEnum.ReqId.ToString())).ColumnIndex;
                        loopUpToken = LookupTokensEnum.ReqId;
                    }
                    var resultsString = new List<string>();

                    IEnumerable<Requirement> requirements = new List<Requirement>();
                    if (nameColumnIndex != -1)
                    {
                        requirements = _projectProgramService.GetRequirements();
                    }

                    // Each grouped row is one requirement, read from the program range's own
                    // source and type.
                    foreach (var spreadsheetRecord in GetSpreadsheetData(_spreadsheetHelper.GetDataRange(programDataRange.DalrafenDataSource, programDataRange.Type)))
                    {
                        Requirement newProgramRecord = null;
                        // With a ReqId key, the cell is read as an int and compared to ReqId;
                        // otherwise the text key is compared to ExternalId.
                        if (nameColumnIndex != -1 && loopUpToken == LookupTokensEnum.ReqId)
                        {
                            newProgramRecord = GetDBRecord(spreadsheetRecord, requirements, nameColumnIndex, LookupTokensEnum.ReqId);
                        }
                        else
                        {
                            newProgramRecord = GetDBRecord(spreadsheetRecord, requirements, nameColumnIndex, loopUpToken);
                        }

                        // Decided before any linking, from whether the match returned a stored
                        // requirement.
                        var isUpdate = !newProgramRecord.Id.Equals(0);
                        // Lookups by name ignore case. A match sets the foreign key only when its
                        // Id is positive. An unmatched name yields an unsaved record, so the
                        // requirement's current LevelId stays as it is.
                        if (levelNameColumnIndex != -1)
                        {
                            var level = GetDBRecord(spreadsheetRecord, levels, levelNameColumnIndex, LookupTokensEnum.Name);
                            if (level.Id > 0)
                            {
                                newProgramRecord.LevelId = level.Id;
                            }
                        }

                        if (departmentNameColumnIndex != -1)
                        {
                            var department = GetDBRecord(spreadsheetRecord, departments, departmentNameColumnIndex, LookupTokensEnum.Name);
                            if (department.Id > 0)
                            {
                                newProgramRecord.DepartmentId = department.Id;
                            }
                        }

                        // Example: a blank scenario cell, or one reading "(none)", clears
                        // ScenarioId to null. An unknown name yields a record with no Id, so
                        // ScenarioId stays as it is.
                        if (scenarioNameColumnIndex != -1)
                        {
                            var scenario = GetDBRecord(spreadsheetRecord, scenarios, scenarioNameColumnIndex, LookupTokensEnum.Name);

                            // If scenario name is `(none)` then remove scenario from program.
                            if (string.IsNullOrEmpty(scenario.Name) || scenario.Name.Equals("(none)", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                newProgramRecord.ScenarioId = null;
                            }
                            else if (scenario.Id > 0)
                            {
                                newProgramRecord.ScenarioId = scenario.Id;
                            }
                        }

                        if (functionalAreaColumnIndex != -1)
                        {
                            var functionalArea = GetDBRecord(spreadsheetRecord, functionalAreas, functionalAreaColumnIndex, LookupTokensEnum.Name);
                            if (functionalArea.Id > 0)
                            {
                                newProgramRecord.FunctionalAreaId = functionalArea.Id;
                            }
                        }

                        // Unlike the other lookups, an unmatched room type skips the row. The
                        // error is logged, and the requirement is neither saved nor counted.
                        if (roomTypeNameColumnIndex != -1)
                        {
                            var roomType = GetDBRecord(spreadsheetRecord, roomTypes, roomTypeNameColumnIndex, LookupTokensEnum.Name);
                            if (roomType.Id > 0)
                            {
                                newProgramRecord.RoomTypeId = roomType.Id;
                            }
                            else
                            {
                                _Log.Error("Error trying to Link the Room Type with the Room Requirement (Room Type match not found)");
                                continue;
                            }
                        }

                        // A fresh list for each row collects the custom parameters this row set.
                        // They are stored after the requirement is saved.
                        var customParameters = new List<ProgramCustomParameter>();
                        foreach (var currentCell in spreadsheetRecord.Cells)
                        {
                            if (validations.ContainsKey(currentCell.ColumnIndex))
                            {
                                var validationRule = validations[currentCell.ColumnIndex];
                                SetValue(newProgramRecord, currentCell, validationRule);
                                if (validationRule.IsCustomParameter)
                                {
                                    var customParam = programDataRange.CustomParameters.FirstOrDefault(x => x.Name.Equals(validationRule.TargetFieldName));
                                    SetParameterValue(customParam, currentCell, validationRule);
                                    customParameters.Add(customParam);
                                }
                            }
                        }

                        // The save happens after all links and fields are set, so one call stores
                        // both.
                        InsertOrUpdateRecord(newProgramRecord, isUpdate, ref added, ref updated);

                        //Assign Custom Parameters to the new or updated program
                        if (programDataRange.Source == ProgramDataType.Program)
                        {
                            var programRecordId = newProgramRecord.Id;
                            foreach (var parameter in customParameters)
                            {
                                _projectProgramService.SetParameterValue(programRecordId, parameter.ParameterId, parameter.Value);
                            }
                        }
                    }

                    // Example: 10 rows, one with an unmatched room type and 4 of the rest matching
                    // stored requirements, give "Added 5, Modified 4" when no save throws.
                    resultsString.Add($"Added {added}");
                    resultsString.Add($"Modified {updated}");

                    programDataRange.ImportResults = string.Join(", ", resultsString);
                }
                catch (System.Exception ex)
                {
                    _Log.Error(ex);
                }
            }

            _Log.Info("End Processing Program Info Spreadsheet (Flat)");
        }

        /// <summary>
        /// Structured uploads import program rows exactly as flat ones do, including the
        /// create-only lookup passes. Lookup values named only in program rows are therefore still
        /// created.
        /// </summary>
        private void ProcessStructuredProgram()
        {
            ProcessFlatData();
        }
    }
}
