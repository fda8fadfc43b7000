/*
 * Checks and then imports a worksheet whose rows pair a room type with an FF&E item, a quantity
 * and an optional modeled flag, reading the cells through the injected spreadsheet helper.
 * ValidateInputData walks every row and records per-row errors and warnings plus summary counts on
 * the shared upload-info object, but writes nothing to storage. ProcessImportedData re-reads the
 * rows and can first clear existing requirements. It then matches each row to a stored requirement
 * by room type and item code, copies the cell values onto it by reflection, and inserts or updates
 * it. Both public methods reload the room types into a field that the private lookup helpers read,
 * so those helpers only work after one of them has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems;
using DevExpress.Spreadsheet;
using log4net;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.RoomTypeFFERequirementsImport
{
    /// <summary>
    /// One instance serves one upload: the project id, helper and upload-info object are fixed at
    /// construction, and results are written onto that upload-info object rather than returned.
    /// </summary>
    public class RoomTypeFFERequirementsSpreadsheetProcessor
    {
        private readonly IProjectSetupService _projectSetupService;

        /// <summary>
        /// Don't access 'FFEItems' from the repository. We need to support different types/sources
        /// </summary>
        private readonly IFFECatalogService _ffeCatalogService;
        /// <summary>
        /// Used only to write requirements, through InsertOrUpdate.
        /// </summary>
        private readonly IRoomTypeCodeService _roomTypeService;
        private readonly SpreadsheetHelper _spreadsheetHelper;
        /// <summary>
        /// Shared output: errors, warnings, counts, the catalog name and the import result message
        /// are all written here.
        /// </summary>
        private readonly RoomTypeFFEItemUploadInfo _roomTypeFFEItemUploadInfo;
        private readonly int _projectId;
        /// <summary>
        /// Loaded by each public method and read by GetDBRecord and SetValue; it is null until one
        /// of those methods has run.
        /// </summary>
        private IEnumerable<RoomType> _roomTypes;
        /// <summary>
        /// Row groups built by GetSpreadsheetData; each public method rebuilds them from the
        /// current data range.
        /// </summary>
        private IEnumerable<SpreadsheetRecord> _spreadsheetRecords;

        /// <summary>
        /// Only stores the dependencies; no data is read until a public method runs.
        /// </summary>
        public RoomTypeFFERequirementsSpreadsheetProcessor(int projectId, IProjectSetupService projectSetupService, IFFECatalogService ffeCatalogService, IRoomTypeCodeService roomTypeService, RoomTypeFFEItemUploadInfo uploadInfo, SpreadsheetHelper spreadsheetHelper)
        {
            _projectId = projectId;
            _projectSetupService = projectSetupService;
            _ffeCatalogService = ffeCatalogService;
            _roomTypeService = roomTypeService;
            _spreadsheetHelper = spreadsheetHelper;
            _roomTypeFFEItemUploadInfo = uploadInfo;
        }

        /// <summary>
        /// Checks header names only, while the positional map in GetDefaultCellValues decides which
        /// column each value is read from. IsModeled is optional and not required here.
        /// </summary>
        public bool SpreadsheetContainsMandatoryColumns()
        {
            return _spreadsheetHelper.DefaultWorksheetContainsColumn("RoomType") &&
                   _spreadsheetHelper.DefaultWorksheetContainsColumn("FFEItem") &&
                   _spreadsheetHelper.DefaultWorksheetContainsColumn("Quantity");
        }

        /// <summary>
        /// Maps the worksheet column index to the property that a cell feeds, so RoomType must be
        /// in column A, FFEItem in B, Quantity in C and IsModeled in D, whatever the headers say. A
        /// new dictionary is built on every call.
        /// </summary>
        private Dictionary<int, string> GetDefaultCellValues()
        {
            return new Dictionary<int, string>
            {
                { 0, "RoomType" }, { 1, "FFEItem" }, { 2, "Quantity" }, { 3, "IsModeled" }
            };
        }

        public void ValidateInputData()
        {
            // Both lists are cleared first, so calling this again reports only the current sheet.
            _roomTypeFFEItemUploadInfo.Warnings.Clear();
            _roomTypeFFEItemUploadInfo.Errors.Clear();

            // When columns are missing, the method stops with a single error, and the counts and
            // catalog name from any earlier call are left as they were.
            if (!SpreadsheetContainsMandatoryColumns())
            {
                _roomTypeFFEItemUploadInfo.Errors.Add(new RoomTypeFFEItemUploadValidationError
                                                          {
                                                              Data = "Spreadsheet",
                                                              Issue = "Spreadsheet does not contain mandatory columns"
                                                          });
                return;
            }

            // These lists hold the distinct room type and FF&E names seen in valid cells.
            // List.Contains compares ordinally, so 'Office' and 'office' count as two entries.
            var roomTypes = new List<string>();
            var ffeCodes = new List<string>();

            // The catalog may be null; the null-conditional reads then give a null name and pass a
            // null external id to the catalog lookup.
            var activeCatalog = _projectSetupService.GetActiveFFECatalog(_projectId);
            _roomTypeFFEItemUploadInfo.ActiveFFECatalog = activeCatalog?.Name;
            _spreadsheetRecords = GetSpreadsheetData(_spreadsheetHelper.GetDefaultDataRange());
            _roomTypes = _projectSetupService.GetRoomTypes(_projectId);

            var availableFFEItems = _ffeCatalogService.GetCatalogItems(activeCatalog?.ExternalId);
            // Counts each row occurrence of an item missing from the catalog, so one missing item
            // on three rows adds 3, while FFEEntriesCount counts it once.
            int missingFFECount = 0;

            foreach (var currentRecord in _spreadsheetRecords)
            {
                var cellValues = GetDefaultCellValues();
                var validationErrors = new List<string>(); // error, all mandatory fields need to have data
                var validationWarnings = new List<string>();
                // A cell gets at most one message: a failing check adds it and continues to the
                // next cell, skipping the remaining branches.
                foreach (var currentCell in currentRecord.Cells)
                {
                    // Column indexes come straight from the data range; a column beyond index 3
                    // has no entry and is ignored.
                    string currentProperty;
                    if (!cellValues.TryGetValue(currentCell.ColumnIndex, out currentProperty))
                    {
                        continue;
                    }
                    if (currentProperty.Equals("RoomType", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The checks run in this order, so the first failing rule decides the
                        // message for the cell.
                        if (!currentCell.CellValue.IsText)
                        {
                            validationErrors.Add("Room Type must be a valid Text");
                            continue;
                        }

                        if (currentCell.CellValue.IsEmpty)
                        {
                            validationErrors.Add("Room Type cannot be blank");
                            continue;
                        }

                        var roomType = currentCell.CellValue.TextValue;
                        // Matching ignores case using the current culture; ProcessImportedData and
                        // SetValue use the invariant culture for the same lookup.
                        if (!_roomTypes.Any(x => x.Name.Equals(roomType, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            validationErrors.Add($"Room Type does not exist ('{roomType}')");
                            continue;
                        }

                        if (!roomTypes.Contains(roomType))
                        {
                            roomTypes.Add(roomType);
                        }
                    }

                    if (currentProperty.Equals("FFEItem", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!currentCell.CellValue.IsText)
                        {
                            validationErrors.Add("FFE Item must be a valid Text");
                            continue;
                        }

                        if (currentCell.CellValue.IsEmpty)
                        {
                            validationErrors.Add("FFE Item cannot be blank");
                            continue;
                        }

                        var ffeItem = currentCell.CellValue.TextValue;
                        // An item missing from the active catalog is only a warning, so the row
                        // can still import, and the item is still added to ffeCodes.
                        if (!availableFFEItems.Any(x => x.Name.Equals(ffeItem, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            validationWarnings.Add("FFE Item: " + ffeItem);
                            missingFFECount++;
                        }

                        if (!ffeCodes.Contains(ffeItem))
                        {
                            ffeCodes.Add(ffeItem);
                        }
                    }

                    if (currentProperty.Equals("Quantity", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!currentCell.CellValue.IsNumeric)
                        {
                            validationErrors.Add($"Quantity must be a valid whole number ({currentCell.CellValue})");
                            continue;
                        }

                        var quantityValue = currentCell.CellValue.NumericValue;
                        // Whole-number test: 4.0 gives 4.0 - 4 = 0 and passes, while 2.5 gives 0.5
                        // and fails.
                        var isWholeNumber = quantityValue - Math.Floor(quantityValue) == 0;
                        if (!isWholeNumber)
                        {
                            validationErrors.Add($"Quantity must be a valid whole number ({quantityValue})");
                            continue;
                        }
                        else if (isWholeNumber && quantityValue < 0)
                        {
                            // Zero passes here, yet ProcessImportedData skips rows whose quantity
                            // is zero or less, so such rows import nothing without being reported.
                            validationErrors.Add($"Quantity must be a valid positive whole number ({quantityValue})");
                            continue;
                        }
                    }

                    _Log.Debug("Validate IsModeled");
                    // This branch uses an ordinal, case-sensitive match, unlike the other three;
                    // the key always comes from GetDefaultCellValues, so the text is exactly
                    // 'IsModeled'.
                    if (currentProperty.Equals("IsModeled"))
                    {
                        // Empty and true/false cells are accepted here, and SetValue turns the
                        // cell into a bool.
                        if (currentCell.CellValue.IsEmpty)
                        {
                            continue;
                        }

                        if (currentCell.CellValue.IsBoolean)
                        {
                            continue;
                        }

                        if (currentCell.CellValue.IsText)
                        {
                            var acceptedValues = new List<string>();
                            acceptedValues.Add("yes");
                            acceptedValues.Add("no");
                            acceptedValues.Add("true");
                            acceptedValues.Add("false");
                            acceptedValues.Add("1");
                            acceptedValues.Add("0");
                            // ToLower lets 'Yes' and 'TRUE' match; on import, SetValue treats only
                            // 1, yes and true as true.
                            var currentValue = currentCell.CellValue.TextValue.ToLower();
                            if (!acceptedValues.Contains(currentValue))
                            {
                                validationErrors.Add("IsModeled must be a valid accepted value [yes, no, true, false, 1, 0]");
                                continue;
                            }
                        }

                        // Numeric cells are accepted only as exactly 0 or 1, so 0.5 or 2 is an
                        // error.
                        if (currentCell.CellValue.IsNumeric && currentCell.CellValue.NumericValue != 0.0 && currentCell.CellValue.NumericValue != 1.0)
                        {
                            validationErrors.Add("IsModeled must be a valid accepted value [yes, no, true, false, 1, 0]");
                            continue;
                        }
                    }

                }

                // All messages for a row are joined with newlines into one entry labelled with the
                // 1-based row number, e.g. 'Row 2'.
                if (validationErrors.Any())
                {
                    _roomTypeFFEItemUploadInfo.Errors.Add(new RoomTypeFFEItemUploadValidationError
                                                              {
                                                                  Data = $"Row {currentRecord.RowIndex}",
                                                                  Issue = string.Join("\n", validationErrors)
                                                              });
                }

                if (validationWarnings.Any())
                {
                    _roomTypeFFEItemUploadInfo.Warnings.Add(new RoomTypeFFEItemUploadValidationWarning
                                                                {
                                                                    Data = $"Row {currentRecord.RowIndex}",
                                                                    Issue = string.Join("\n", validationWarnings)
                                                                });
                }
            }

            // Summary counts are set only when the column check passed.
            _roomTypeFFEItemUploadInfo.MissingFFEItemsCount = missingFFECount;
            _roomTypeFFEItemUploadInfo.RoomTypeEntriesCount = roomTypes.Count;
            _roomTypeFFEItemUploadInfo.FFEEntriesCount = ffeCodes.Count;
        }

        /// <summary>
        /// Logger named after this class, taken by reflection from the current method's declaring
        /// type.
        /// </summary>
        private readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Does not call ValidateInputData; it re-checks each row itself, silently skips rows that
        /// fail, and writes only a summary message.
        /// </summary>
        public void ProcessImportedData()
        {
            // The lookup uses columns 0 and 1 for room type and item; the tokens are passed along,
            // but GetDBRecord does not read them.
            var roomTypeColumnToken = "roomtype";
            var roomTypeColumnIndex = 0;
            var ffeItemColumnToken = "ffeitem";
            var ffeItemColumnIndex = 1;

            try
            {
                // if it is a clean upload delete previous data
                if (_roomTypeFFEItemUploadInfo.IsCleanUpload)
                {
                    // Runs before the requirements are read below, so the lookups see the stored
                    // data as it stands after the clean.
                    _ffeCatalogService.CleanRoomTypeFFERequirements(_projectId);
                }

                // get all data related to space planning project
                _projectSetupService.GetActiveFFECatalog(_projectId); // hydrate lazy loaded
                _roomTypes = _projectSetupService.GetRoomTypes(_projectId);
                // Read once before the loop, so a row inserted during this run is not found by a
                // later row with the same room type and item, and both rows are inserted.
                IEnumerable<RoomTypeFFERequirement> roomTypeRequirements = _ffeCatalogService.GetRoomTypeFFERequirements(_projectId);

                int updateCounter = 0;
                int insertCounter = 0;
                // Collects distinct room type names from rows that got past the room type check,
                // even if a later cell then skips the row; its count becomes the Room Types figure
                // in the result message.
                var problematicRows = new List<string>();

                // for each file row
                _spreadsheetRecords = GetSpreadsheetData(_spreadsheetHelper.GetDefaultDataRange());
                // dbRecord is either a stored requirement or a fresh default, and the row's cells
                // are copied onto it one by one.
                foreach (var currentRecord in _spreadsheetRecords)
                {
                    // Get database record
                    RoomTypeFFERequirement dbRecord = GetDBRecord(currentRecord, roomTypeRequirements, roomTypeColumnIndex, roomTypeColumnToken, ffeItemColumnIndex,
                                                                  ffeItemColumnToken);
                    var isValidSpreadsheetRecord = true;
                    // A failing check breaks out of the row; values already copied onto dbRecord
                    // stay on that object, but it is not passed to InsertOrUpdate.
                    foreach (var currentCell in currentRecord.Cells)
                    {
                        // Rebuilt for each cell, and also used below to pass the property name to
                        // SetValue.
                        var cellValues = GetDefaultCellValues();
                        string currentProperty;
                        if (!cellValues.TryGetValue(currentCell.ColumnIndex, out currentProperty))
                        {
                            continue;
                        }
                        if (currentProperty.Equals("RoomType", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (currentCell.CellValue.IsEmpty || !currentCell.CellValue.IsText)
                            {
                                _Log.Debug($"Not a valid Room Type value");
                                isValidSpreadsheetRecord = false;
                                break;
                            }

                            var roomType = currentCell.CellValue.TextValue;
                            if (!_roomTypes.Any(x => x.Name.Equals(roomType, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                _Log.Debug($"Skipping not existing Room Type {roomType}");
                                isValidSpreadsheetRecord = false;
                                break;
                            }

                            if (!problematicRows.Contains(roomType))
                            {
                                problematicRows.Add(roomType);
                            }
                        }

                        if (currentProperty.Equals("FFEItem"))
                        {
                            if (!currentCell.CellValue.IsText || currentCell.CellValue.IsEmpty)
                            {
                                isValidSpreadsheetRecord = false;
                                break;
                            }
                        }

                        if (currentProperty.Equals("Quantity"))
                        {
                            // Rows with an empty, non-numeric, zero or negative quantity are
                            // skipped.
                            if (currentCell.CellValue.IsEmpty || !currentCell.CellValue.IsNumeric || currentCell.CellValue.GetValue<int>() <= 0)
                            {
                                isValidSpreadsheetRecord = false;
                                break;
                            }
                        }

                        // Reached only when every check for this cell passed; SetValue stores
                        // RoomType as an Id and FFEItem as FFECode.
                        SetValue(dbRecord, currentCell, cellValues[currentCell.ColumnIndex]);
                    }

                    if (isValidSpreadsheetRecord)
                    {
                        // Stored requirements have a positive Id, while a default record leaves Id
                        // unset, so it is inserted.
                        var isUpdate = dbRecord.Id > 0;
                        InsertOrUpdate(dbRecord, isUpdate); // update or insert db record
                        if (isUpdate)
                        {
                            updateCounter++;
                        }
                        else
                        {
                            insertCounter++;
                        }
                    }
                }

                // Insert and update counts are combined into one figure.
                _roomTypeFFEItemUploadInfo.ImportResults = $"Succeeded, {insertCounter + updateCounter} FF&E items imported into {problematicRows.Count} Room Types";
            }
            catch (Exception ex)
            {
                // Any failure ends the whole import; work done before it, including the clean and
                // rows already written, is not reverted here.
                _Log.Error("ProcessImportedData: " + ex.Message, ex);
                _roomTypeFFEItemUploadInfo.ImportResults =
                    "Error. Import was not able to complete due to an error during the process, please review the logs";
            }
        }
        

        /// <summary>
        /// Returns the stored requirement for this row's room type and item. It returns a new
        /// default when both indexes are -1, either cell is empty, the room type is unknown or no
        /// stored match exists. Relies on _roomTypes being loaded.
        /// </summary>
        private RoomTypeFFERequirement GetDBRecord(SpreadsheetRecord spreadsheetRecord, IEnumerable<RoomTypeFFERequirement> dbRecords, int roomTypeColumnIndex = -1,
                                                string roomTypeColumnToken = "roomtype", int ffeItemColumnIndex = -1, string ffeItemColumnToken = "ffeitem")
        {
            if (roomTypeColumnIndex == -1 &&
                ffeItemColumnIndex == -1)
            {
                return GetDefaultRoomTypeFFERequirement();
            }

            var roomTypeValue = GetCellValue(roomTypeColumnIndex, spreadsheetRecord).GetValue<string>();
            if (string.IsNullOrEmpty(roomTypeValue))
            {
                return GetDefaultRoomTypeFFERequirement();
            }

            var ffeItemValue = GetCellValue(ffeItemColumnIndex, spreadsheetRecord).GetValue<string>();
            if (string.IsNullOrEmpty(ffeItemValue))
            {
                return GetDefaultRoomTypeFFERequirement();
            }

            // Room type names resolve to an Id here, while item codes are compared directly
            // against FFECode, ignoring case.
            var roomType = _roomTypes.FirstOrDefault(x => x.Name.Equals(roomTypeValue, StringComparison.InvariantCultureIgnoreCase));
            if (roomType != null)
            {
                return GetValue(dbRecords, roomType.Id, ffeItemValue);
            }

            return GetDefaultRoomTypeFFERequirement();
        }

        /// <summary>
        /// Leaves Id unset, which the Id &gt; 0 test in ProcessImportedData treats as a new record.
        /// </summary>
        private RoomTypeFFERequirement GetDefaultRoomTypeFFERequirement()
        {
            return new RoomTypeFFERequirement { Quantity = 0, FFECode = "", IsModeled = false };
        }

        private void InsertOrUpdate(RoomTypeFFERequirement record, bool isUpdate)
        {
            if (isUpdate)
            {
                _roomTypeService.UpdateFFERequirement(record);
            }
            else
            {
                _roomTypeService.InsertFFERequirement(record);
            }
        }

        private RoomTypeFFERequirement GetValue(IEnumerable<RoomTypeFFERequirement> dbRecords, int roomTypeId, string ffeItem)
        {
            // If several stored requirements share the room type and code, the first match wins.
            var foundValue = dbRecords.FirstOrDefault(x => x.RoomTypeId == roomTypeId && x.FFECode.Equals(ffeItem, StringComparison.InvariantCultureIgnoreCase));
            return foundValue ?? GetDefaultRoomTypeFFERequirement();
        }

        /// <summary>
        /// Groups the range's cells by row, adding 1 so the number matches the sheet's 1-based row
        /// label: a cell at zero-based row 4 belongs to 'Row 5'. The result is a deferred LINQ
        /// query, rebuilt each time it is enumerated.
        /// </summary>
        private IEnumerable<SpreadsheetRecord> GetSpreadsheetData(IEnumerable<Cell> dataCells)
        {
            return dataCells.GroupBy(d => d.RowIndex + 1,
                                     d => new SpreadsheetCellValue { CellValue = d.Value, ColumnIndex = d.ColumnIndex },
                                     (key, value) => new SpreadsheetRecord { RowIndex = key, Cells = value });
        }

        /// <summary>
        /// Returns the value of the first cell in the row at the given column index.
        /// </summary>
        private CellValue GetCellValue(int nameColumnIndex, SpreadsheetRecord groupCell)
        {
            return groupCell.Cells.FirstOrDefault(x => x.ColumnIndex == nameColumnIndex).CellValue;
        }


        /// <summary>
        /// Copies one cell onto the requirement by reflection, mapping RoomType to RoomTypeId
        /// through the room type name and FFEItem to FFECode. Other names are used as property
        /// names directly, and the value is converted according to the property's type.
        /// </summary>
        private void SetValue(RoomTypeFFERequirement requirement, SpreadsheetCellValue currentCell, string propertyName)
        {
            // For 'FFEItem' this finds no property, and p is replaced just below.
            var p = requirement.GetType().GetProperty(propertyName);
            if (propertyName.Equals("RoomType"))
            {
                p = requirement.GetType().GetProperty("RoomTypeId");
                var roomType = currentCell.CellValue.TextValue;
                // Expects the name to exist in _roomTypes; ProcessImportedData only calls this
                // after its room type check passed.
                var roomTypeId = _roomTypes.FirstOrDefault(x => x.Name.Equals(roomType, StringComparison.InvariantCultureIgnoreCase)).Id;
                p.SetValue(requirement, roomTypeId);
                return;
            }

            if (propertyName.Equals("FFEItem") || propertyName.Equals("FFECode"))
            {
                p = requirement.GetType().GetProperty("FFECode");
            }

            if (propertyName.Equals("IsModeled"))
            {
                if (currentCell.CellValue.IsBoolean)
                {
                    p.SetValue(requirement, currentCell.CellValue.BooleanValue);
                    return;
                }
                else if (currentCell.CellValue.IsText)
                {
                    var currentValue = currentCell.CellValue.TextValue;
                    // Only 1, yes or true, in any case, give true; any other non-empty text, such
                    // as 'no' or '0', gives false.
                    var acceptedValues = new List<string> { "1", "Yes", "True" };
                    // Empty text and numeric cells fall through to the type-based conversion
                    // below.
                    if (!string.IsNullOrEmpty(currentValue))
                    {
                        var isModeled = acceptedValues.Any(x => x.Equals(currentValue, StringComparison.CurrentCultureIgnoreCase));
                        p.SetValue(requirement, isModeled);
                        return;
                    }
                }
            }

            // The target property's type picks the conversion, and Quantity goes through one of
            // these branches.
            if (p.PropertyType == typeof(decimal))
            {
                p.SetValue(requirement, currentCell.CellValue.GetValue<decimal>());
            }
            else if (p.PropertyType == typeof(int))
            {
                p.SetValue(requirement, currentCell.CellValue.GetValue<int>());
            }
            else if (p.PropertyType == typeof(string))
            {
                p.SetValue(requirement, currentCell.CellValue.GetValue<string>() ?? string.Empty);
            }
            else if (p.PropertyType == typeof(bool))
            {
                p.SetValue(requirement, currentCell.CellValue.GetValue<bool>());
            }
            else
            {
                p.SetValue(requirement, currentCell.CellValue.GetValue<string>());
            }
        }
    }
}
