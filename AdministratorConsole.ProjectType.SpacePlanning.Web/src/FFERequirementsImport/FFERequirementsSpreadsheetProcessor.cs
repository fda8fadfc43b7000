/*
 * Imports FFE catalog items from the default worksheet of a spreadsheet into one catalog,
 * inserting new items and updating existing ones. ProcessImportedData fetches the catalog's items
 * and the catalog itself, then groups the worksheet cells into rows. For each row it looks up an
 * existing item by the FFE code in column 0, or starts a blank default item, and writes each
 * mapped cell onto that item by reflection. It then saves the item through the catalog service.
 * CatalogId must be set before processing, and ImportResult counts inserted, updated and failed
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Service;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers;
using log4net;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.FFERequirementsImport
{
    /// <summary>
    /// Spreadsheet Processor
    /// </summary>
    public class FFERequirementsSpreadsheetProcessor
    {
        /// <summary>
        /// Logger for this class; ProcessImportedData logs failed saves, and SetValue logs each
        /// property write and any failed write.
        /// </summary>
        private readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IFFECatalogService _ffeCatalogService;
        private readonly SpreadsheetHelper _spreadsheetHelper;

        public string CatalogId { get; set; }
        /// <summary>
        /// Created once in the constructor and never reset here, so counts from repeated
        /// ProcessImportedData calls on one instance add up.
        /// </summary>
        public FFERequirementsSpreadsheetProcessorResult ImportResult { get; protected set; }

        public FFERequirementsSpreadsheetProcessor(IFFECatalogService ffeCatalogService, SpreadsheetHelper spreadsheetHelper)
        {
            _ffeCatalogService = ffeCatalogService;
            _spreadsheetHelper = spreadsheetHelper;
            ImportResult = new FFERequirementsSpreadsheetProcessorResult();
        }

        /// <summary>
        /// Sets CatalogId at construction so ProcessImportedData can run without setting the
        /// property afterwards.
        /// </summary>
        public FFERequirementsSpreadsheetProcessor(string catalogId, IFFECatalogService ffeCatalogService, SpreadsheetHelper spreadsheetHelper) : this(ffeCatalogService, spreadsheetHelper)
        {
            CatalogId = catalogId;
        }

        public bool FileContainsFFECodeColumn()
        {
            // Checks for the same token that ProcessImportedData uses to match rows to existing
            // items, so a file can be checked before it is imported.
            return _spreadsheetHelper.DefaultWorksheetContainsColumn("ffecode");
        }

        /// <summary>
        /// Process Imported Data
        /// </summary>
        public void ProcessImportedData()
        {
            // Rejects a null or empty CatalogId before any service call, since both the item fetch
            // and the catalog fetch depend on it.
            if (string.IsNullOrEmpty(CatalogId))
            {
                throw new ArgumentException("CatalogId was not provided");
            }

            // Fetched once before the loop; each row's FFE code is matched against this set of
            // catalog items.
            var dbRecords = _ffeCatalogService.GetCatalogItems(CatalogId);
            var ffeCodeToken = "ffecode";
            int columnIndex;
            var catalog = _ffeCatalogService.Get(CatalogId);

            // Each SpreadsheetRecord holds the cells of one worksheet row from the default data
            // range.
            foreach (var row in GetSpreadsheetData(_spreadsheetHelper.GetDefaultDataRange()))
            {
                // Column 0 holds the FFE code used to find an existing item; the index stays 0 for
                // every row.
                columnIndex = 0;

                // Gets the matching existing item, or a blank new item when the code cell is empty
                // or matches nothing; the cells below then overwrite its mapped properties.
                var dbEntry = GetDBRecord(row, dbRecords, columnIndex, ffeCodeToken);
                // Spreadsheet column position maps to item property: column 0 is FFECode through
                // column 6 IsModeled. A cell in any column past 6 is ignored.
                var fieldIndex = new Dictionary<int, string>
                {
                    {0, nameof(FFECatalogItem.FFECode) },
                    {1, nameof(FFECatalogItem.Name) },
                    {2, nameof(FFECatalogItem.Category) },
                    {3, nameof(FFECatalogItem.Subcategory) },
                    {4, nameof(FFECatalogItem.ItemCode) },
                    {5, nameof(FFECatalogItem.Family) },
                    {6, nameof(FFECatalogItem.IsModeled) }
                };

                foreach (var cell in row.Cells)
                {                    
                    string propertyName;
                    // Cells in columns without a mapping are skipped.
                    if (fieldIndex.TryGetValue(cell.ColumnIndex, out propertyName))
                    {
                        // SetValue logs its failures and does not rethrow, so a bad cell leaves
                        // that property unchanged and the row is still saved.
                        SetValue(dbEntry, cell, propertyName);
                    }
                }

                // An Id above zero is treated as an item taken from the catalog's records, so the
                // row updates it; otherwise the item is inserted.
                bool isUpdate = dbEntry.Id > 0;

                // Every saved item is tied to the catalog fetched above, whether it was matched or
                // new.
                dbEntry.FFECatalogId = catalog.Id;

                // A failing save is logged and counted as an error, and the loop goes on with the
                // next row.
                try
                {
                    InsertOrUpdate(dbEntry, isUpdate);
                    if (isUpdate) ImportResult.Updated++; else ImportResult.Inserted++;
                }
                catch (Exception ex)
                {
                    _Log.Error("ProcessImportedData: " + ex.Message, ex);
                    ImportResult.Error++;
                }
            }
        }

        /// <summary>
        /// Gets DB Record
        /// </summary>
        /// <param name="spreadsheetRecord"> record from spreadsheet </param>
        /// <param name="dbRecords"> list of FFECatalogItems</param>
        /// <param name="columnIndex"> index of the column with the token</param>
        /// <param name="tokenType"> lookup token </param>
        /// <returns></returns>
        private FFECatalogItem GetDBRecord(SpreadsheetRecord spreadsheetRecord, IEnumerable<FFECatalogItem> dbRecords, int columnIndex = -1, string tokenType = "ffecode")
        {
            // -1 is the default meaning no lookup column, which yields a blank new item;
            // ProcessImportedData passes 0.
            if (columnIndex == -1)
            {
                return GetDefaultFFEItem();
            }

            // Reads the lookup cell as text; an empty result means the row has no code to match.
            var token = GetCellValue(columnIndex, spreadsheetRecord).GetValue<string>();
            if (string.IsNullOrEmpty(token))
            {
                return GetDefaultFFEItem();
            }

            // Trims surrounding spaces before matching, so " A-1 " finds an item whose code is
            // "a-1".
            return GetValue(dbRecords, tokenType, token.Trim());
        }

        /// <summary>
        /// Default FFEItem
        /// </summary>
        /// <returns></returns>
        private FFECatalogItem GetDefaultFFEItem()
        {
            // Uses blank strings rather than nulls, and IsModeled starts as true unless the row's
            // column 6 cell changes it.
            return new FFECatalogItem
            {
                ItemCode = "",
                FFECode = "",
                Category = "",
                Subcategory = "",
                Family = "",
                Name = "",
                IsModeled = true
            };
        }

        /// <summary>
        /// Inserts or updates FFECalatog item 
        /// </summary>
        /// <param name="record"></param>
        /// <param name="isUpdate"></param>
        private void InsertOrUpdate(FFECatalogItem record, bool isUpdate)
        {
            // The caller decides from the item's Id which service call is made.
            if (isUpdate)
            {
                _ffeCatalogService.UpdateItem(record);
            }
            else
            {
                _ffeCatalogService.InsertItem(record);
            }
        }

        /// <summary>
        /// Gets Value 
        /// </summary>
        /// <param name="dbRecords"> FFECatalogItem</param>
        /// <param name="token"> lookup token </param>
        /// <param name="param"> findBy param</param>
        /// <returns></returns>
        private FFECatalogItem GetValue(IEnumerable<FFECatalogItem> dbRecords, string token, string param)
        {
            Func<FFECatalogItem, bool> predicate = null;

            // Only the "ffecode" token has a match rule; it compares FFE codes ordinally, ignoring
            // case.
            if (token.Equals("ffecode"))
            {
                predicate = x => x.FFECode.Equals(param, StringComparison.OrdinalIgnoreCase);
            }

            var dbRecord = dbRecords.FirstOrDefault(predicate);
            if (dbRecord != null)
            {
                return dbRecord;
            }

            // No match gives a blank new item, which ProcessImportedData then inserts.
            return GetDefaultFFEItem();       
        }

        /// <summary>
        /// Gets Spreadsheet Data
        /// </summary>
        /// <param name="dataCells"> Data Cell Range</param>
        /// <returns></returns>
        private IEnumerable<SpreadsheetRecord> GetSpreadsheetData(IEnumerable<DevExpress.Spreadsheet.Cell> dataCells)
        {
            // Groups cells by row, keeping each cell's value and column index; for example, cells
            // with zero-based RowIndex 4 form record 5.
            return dataCells.GroupBy(d => d.RowIndex + 1, d => new SpreadsheetCellValue { CellValue = d.Value, ColumnIndex = d.ColumnIndex }, (key, value) => new SpreadsheetRecord()
            {
                // add one to row index to match value in spreadsheet
                RowIndex = key,
                // cells
                Cells = value
            });
        }

        /// <summary>
        /// Get Cell Value
        /// </summary>
        /// <param name="nameColumnIndex"> index of the name column</param>
        /// <param name="groupCell"> GroupCell = All cell values for the row</param>
        private DevExpress.Spreadsheet.CellValue GetCellValue(int nameColumnIndex, SpreadsheetRecord groupCell)
        {
            // Finds the cell in the given column of the row and returns its value.
            return groupCell.Cells.FirstOrDefault(x => x.ColumnIndex == nameColumnIndex).CellValue;
        }

        /// <summary>
        /// Set FFECatalogItem properties from spreadsheet columns
        /// </summary>
        /// <param name="fieldVal"> New FFECatalogItem </param>
        /// <param name="value"> SpreadsheetCellValue</param>
        /// <param name="propertyName"> property name of the FFECatalogItem</param>
        private void SetValue(FFECatalogItem fieldVal, SpreadsheetCellValue value, string propertyName)
        {
            try
            {
                _Log.Debug($"Attempting to set property: {propertyName} with value {value.CellValue}");

                // Looks up the public property by the name taken from the column map in
                // ProcessImportedData.
                var propertyInfo = fieldVal.GetType().GetProperty(propertyName);

                // IsModeled gets its own conversion from boolean, text or numeric cells; an empty
                // text cell falls through to the type-based writes below.
                if (propertyName.Equals(nameof(FFECatalogItem.IsModeled)))
                {
                    if (value.CellValue.IsBoolean)
                    {
                        //set boolean value from spreadsheet to the property
                        propertyInfo.SetValue(fieldVal, value.CellValue.BooleanValue);
                        return;
                    }

                    if (value.CellValue.IsText)
                    {
                        var currentValue = value.CellValue.TextValue;
                        
                        // for text values can be 1, 0 or Yes, No or True, False
                        var trueValuesList = new List<string>()
                        {
                            "1", "Yes", "True"
                        };

                        if (!string.IsNullOrEmpty(currentValue))
                        {
                            // Case-insensitive match against the list: "yes" or "TRUE" give true,
                            // while "No", "0" or any other text give false.
                            bool isBoolean = trueValuesList.Any(x => x.Equals(currentValue, StringComparison.CurrentCultureIgnoreCase));                            
                            propertyInfo.SetValue(fieldVal, isBoolean);
                            return;
                        }
                    }
                    else if (value.CellValue.IsNumeric)
                    {
                        var trueValuesList = new List<string>()
                        {
                            "1"
                        };

                        // for numeric we check if the value is 1
                        bool isBoolean = trueValuesList.Any(x => x.Equals(value.CellValue.ToString(), StringComparison.CurrentCultureIgnoreCase));
                        // True only when the cell value's string form equals "1"; any other number
                        // gives false.
                        propertyInfo.SetValue(fieldVal, isBoolean);
                        return;
                    }

                }
                // Converts the cell to the property's declared type; decimal and int use the
                // cell's typed conversion.
                if (propertyInfo.PropertyType == typeof(decimal))
                {
                    propertyInfo.SetValue(fieldVal, value.CellValue.GetValue<decimal>(), null);
                }
                else if (propertyInfo.PropertyType == typeof(int))
                {
                    propertyInfo.SetValue(fieldVal, value.CellValue.GetValue<int>(), null);
                }
                else if (propertyInfo.PropertyType == typeof(string))
                {
                    // A null text result becomes an empty string, keeping string properties
                    // non-null like the defaults.
                    propertyInfo.SetValue(fieldVal, value.CellValue.GetValue<string>() ?? string.Empty, null);
                }
                else
                {
                    propertyInfo.SetValue(fieldVal, value.CellValue.GetValue<string>(), null);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the row's remaining cells are still
                // processed.
                _Log.Error(ex);
            }
        }
    }
}
