/*
 * Imports project parameters from the default worksheet of an uploaded spreadsheet in two passes.
 * ValidateInputData groups the data range into rows, checks each mapped cell, and writes per-row
 * errors and warnings into the caller's ParameterUploadInfo. ProcessImportedData builds a
 * Parameter from each row by reflection and saves it through IProjectSetupService. It skips a row
 * whose name appears among the warnings or whose Element matches no category. Cells map to
 * properties by column position through GetDefaultCellValues, not by header text. Import reads the
 * warnings that validation leaves, so validation must run first for duplicate names to be skipped.
 */
using DevExpress.Spreadsheet;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Paremeters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.ParametersImport
{
    public class ParametersSpreadsheetProcessor
    {
        /// <summary>
        /// Set once in the constructor; every parameter lookup and every imported Parameter uses
        /// this project.
        /// </summary>
        private readonly int _projectId;
        private IProjectSetupService _projectSetupService;
        private SpreadsheetHelper _spreadsheetHelper;

        /// <summary>
        /// The caller's upload info: validation fills its Errors and Warnings, and import reads
        /// Warnings back and writes ImportResults.
        /// </summary>
        private ParameterUploadInfo _parametersUploadInfo;
        /// <summary>
        /// _parameters is loaded only by ValidateInputData, for the duplicate-name check. Both
        /// passes reload _parameterCategories, and each pass rebuilds _spreadsheetRecords as a
        /// deferred grouping.
        /// </summary>
        private IEnumerable<Parameter> _parameters;
        private IEnumerable<ParameterCategory> _parameterCategories;
        private IEnumerable<SpreadsheetRecord> _spreadsheetRecords;

        private readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public ParametersSpreadsheetProcessor(int projectId, IProjectSetupService projectSetupService, ParameterUploadInfo uploadInfo, SpreadsheetHelper spreadsheetHelper)
        {
            _projectId = projectId;
            _projectSetupService = projectSetupService;
            _spreadsheetHelper = spreadsheetHelper;
            _parametersUploadInfo = uploadInfo;
        }

        /// <summary>
        /// Headers are checked by name: Element, Name and DataType are required, while Description,
        /// Range and Formula may be absent. Values are still read by column position, not by where
        /// these headers are found.
        /// </summary>
        public bool SpreadsheetContainsMandatoryColumns()
        {
            return _spreadsheetHelper.DefaultWorksheetContainsColumn("Element") &&
                _spreadsheetHelper.DefaultWorksheetContainsColumn("Name") &&
                 _spreadsheetHelper.DefaultWorksheetContainsColumn("DataType");
        }

        /// <summary>
        /// Maps a zero-based worksheet column index to the Parameter property it fills. A cell in a
        /// column past index 5 has no entry and is ignored.
        /// </summary>
        private Dictionary<int, string> GetDefaultCellValues()
        {
            return new Dictionary<int, string>()
            {
                {0, "Element"},
                {1, "Name"},
                {2, "DataType"},
                {3, "Description"},
                {4, "Range"},
                {5, "Formula"}
            };
        }

        /// <summary>
        /// Clearing first means a repeated call replaces the previous results instead of adding to
        /// them. Each row's messages are collected, joined with newlines into at most one error
        /// entry and one warning entry per row, and tagged with the row's Name text so the import
        /// can match warnings by name. Example: if row 7 has an unknown Element and DataType
        /// "Integer", the result is one error with Data "Row 7" and two Issue lines.
        /// </summary>
        public void ValidateInputData()
        {
            _parametersUploadInfo.Warnings.Clear();
            _parametersUploadInfo.Errors.Clear();
            if (!SpreadsheetContainsMandatoryColumns())
            {
                _parametersUploadInfo.Errors.Add(new ParameterUploadValidationError()
                {
                    Data = "Spreadsheet",
                    Issue = "Spreadsheet does not contain mandatory columns"
                });
                // Returns before parameters or categories are loaded, leaving one
                // spreadsheet-level error.
                return;
            }
            var existingParameterName = new List<string>();

            _parameters = _projectSetupService.GetParameters(_projectId);
            _parameterCategories = _projectSetupService.GetParameterCategories();
            _spreadsheetRecords = GetSpreadsheetData(_spreadsheetHelper.GetDefaultDataRange());
            foreach (var record in _spreadsheetRecords)
            {
                Dictionary<int, string> defaultCells = GetDefaultCellValues();
                var currentRowErrors = new List<string>();
                var currentRowWarnings = new List<string>();
                // Stays empty when the row has no usable Name cell, so that row's entries carry an
                // empty ParameterName.
                string parameterNameText = "";
                foreach (var cell in record.Cells)
                {
                    string propertyName;
                    if (!defaultCells.TryGetValue(cell.ColumnIndex, out propertyName))
                    {
                        continue;
                    }

                    if (propertyName.Equals("Element", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!cell.CellValue.IsText)
                        {
                            currentRowErrors.Add("Element must be a valid Text");
                            continue;
                        }
                        if (cell.CellValue.IsEmpty)
                        {
                            currentRowErrors.Add("Element cannot be blank");
                            continue;
                        }
                        if (cell.CellValue.IsText)
                        {
                            // Category names are matched ignoring case, so "ROOM" passes for a
                            // category named "Room". The error message lists every accepted name.
                            List<string> parametersAcceptedValues = _parameterCategories.Select(pc => pc.Name).ToList();
                            string value = cell.CellValue.TextValue.ToLower();
                            if (parametersAcceptedValues.Contains(value, StringComparer.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            currentRowErrors.Add(
                                $"Element must be a valid accepted value [{string.Join(", ", parametersAcceptedValues.ToArray())}]");
                            continue;
                        }
                    }
                    else if (propertyName.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!cell.CellValue.IsText)
                        {
                            currentRowErrors.Add("Name must be a valid Text");
                            continue;
                        }
                        else if (cell.CellValue.IsEmpty)
                        {
                            currentRowErrors.Add("Name cannot be blank");
                            continue;
                        }

                        var parameterValue = cell.CellValue.TextValue;
                        parameterNameText = parameterValue;
                        // A name that already exists in this project, compared ignoring case, is
                        // only a warning here. ProcessImportedData later skips every row whose
                        // name appears among the warnings.
                        var duplicateParameter = _parameters.Any(x => x.Name.Equals(parameterValue, StringComparison.CurrentCultureIgnoreCase));
                        if (duplicateParameter)
                        {
                            currentRowWarnings.Add($"The parameter '{propertyName}' exists with the value '{parameterValue}'");
                            continue;

                        }
                        if (!existingParameterName.Contains(propertyName))
                        {
                            existingParameterName.Add(propertyName);
                        }
                        continue;
                    }
                    else if (propertyName.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Description is optional: an empty cell passes, and any other non-text
                        // value is an error.
                        if (!cell.CellValue.IsText && !cell.CellValue.IsEmpty)
                        {
                            currentRowErrors.Add("Description must be a valid Text");
                            continue;
                        }
                    }
                    else if (propertyName.Equals("DataType", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!cell.CellValue.IsText)
                        {
                            currentRowErrors.Add("DataType must be a valid Text");
                            continue;
                        }
                        if (cell.CellValue.IsEmpty)
                        {
                            currentRowErrors.Add("DataType cannot be blank");
                            continue;
                        }
                        if (cell.CellValue.IsText)
                        {
                            // The cell text is lowercased and compared exactly with these five
                            // names, so "Number" and "BOOLEAN" pass and "Integer" fails.
                            List<string> dataTypeAcceptedValues = new List<string>();
                            dataTypeAcceptedValues.Add("number");
                            dataTypeAcceptedValues.Add("text");
                            dataTypeAcceptedValues.Add("date");
                            dataTypeAcceptedValues.Add("boolean");
                            dataTypeAcceptedValues.Add("choice");
                            string dataTypeValue = cell.CellValue.TextValue.ToLower();
                            if (dataTypeAcceptedValues.Contains(dataTypeValue))
                            {
                                continue;
                            }
                            currentRowErrors.Add(
                                $"DataType must be a valid accepted value [Number, Text, Date, Boolean, Choice]");
                            continue;
                        }
                    }
                    else if (propertyName.Equals("Formula", StringComparison.InvariantCultureIgnoreCase) && cell.CellValue.TextValue != null)
                    {
                        if (!cell.CellValue.IsText)
                        {
                            currentRowWarnings.Add("Formula must be a valid Text");
                        }
                    }
                }
                if (currentRowErrors.Any())
                {
                    _parametersUploadInfo.Errors.Add(new ParameterUploadValidationError()
                    {
                        ParameterName = parameterNameText,
                        Data = $"Row {record.RowIndex}",
                        Issue = string.Join("\n", currentRowErrors)
                    });
                }
                if (currentRowWarnings.Any())
                {
                    _parametersUploadInfo.Warnings.Add(new ParameterUploadValidationWarning()
                    {
                        ParameterName = parameterNameText,
                        Data = $"Row {record.RowIndex}",
                        Issue = string.Join("\n", currentRowWarnings)
                    });
                }
            }
        }

        /// <summary>
        /// Reloads categories itself, so SetValue can resolve Element names even if validation was
        /// not called. Each row starts from GetDefaultParameter, takes every mapped cell through
        /// SetValue, and is saved unless it is skipped. Example: 10 rows with 2 skipped give
        /// "Succeeded, 8 parameters imported and 2 skipped".
        /// </summary>
        public void ProcessImportedData()
        {
            try
            {
                _parameterCategories = _projectSetupService.GetParameterCategories();
                int importedCount = 0;
                int skippedCount = 0;

                _spreadsheetRecords = GetSpreadsheetData(_spreadsheetHelper.GetDefaultDataRange());
                foreach (var record in _spreadsheetRecords)
                {
                    // Any field whose column has no cell in this row keeps its default; for
                    // example, DataType stays "Text".
                    var dataRecord = GetDefaultParameter();
                    dataRecord.ProjectId = _projectId;
                    var hasNoErrors = true;
                    foreach (var cell in record.Cells)
                    {
                        Dictionary<int, string> defaultCells = GetDefaultCellValues();
                        string propertyName;
                        if (!defaultCells.TryGetValue(cell.ColumnIndex, out propertyName))
                        {
                            continue;
                        }

                        var success = SetValue(dataRecord, cell, propertyName);

                        // One failed cell fails the whole row, and SetValue fails only when
                        // Element names no known category.
                        hasNoErrors = hasNoErrors && success;
                    }
                    //a parameter with a formula is considered a calculated parameter
                    dataRecord.IsCalculatedParameter = !string.IsNullOrWhiteSpace(dataRecord.Formula);

                    // Warnings are matched to the row by parameter name, ignoring case, so a
                    // duplicate-name warning from ValidateInputData causes the row to be skipped.
                    // Without a prior validation call, this check sees only what Warnings already
                    // holds.
                    bool entryOnWarnings = _parametersUploadInfo.Warnings.Select(w => w.ParameterName).ToList()
                        .Contains(dataRecord.Name, StringComparer.OrdinalIgnoreCase);
                    if (entryOnWarnings || !hasNoErrors)
                    {
                        skippedCount++;
                        continue;
                    }

                    // An Id above zero goes to UpdateParameter; any other Id goes to
                    // InsertParameter.
                    bool isUpdate = dataRecord.Id > 0;
                    InsertOrUpdate(dataRecord, isUpdate);

                    importedCount++;
                }
                _parametersUploadInfo.ImportResults = $"Succeeded, {importedCount} parameters imported and {skippedCount} skipped";
            }
            catch (Exception ex)
            {
                // Any exception ends the whole import. Rows saved before it are not undone here,
                // and the count summary is replaced by a generic error message.
                _Log.Error($"ProcessImportedData: {ex.Message}", ex);
                _parametersUploadInfo.ImportResults = "Error. Import was not able to complete due to an error during the process, please review the logs";
            }

        }

        /// <summary>
        /// Starting values for each row: empty strings for Element, Name and Description, and
        /// DataType "Text".
        /// </summary>
        private Parameter GetDefaultParameter()
        {
            return new Parameter()
            {
                Element = "",
                Name = "",
                DataType="Text",
                Description = ""
            };
        }

        private void InsertOrUpdate(Parameter record, bool isUpdate)
        {
            if (isUpdate)
            {
                _projectSetupService.UpdateParameter(record);
                return;
            }
            _projectSetupService.InsertParameter(record);
        }

        private Parameter GetValue(IEnumerable<Parameter> dbRecords, int parameterId)
        {
            var dbRecord = dbRecords.FirstOrDefault(x => x.Id == parameterId);
            return dbRecord != null ? dbRecord : GetDefaultParameter();
        }

        /// <summary>
        /// Groups the range's cells by row and adds one to DevExpress's zero-based RowIndex so
        /// reported rows match the worksheet's row numbers; a cell at index 4 is reported as "Row
        /// 5". The grouping is deferred, so every enumeration groups the cells again.
        /// </summary>
        private IEnumerable<SpreadsheetRecord> GetSpreadsheetData(IEnumerable<Cell> dataCells)
        {
            return dataCells.GroupBy(x => x.RowIndex + 1, x => new SpreadsheetCellValue
            {
                CellValue = x.Value,
                ColumnIndex = x.ColumnIndex
            }, (key, value) => new SpreadsheetRecord
            {
                RowIndex = key,
                Cells = value
            });
        }

        /// <summary>
        /// Finds the target property by reflection and converts the cell to that property's type
        /// with CellValue.GetValue, turning a null string into an empty one. Element is handled
        /// separately: its text is looked up among the loaded categories ignoring case, and the
        /// match's Id goes to ParametersCategoryId; the method returns false when nothing matches.
        /// propertyName must name an existing Parameter property because prop is used without a
        /// null check.
        /// </summary>
        private bool SetValue(Parameter parameter, SpreadsheetCellValue currentCell, string propertyName)
        {
            bool success = true;
            PropertyInfo prop = parameter.GetType().GetProperty(propertyName);

            if (propertyName.Equals("Element"))
            {
                prop = parameter.GetType().GetProperty("ParametersCategoryId");// Pass the hardcoded parameter "ParametersCategoryId"
                string parameterCategory = currentCell.CellValue.TextValue;
                var categoryItem = _parameterCategories.FirstOrDefault(x => x.Name.Equals(parameterCategory, StringComparison.InvariantCultureIgnoreCase));
                if (categoryItem != null)
                {
                    prop.SetValue(parameter, categoryItem.Id);
                }
                else
                {
                    success = false;
                }
            }
            else if (prop.PropertyType == typeof(decimal))
            {
                prop.SetValue(parameter, currentCell.CellValue.GetValue<decimal>(), null);
            }
            else if (prop.PropertyType == typeof(int))
            {
                prop.SetValue(parameter, currentCell.CellValue.GetValue<int>(), null);
            }
            else if (prop.PropertyType == typeof(string))
            {
                prop.SetValue(parameter, currentCell.CellValue.GetValue<string>() ?? string.Empty, null);
            }
            else if (prop.PropertyType == typeof(bool))
            {
                prop.SetValue(parameter, currentCell.CellValue.GetValue<bool>(), null);
            }
            else
            {
                prop.SetValue(parameter, currentCell.CellValue.GetValue<string>(), null);
            }
            return success;
        }

    }
}
