/*
 * Fills a DevExpress workbook with one worksheet per WorksheetData item that has rows. Row 0 of
 * each sheet holds bold headers taken from the public property names of the item's first object.
 * The objects are imported starting at row 1, and those rows are set back to regular font. The
 * generator owns a single workbook and GenerateWorkbook returns that same instance, so the result
 * becomes unusable once the generator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Spreadsheet;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Spreadsheet
{
    public class SpreadsheetGenerator : IDisposable
    {
        /// <summary>
        /// Created with the generator; a new workbook already contains one sheet, which the first
        /// item writes into.
        /// </summary>
        private Workbook _workbook = new Workbook();
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                this._workbook?.Dispose();
            }
            // The flag is copied from the workbook rather than set to true, so a call with
            // disposing false leaves it unset and a later Dispose(true) still frees the workbook.
            _disposed = _workbook.IsDisposed;
        }

        public Workbook GenerateWorkbook<T>(T worksheetData) where T : IEnumerable<WorksheetData>
        {
            // Changes are batched between BeginUpdate and EndUpdate. The finally block ends the
            // batch even when an exception is rethrown.
            _workbook.BeginUpdate();

            try
            {
                int wsIndex = 0;

                foreach (var worksheetItem in worksheetData)
                {
                    // Items with no rows are skipped and do not take a sheet index.
                    if (worksheetItem.Data.Any())
                    {
                        Worksheet ws = _workbook.Worksheets[wsIndex];
                        ws.Name = worksheetItem.Name;

                        if (worksheetItem.IsActive)
                        {
                            _workbook.Worksheets.ActiveWorksheet = _workbook.Worksheets[wsIndex];
                        }

                        // Columns come from the runtime type of the first object, so all objects
                        // in an item are expected to share its properties.
                        DataSourceImportOptions options = new DataSourceImportOptions { PropertyNames = GetPropertyNames(worksheetItem.Data.FirstOrDefault()) };
                        SetHeaders(ws, options.PropertyNames);

                        DevExpress.Spreadsheet.WorksheetExtensions.Import(ws, worksheetItem.Data, 1, 0, options);
                        // The columns run from 0 to the last property and the rows from 1 to
                        // Count, so 3 properties and 10 objects gives A2:C11.
                        ws.Range.FromLTRB(0, 1, options.PropertyNames.Length - 1, worksheetItem.Data.Count()).Font.FontStyle = SpreadsheetFontStyle.Regular;

                        wsIndex++;

                        // The next sheet is added while the loop position is below the total item
                        // count.
                        if (wsIndex < worksheetData.Count())
                        {
                            _workbook.Worksheets.Add();
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _workbook.EndUpdate();
            }

            return _workbook;
        }

        private void SetHeaders(Worksheet ws, string[] headers)
        {
            for (int i = 0; i < headers.Length; i++)
            {
                ws.Cells[0, i].SetValueFromText(headers[i]);
            }

            ws.Range.FromLTRB(0, 0, headers.Length - 1, 0).Style.Font.FontStyle = SpreadsheetFontStyle.Bold;
        }

        /// <summary>
        /// Returns the public instance property names of the object's runtime type, in reflection
        /// order; a null object yields no headers.
        /// </summary>
        private string[] GetPropertyNames(object input)
        {
            if (input == null)
            {
                return new string[0];
            }

            return input.GetType().GetProperties().Select(x => x.Name).ToArray();
        }
    }
}
