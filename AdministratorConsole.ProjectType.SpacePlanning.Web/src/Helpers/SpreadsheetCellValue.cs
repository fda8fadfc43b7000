using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using DevExpress.Spreadsheet;
using System;
using System.Reflection;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers
{

    /// <summary>
    /// Extends various Entities Classes to provide Converison Methods
    /// </summary>
    public static class SpreadsheetExtensions
    {
        /// <summary>
        /// Attempts to convert the supplied value. When conversion fails, the given default value is returned.
        /// </summary>
        /// <typeparam name="T">The type to convert the value to</typeparam>
        /// <param name="input">The value to convert.</param>
        /// <param name="defaultValue">The default value to be used if the conversion was not possible.</param>
        /// <returns></returns>
        public static T To<T>(this IImport input, T defaultValue)
        {
            // Any conversion failure is logged and swallowed, and the caller gets defaultValue
            // back; callers therefore cannot tell a failed conversion from a real value equal to
            // the default.
            T output = defaultValue;
            try
            {
                if (input == null) { return output; };
                // Convert.ChangeType requires the input to implement IConvertible, or to already
                // be of type T, otherwise it throws and the default is returned.
                output = (T)Convert.ChangeType(input, typeof(T)); ;
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Error(ex);
            }

            return output;
        }

        /// <summary>
        /// A helper function to convert incoming types to primitives
        /// </summary>
        /// <typeparam name="T">The Type to convert to</typeparam>
        /// <param name="input">A source type</param>
        /// <returns></returns>
        public static T To<T>(this IImport input)
        {
            return input.To<T>(default(T));
        }

        public static T GetValue<T>(this CellValue cellValue) where T : IConvertible
        {
            // Null, error and empty cells all give default(T), so an empty numeric cell reads as 0
            // and cannot be told apart from a stored 0.
            if (cellValue == null || cellValue.IsError || cellValue.IsEmpty) return default(T);

            var type = cellValue.Type;

            // Each branch can still throw, for example when converting text to a number, because
            // only the outer checks are guarded.
            switch (type)
            {
                case CellValueType.Boolean:
                    return (T)Convert.ChangeType(cellValue.BooleanValue, typeof(T));
                case CellValueType.Text:
                    return (T)Convert.ChangeType(cellValue.TextValue, typeof(T));
                case CellValueType.Numeric:
                    return (T)Convert.ChangeType(cellValue.NumericValue, typeof(T));
                case CellValueType.DateTime:
                    return (T)Convert.ChangeType(cellValue.DateTimeValue, typeof(T));
            }

            return default(T);
        }
    }

    /// <summary>
    /// A wrapper class around CellValue to allow the pivot grid to customize its appearance.
    /// </summary>
    public class SpreadsheetCellValue
    {
        public int ColumnIndex { get; set; }
        public CellValue CellValue { get; set; }
    }
}
