/*
 * Spreadsheet upload outcomes: four failure reasons, then Successful last with value 4, not 0.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum SpreadUploadResult
    {
        SpreadsheetEmpty,
        InvalidSpreadsheetType,
        InvalidSpreadsheetSchema,
        MissingSpreadsheetColumns,
        Successful
    }
}
