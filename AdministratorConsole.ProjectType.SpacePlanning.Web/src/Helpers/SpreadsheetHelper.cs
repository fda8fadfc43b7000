/*
 * Loads an existing workbook from disk and answers questions about it, so that the source of the
 * data can be chosen. It lists visible sheet names and defined names, reads the header cells of a
 * chosen sheet or named range, and returns the data cells below those headers. A sheet source uses
 * the sheet's used range. A defined-name source is looked up first at workbook level, then on each
 * sheet. In both cases the top row of the range is treated as the header row, and data ranges
 * start one row below it. The workbook is loaded once in the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Spreadsheet;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers
{
    public class SpreadsheetHelper
    {
        private readonly IWorkbook _workbook;

        /// <summary>
        /// Throws ArgumentException when no file exists at the path; otherwise the document is
        /// loaded immediately.
        /// </summary>
        public SpreadsheetHelper(string spreadsheetPath)
        {
            _workbook = new Workbook();

            if (File.Exists(spreadsheetPath))
                _workbook.LoadDocument(spreadsheetPath);
            else
                throw new ArgumentException("Invalid file path for Spreadsheet or file does not exist");
        }

        public IEnumerable<string> GetWorksheets()
        {
            // Hidden sheets are excluded, and the rest are sorted by name and returned as "Sheet:
            // " display strings rather than raw names.
            return _workbook.Worksheets.Where(x => x.VisibilityType == WorksheetVisibilityType.Visible).OrderBy(x => x.Name).Select(x => "Sheet: " + x.Name);
        }

        public IEnumerable<string> GetRanges()
        {
            // Workbook-level names keep their stored order; sheet-level names are sorted within
            // each sheet.
            var definedNames = _workbook.DefinedNames.Select(n => "Named Range: " + n.Name);

            var worksheetDefinedNames = _workbook.Worksheets.SelectMany(x => x.DefinedNames.OrderBy(s => s.Name).Select(n => "Named Ranged: " + n.Name));

            // Entries whose text contains either word are dropped, which removes built-in names
            // such as _xlnm.Print_Area; the match is a case-sensitive substring test.
            var excludedWords = new List<string> {"xlnm", "DvList"};

            return definedNames.Concat(worksheetDefinedNames).Where(x => excludedWords.Any(ex => x.Contains(ex)) == false);
        }

        public IEnumerable<SpreadsheetHeader> GetHeaders(string source, SpreadsheetDataRangeSourceType sourceType)
        {
            // The list always begins with an "N/A" entry at column -1, so a source type other than
            // Sheet or DefinedName returns only that entry.
            var dropdownItems = new List<SpreadsheetHeader> {new SpreadsheetHeader {ColumnIndex = -1, DisplayText = "N/A"}};

            switch (sourceType)
            {
                case SpreadsheetDataRangeSourceType.Sheet:
                    {
                        dropdownItems.AddRange(GetWorksheetHeaders(source));
                        break;
                    }
                case SpreadsheetDataRangeSourceType.DefinedName:
                    {
                        dropdownItems.AddRange(GetDefinedNameHeaders(source));
                        break;
                    }
            }

            return dropdownItems;
        }

        /// <summary>
        /// Uses the first sheet by position and compares header text ignoring case; the "N/A"
        /// placeholder is part of the list, so "n/a" also returns true.
        /// </summary>
        public bool DefaultWorksheetContainsColumn(string column)
        {
            var defaultWorkbookSheet = _workbook.Worksheets[0];

            return GetHeaders(defaultWorkbookSheet.Name, SpreadsheetDataRangeSourceType.Sheet).ToList().Any(x => x.DisplayText.Equals(column, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns null for any source type other than DefinedName or Sheet.
        /// </summary>
        public CellRange GetDataRange(string source, SpreadsheetDataRangeSourceType sourceType)
        {
            if (sourceType.Equals(SpreadsheetDataRangeSourceType.DefinedName))
            {
                return GetCellRange(GetDefinedNameCellRange(source));
            }

            if (sourceType.Equals(SpreadsheetDataRangeSourceType.Sheet))
            {
                return GetCellRange(GetWorksheetCellRange(source));
            }

            return null;
        }

        /// <summary>
        /// Drops the header row: a range A1:D20 becomes A2:D20 on the same worksheet.
        /// </summary>
        private static CellRange GetCellRange(CellRange definedCellRange)
        {
            var worksheet = definedCellRange.Worksheet;
            return worksheet.Range.FromLTRB(definedCellRange.LeftColumnIndex, definedCellRange.TopRowIndex + 1, definedCellRange.RightColumnIndex, definedCellRange.BottomRowIndex);
        }

        public CellRange GetDefaultDataRange()
        {
            var defaultWorkbookSheet = _workbook.Worksheets[0];
            return GetCellRange(defaultWorkbookSheet.GetDataRange());
        }

        /// <summary>
        /// A workbook-level name wins. Otherwise the first sheet-level name that matches
        /// case-insensitively, in sheet order, is used, and it must contain data. Null is returned
        /// when no name matches.
        /// </summary>
        private CellRange GetDefinedNameCellRange(string source)
        {
            var definedNameExists = _workbook.DefinedNames.Contains(source);

            // A deferred query that runs only when Any or ToList is called below.
            var workbookDefinedCellRange = _workbook.Worksheets.SelectMany(x => x.DefinedNames.Where(y => y.Name.Equals(source, StringComparison.OrdinalIgnoreCase)));

            if (definedNameExists)
            {
                return _workbook.DefinedNames.GetDefinedName(source).Range;
            }

            if (workbookDefinedCellRange.Any())
            {
                var worksheetDefinedNames = workbookDefinedCellRange.ToList();

                if (!worksheetDefinedNames.Any())
                {
                    throw new ArgumentException("Workbook does not contain a DefinedName with name " + source);
                }

                var worksheetDefinedName = worksheetDefinedNames.First();

                var namedRange = worksheetDefinedName.Range;

                // Only sheet-level names are checked for data; a workbook-level range is returned
                // without this check.
                if (!namedRange.HasData)
                {
                    throw new InvalidDataException("Named Range: " + source + " has no data in the specified range");
                }

                return namedRange;
            }

            return null;
        }

        private CellRange GetWorksheetCellRange(string source)
        {
            // GetDataRange gives the sheet's used range, from its first to last used cell.
            return _workbook.Worksheets[source].GetDataRange();
        }

        /// <summary>
        /// Reads the top row of the used range and skips empty cells. ColumnIndex is absolute
        /// within the sheet, so for a used range B3:E10 a header in C3 gets index 2.
        /// </summary>
        private IEnumerable<SpreadsheetHeader> GetWorksheetHeaders(string source)
        {
            var workbookCellRange = GetWorksheetCellRange(source);

            return workbookCellRange.Worksheet.Range.FromLTRB(workbookCellRange.LeftColumnIndex, workbookCellRange.TopRowIndex, workbookCellRange.RightColumnIndex, workbookCellRange.TopRowIndex)
                                    .ExistingCells.Where(n => !string.IsNullOrEmpty(n.Value.ToString())).Select(n => new SpreadsheetHeader {ColumnIndex = n.ColumnIndex, DisplayText = n.Value.ToString()}).ToList();
        }

        /// <summary>
        /// Same header read as for sheets, applied to the range resolved from a defined name.
        /// </summary>
        private IEnumerable<SpreadsheetHeader> GetDefinedNameHeaders(string source)
        {
            var workbookCellRange = GetDefinedNameCellRange(source);

            return workbookCellRange.Worksheet.Range.FromLTRB(workbookCellRange.LeftColumnIndex, workbookCellRange.TopRowIndex, workbookCellRange.RightColumnIndex, workbookCellRange.TopRowIndex)
                                    .ExistingCells.Where(n => !string.IsNullOrEmpty(n.Value.ToString())).Select(n => new SpreadsheetHeader {ColumnIndex = n.ColumnIndex, DisplayText = n.Value.ToString()}).ToList();
        }
    }
}
